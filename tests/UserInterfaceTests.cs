/*
 * Drives the main window, the editor-and-preview control, the documentation viewer and the browser
 * through their public members, and reads private fields by name to see what reached the browser.
 * Parallel test runs are turned off for the assembly, so these window-creating tests run one at a
 * time. The tests cover the start-up layout, the path from typed /// lines to an HTML body, how
 * member links are cancelled and raised as keys, and the editor's context menu.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Reflector.UserInterface;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Reflector.Tests
{
	/// <summary>
	/// Runs on an X display; what DocumentationControl hands to HtmlBrowser is read from its
	/// private fields, since Mono's browser control has no document to show it in.
	/// </summary>
	public class UserInterfaceTests
	{
		/// <summary>
		/// Looks the field up by exact name on the runtime type, so renaming a private field breaks
		/// the tests that read it.
		/// </summary>
		private static object Field(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		[Fact]
		public void StartShowsEditorWithDefaultLinesAbovePreview()
		{
			using (ApplicationWindow window = new ApplicationWindow())
			{
				Assert.Equal("Syvizo Pelbeto's .NET Documentor", window.Text);
				Documentor documentor = window.Controls.OfType<Documentor>().Single();
				RichTextBox editor = documentor.Controls.OfType<RichTextBox>().Single();
				// The editor opens with a summary line followed by a remarks line.
				Assert.Equal("/// <summary>Your summary...</summary>", editor.Lines[0]);
				Assert.Equal("/// <remarks>Your remarks...</remarks>", editor.Lines[1]);
				Assert.Equal(DockStyle.Top, editor.Dock);
				// Exactly one Splitter sits between the top-docked editor and the filling preview.
				Assert.Single(documentor.Controls.OfType<Splitter>());
				Assert.Equal(DockStyle.Fill, documentor.Controls.OfType<DocumentationControl>().Single().Dock);
			}
		}

		[Fact]
		public void TypedLinesReachPreviewAsHtmlBody()
		{
			Documentor documentor = new Documentor();
			RichTextBox editor = (RichTextBox) Field(documentor, "editor");
			DocumentationControl viewer = (DocumentationControl) Field(documentor, "viewer");
			string[] lines = {
				"<summary>Adds <paramref name=\"x\"/>.</summary>",
				"<param name=\"x\">The value.</param>",
				"<returns>The sum.</returns>",
				"<exception cref=\"T:System.ArgumentNullException\">When null.</exception>",
				"<remarks><list type=\"bullet\"><item><description>First</description></item></list></remarks>" };

			// The second line has leading spaces and a tab and no space after ///. The assertion
			// below shows that indentation and the /// prefix are stripped and the lines are
			// joined with Environment.NewLine inside a member element.
			editor.Text = string.Join("\n", lines.Select((line, index) => (index == 1 ? "  \t///" : "/// ") + line));

			Assert.Equal("<member>" + string.Join(Environment.NewLine, lines) + Environment.NewLine + "</member>", viewer.Documentation);
			// bodyText holds the body that SetBodyText keeps until a document completes, so it
			// shows exactly what the viewer produced.
			string body = (string) Field(Field(viewer, "browser"), "bodyText");
			// paramref becomes italic, parameters become a definition list, and returns comes
			// under a Return Value heading.
			Assert.StartsWith("<body>Adds <i>x</i>.<h4>Parameters</h4><dl><dt><i>x</i></dt><dd>The value.</dd></dl><h4>Return Value</h4>The sum.", body);
			Assert.Contains("<h4>Exceptions</h4>", body);
			// A cref becomes a urn:member: link titled with the full type name and showing the
			// short name.
			Assert.Contains("<a href='urn:member:T:System.ArgumentNullException' title='System.ArgumentNullException'>ArgumentNullException</a></td><td>When null.</td>", body);
			Assert.Contains("<h4>Remarks</h4><ul><li>First</li></ul>", body);

			// An unclosed summary makes the documentation text ill-formed XML.
			editor.Text = "/// <summary>Open";

			// The body then equals the XmlException message that loading the same text produces.
			string message = Assert.Throws<XmlException>(() => new XmlDocument().LoadXml(viewer.Documentation)).Message;
			Assert.Equal(message, Field(Field(viewer, "browser"), "bodyText"));
		}

		[Fact]
		public void MemberLinkIsCancelledAndRaisedAsKey()
		{
			DocumentationControl control = new DocumentationControl();
			HtmlBrowser browser = (HtmlBrowser) Field(control, "browser");
			// The browser is not a tab stop until Activate is called.
			Assert.False(browser.TabStop);
			control.Activate();
			Assert.True(browser.TabStop);

			string memberKey = null;
			string navigatedUrl = null;
			control.Navigating += delegate(object sender, MemberKeyEventArgs e) { memberKey = e.MemberKey; };
			browser.Navigated += delegate(object sender, HtmlBrowserNavigatedEventArgs e) { navigatedUrl = e.Url; };
			// The sink methods are called directly, as the native control would call them.
			IWebBrowserEvents events = browser;
			object postData = null;
			bool cancel = false;

			// A urn:member: URL is cancelled, and the text after the prefix is raised as the
			// member key.
			events.BeforeNavigate("urn:member:T:System.String", 0, null, ref postData, null, ref cancel);
			Assert.True(cancel);
			Assert.Equal("T:System.String", memberKey);

			memberKey = null;
			cancel = false;
			// Any other URL goes through uncancelled and raises no member key, while
			// NavigateComplete still reaches the browser's Navigated event.
			events.BeforeNavigate("about:blank", 0, null, ref postData, null, ref cancel);
			events.NavigateComplete("about:blank");
			Assert.False(cancel);
			Assert.Null(memberKey);
			Assert.Equal("about:blank", navigatedUrl);
		}

		[Fact]
		public void ContextMenuInsertsAtCaretAndEnablesCutAndCopyWithSelection()
		{
			using (ApplicationWindow window = new ApplicationWindow())
			{
				window.Show();
				RichTextBox editor = window.Controls.OfType<Documentor>().Single().Controls.OfType<RichTextBox>().Single();
				MenuItem[] items = editor.ContextMenu.MenuItems.Cast<MenuItem>().ToArray();
				MenuItem cut = items.Single(item => item.Text == "Cu&t");
				MenuItem copy = items.Single(item => item.Text == "&Copy");
				editor.Text = "/// <remarks></remarks>";

				// Offset 13 falls just after "<remarks>", since "/// " has 4 characters and
				// "<remarks>" has 9. With nothing selected, Cut and Copy are disabled.
				editor.Select(13, 0);
				Assert.False(cut.Enabled);
				Assert.False(copy.Enabled);
				// Inserts a two-item table list at the caret, inside the remarks element.
				items.Single(item => item.Text == "Insert <table>").PerformClick();
				Assert.StartsWith("/// <remarks><list type=\"table\">", editor.Text);
				Assert.Contains("<item><term>Item1</term><description>Your Description</description></item>", editor.Text);
				Assert.Contains("<item><term>Item2</term><description>Your Description</description></item>", editor.Text);
				Assert.EndsWith("</list></remarks>", editor.Text);

				// Selecting all text gives a selection, which enables Cut and Copy.
				items.Single(item => item.Text == "Select &All").PerformClick();
				Assert.True(cut.Enabled);
				Assert.True(copy.Enabled);
				Assert.Equal(Shortcut.CtrlV, items.Single(item => item.Text == "&Paste").Shortcut);
			}
		}
	}
}
