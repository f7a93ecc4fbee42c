using System;

namespace Reflector
{
    class ExceptionManager
    {
        /// <summary>
        /// Rethrows the exception it is given, so the caller's flow is always interrupted.
        /// </summary>
        public static void SendException(Exception exception)
        {
            throw exception;
        }
    }
}
