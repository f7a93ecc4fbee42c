using System;
using System.Windows.Forms;

namespace Reflector.UserInterface
{
	/// <summary>
	/// The system's browser control, showing a page whose body can be replaced, and raising the
	/// navigations it hears through its IWebBrowserEvents sink.
	/// </summary>
	public class HtmlBrowser : WebBrowser, IWebBrowserEvents
	{
		public void SetHtmlText(string text)
		{
			this.DocumentText = text;
		}

		/// <summary>
		/// The page loads asynchronously, so a body given before it is complete is kept and put in
		/// once, when the document completes; pages reached later by navigation keep their own.
		/// </summary>
		public void SetBodyText(string text)
		{
			this.bodyText = text;
			if (this.ReadyState == WebBrowserReadyState.Complete)
				this.UpdateBody();
		}

		protected override void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
		{
			base.OnDocumentCompleted(e);
			if (this.bodyText != null)
				this.UpdateBody();
		}

		private void UpdateBody()
		{
			if ((this.Document != null) && (this.Document.Body != null))
			{
				this.Document.Body.InnerHtml = this.bodyText;
				this.bodyText = null;
			}
		}

		protected override void CreateSink()
		{
			base.CreateSink();
			this.cookie = new AxHost.ConnectionPointCookie(this.ActiveXInstance, this, typeof(IWebBrowserEvents));
		}

		protected override void DetachSink()
		{
			if (this.cookie != null)
			{
				this.cookie.Disconnect();
				this.cookie = null;
			}
			base.DetachSink();
		}

		void IWebBrowserEvents.BeforeNavigate(string url, int flags, string targetFrameName, ref object postData, string headers, ref bool cancel)
		{
			HtmlBrowserNavigatingEventArgs e = new HtmlBrowserNavigatingEventArgs(url, cancel);
			HtmlBrowserNavigatingEventHandler eventHandler = this.Navigating;
			if (eventHandler != null) eventHandler(this, e);
			cancel = e.Cancel;
		}

		void IWebBrowserEvents.NavigateComplete(string url)
		{
			HtmlBrowserNavigatedEventHandler eventHandler = this.Navigated;
			if (eventHandler != null) eventHandler(this, new HtmlBrowserNavigatedEventArgs(url));
		}

		public new event HtmlBrowserNavigatingEventHandler Navigating;
		public new event HtmlBrowserNavigatedEventHandler Navigated;

		private string bodyText;
		private AxHost.ConnectionPointCookie cookie;
	}
}
