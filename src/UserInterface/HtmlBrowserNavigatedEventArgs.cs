/*
 * Carries the address of a completed navigation to handlers of the delegate declared beside it.
 * The address is fixed at construction and is read-only.
 */
using System;

namespace Reflector.UserInterface
{
    public class HtmlBrowserNavigatedEventArgs : EventArgs
    {
        private string url;

        public HtmlBrowserNavigatedEventArgs(string url)
        {
            this.url = url;
        }
        
        public string Url
        {
            get { return this.url; }
        }
    }

    public delegate void HtmlBrowserNavigatedEventHandler(object sender, HtmlBrowserNavigatedEventArgs e);
}
