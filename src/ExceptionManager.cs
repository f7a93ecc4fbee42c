using System;
using System.Diagnostics;

namespace Reflector
{
    class ExceptionManager
    {
        /// <summary>
        /// Reports the exception it is given as a trace line and returns, so the caller goes on.
        /// </summary>
        public static void SendException(Exception exception)
        {
            Trace.WriteLine(exception.ToString());
        }
    }
}
