/*
 * Declares a COM dispatch event interface with two methods. Calls are matched by the Guid and by
 * each method's DispId rather than by method names.
 */
using System;
using System.Runtime.InteropServices;

namespace Reflector.UserInterface
{
    [Guid("eab22ac2-30c1-11cf-a7eb-0000c05bae0b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    public interface IWebBrowserEvents
    {
        [DispId(100)]
        void BeforeNavigate(string url, int flags, string targetFrameName, ref object postData, string headers, ref bool cancel);
        
        [DispId(101)]
        void NavigateComplete(string url);
    }
}
