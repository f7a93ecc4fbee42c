/*
 * Carries the target address of a navigation that is about to start, with a Cancel flag. Cancel is
 * the only writable member, so handlers can pass a decision back to the code that raised the
 * event.
 */
using System;

namespace Reflector.UserInterface
{
    public class HtmlBrowserNavigatingEventArgs : EventArgs
    {
        string url;
        bool cancel;

        public HtmlBrowserNavigatingEventArgs(string url, bool cancel)
        {
            this.url = url;
            this.cancel = cancel;
        }
        
        public string Url
        {
            get { return this.url; }
        }

        public bool Cancel
        {
            get { return this.cancel; }
            set { this.cancel = value; }
        }
    }

    public delegate void HtmlBrowserNavigatingEventHandler(object sender, HtmlBrowserNavigatingEventArgs e);
}
