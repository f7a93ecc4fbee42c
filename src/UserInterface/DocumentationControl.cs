/*
 * Shows XML documentation for a member as styled HTML in an embedded browser, and turns clicks on
 * member links into an event. The constructor loads a fixed page with a stylesheet and an empty
 * body. Setting Documentation parses the XML, renders it with the nested Transform and replaces
 * only the body, or shows the exception message if loading or rendering throws. Transform walks
 * the XML recursively, maps known tags to HTML, escapes text, and writes cref targets as
 * urn:member: links. Browser_Navigating catches those links, cancels the navigation and raises
 * Navigating with the key after the prefix.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Reflector.Reflection;

namespace Reflector.UserInterface
{
	public class DocumentationControl : Control
	{
		/// <summary>
		/// Keeps the control out of the tab order until Activate is called; it fills its parent and
		/// hosts a single browser child.
		/// </summary>
		public DocumentationControl()
		{
			TabStop = false;
			Dock = DockStyle.Fill;
			// Builds the full page once, with the stylesheet in the head, so later updates only
			// need to swap the body through SetBodyText.
			StringWriter writer = new StringWriter(CultureInfo.InvariantCulture);
			writer.Write("<html><head><style>");
			writer.Write("body { background: #ffffff; color: #000000; font-family: Verdana, Arial, Helvetica; font-size: 70%; width: 100%; }");
			writer.Write("dl { margin-top: 0em; padding-left: 1px; }");
			writer.Write("dd { margin-bottom: 0em; margin-left: 1.5em; }");
			writer.Write("dt { margin-top: .5em; }");
			writer.Write("a:link { color: #0000ff }");
			writer.Write("a:visited { color: #0000ff }");
			writer.Write("a:hover { color: #3165ff }");
			writer.Write("p { margin-top: .5em; margin-bottom: .5em; }");
			writer.Write("h1, h2, h3, h4 { font-family: Verdana, Arial, Helvetica; margin-bottom: .4em; margin-top: 1em; font-weight: bold; }");
			writer.Write("h1 { font-size: 150%; margin-top: 0em; }");
			writer.Write("h2 { font-size: 120%; }");
			writer.Write("h3 { font-size: 110%; }");
			writer.Write("h4 { font-size: 100%; }");
			writer.Write("table { width: 100%; margin-top: .6em; margin-bottom: .3em; font-size: 100%; background-color: #999999; }");
			writer.Write(".standard { border-width: 1px 1px 0px 0px; border-style: solid; border-color: #999999; }");
			writer.Write("table.standard th, table.standard td { border-style: solid; border-width: 0px 0px 1px 1px; border-style: solid; border-color: #999999; padding: 4px 6px; text-align: left; }");
			writer.Write("th { background: #cccccc; vertical-align: bottom; }");
			writer.Write("td { background: #ffffff; vertical-align: top; }");
			writer.Write("pre { margin-top: .5em; margin-bottom: .5em; }");
			writer.Write("pre, code, .code { font-family: Monospace, Courier New, Courier; font: 100%; color: #000066; }");
			writer.Write("pre.syntax { background: #cccccc; padding: 4px 8px; cursor: text; margin-top: 1em; margin-bottom: 1em; color: #000000; border-width: 1px; border-style: solid; border-color: #999999; }");
			writer.Write(".lang { color: #666666; font-family: Verdana, Arial, Helvetica, font-size: 80%; font-weight: normal; font-style: normal; }");
			writer.Write("blockquote { margin: .5em 1.5em .5em 1.5em; }");
			writer.Write("ol, ul { margin: .5em 0em 0em 2em; }");
			writer.Write("li { margin-bottom: .5em; }");
			writer.Write("</style></head><body/></html>");

			browser.TabStop = false;
			browser.Dock = DockStyle.Fill;
			browser.SetHtmlText(writer.ToString());
			// Every navigation passes through Browser_Navigating, which lets member links be
			// handled in-process instead of loaded.
			browser.Navigating += new HtmlBrowserNavigatingEventHandler(Browser_Navigating);
			this.Controls.Add(browser);
		}

		/// <summary>
		/// Makes the browser reachable with the Tab key. The constructor leaves TabStop off on both
		/// the control and the browser.
		/// </summary>
		public void Activate()
		{
			this.browser.TabIndex = 1;
			this.browser.TabStop = true;
		}

		/// <summary>
		/// The getter returns the raw XML string last assigned, not the generated HTML.
		/// </summary>
		public string Documentation
		{
			get { return this.documentation; }
			set
			{
				try
				{
					// Stored before parsing, so the getter still returns the assigned text when
					// LoadXml throws.
					this.documentation = value;
					XmlDocument document = new XmlDocument();
					// A null resolver stops LoadXml from fetching external DTDs or entities named
					// in the input.
					document.XmlResolver = null;
					document.LoadXml(this.documentation);
					Transform transform = new Transform(document);
					this.browser.SetBodyText(transform.ToString());
				}
				catch (Exception exception)
				{
					// Any failure in parsing or in Transform replaces the body with the exception
					// message instead of propagating.
					browser.SetBodyText(exception.Message);
				}
				this.browser.Refresh();
				// Processes pending window messages so the new body is painted before the setter
				// returns.
				Application.DoEvents();
			}
		}

		private void Browser_Navigating(object sender, HtmlBrowserNavigatingEventArgs e)
		{
			// Must match the prefix Transform writes into every cref link, or clicks on those
			// links will load in the browser instead.
			const string memberPrefix = "urn:member:";
			if (e.Url.StartsWith(memberPrefix))
			{
				e.Cancel = true;
				// For example, a URL of "urn:member:T:Foo" yields the key "T:Foo".
				string memberKey = e.Url.Substring(memberPrefix.Length);
				this.OnNavigating(new MemberKeyEventArgs(memberKey));
			}
		}

		protected virtual void OnNavigating(MemberKeyEventArgs e)
		{
			// Copies the delegate into a local first, so a handler removed after the null check
			// cannot cause a null call.
			MemberKeyEventHandler eventHandler = this.Navigating;
			if (eventHandler != null) eventHandler(this, e);
		}

		public event MemberKeyEventHandler Navigating;

		private HtmlBrowser browser = new HtmlBrowser();
		private string documentation = string.Empty;

		/// <summary>
		/// Converts one XmlDocument into HTML body markup. Its writer is never reset, so each
		/// instance should be rendered once; the setter creates a new one for each assignment.
		/// </summary>
		private class Transform
		{
			public Transform(XmlDocument document)
			{
				this.document = document;
			}

			private void Translate()
			{
				this.writer.Write("<body>");
				// Relative to the document node, the XPath "member" matches only the root element,
				// and only when it is named member. Any other root produces an empty body.
				this.ApplyTemplates(this.document, "member");
				this.writer.Write("</body>");
			}

			private void ApplyTemplates(XmlNode parent) { this.ApplyTemplates(parent.ChildNodes); }
			private void ApplyTemplates(XmlNode parent, string xpath) { this.ApplyTemplates(parent.SelectNodes(xpath)); }
			/// <summary>
			/// Only elements, text and CDATA produce output. Element names not in the switch write
			/// nothing, and their children are skipped too. Other node kinds, such as comments, are
			/// ignored.
			/// </summary>
			private void ApplyTemplates(XmlNodeList list)
			{

				foreach (XmlNode node in list)
				{
					XmlElement element = node as XmlElement;
					if (element != null)
					{
						switch (element.Name)
						{
						case "member":
							this.Member(element);
							break;
						case "summary":
							this.ApplyTemplates(element);
							break;
						case "error":
							this.writer.Write("<h4>Error</h4>");
							this.ApplyTemplates(element);
							break;
						case "returns":
							this.writer.Write("<h4>Return Value</h4>");
							this.ApplyTemplates(element);
							break;
						case "exception":
							// Writes one table row. The table around it is opened by Member, which
							// selects only exception children. The permission case below works the
							// same way.
							this.writer.Write("<tr valign='top'><td><a href='");
							this.writer.Write("urn:member:" + this.ValueOf(element, "@cref"));
							this.writer.Write("' title='");
							this.writer.Write(MemberKey.GetFullName(this.ValueOf(element, "@cref")));
							this.writer.Write("'>");
							this.writer.Write(MemberKey.GetName(this.ValueOf(element, "@cref")));
							this.writer.Write("</a></td><td>");
							this.ApplyTemplates(element);
							this.writer.Write("</td></tr>");
							break;
						case "permission":
							this.writer.Write("<tr valign='top'><td><a href='");
							this.writer.Write("urn:member:" + this.ValueOf(element, "@cref"));
							this.writer.Write("' title='");
							this.writer.Write(MemberKey.GetFullName(this.ValueOf(element, "@cref")));
							this.writer.Write("'>");
							this.writer.Write(MemberKey.GetName(this.ValueOf(element, "@cref")));
							this.writer.Write("</a></td><td>");
							this.ApplyTemplates(element);
							this.writer.Write("</td></tr>");
							break;
						case "para":
							this.writer.Write("<p>");
							this.ApplyTemplates(element);
							this.writer.Write("</p>");
							break;
						case "value":
							this.writer.Write("<h4>Value</h4>");
							this.ApplyTemplates(element);
							break;
						case "remarks":
							this.writer.Write("<h4>Remarks</h4>");
							this.ApplyTemplates(element);
							break;
						case "example":
							this.ApplyTemplates(element);
							break;
						case "param":
							// Writes a term and definition pair for the dl list that Member opens.
							this.writer.Write("<dt><i>");
							this.writer.Write(this.ValueOf(element, "@name"));
							this.writer.Write("</i></dt>");
							this.writer.Write("<dd>");
							this.ApplyTemplates(element);
							this.writer.Write("</dd>");
							break;
						case "paramref":
							this.writer.Write("<i>");
							this.writer.Write(this.ValueOf(element, "@name"));
							this.writer.Write("</i>");
							break;
						case "c":
							this.writer.Write("<code>");
							this.ApplyTemplates(element);
							this.writer.Write("</code>");
							break;
						case "code":
							this.writer.Write("<pre class='code'>");
							// The element's InnerText is written with escaping, so any markup
							// nested inside code appears as plain text.
							if (this.Test(element, "@lang"))
							{
								this.writer.Write("<span class='lang'>[");
								this.writer.Write(this.ValueOf(element, "@lang"));
								this.writer.Write("]</span><br/>");
							}
							this.writer.Write(this.ValueOf(element, "."));
							this.writer.Write("</pre>");
							break;
						case "see":
							this.See(element);
							break;
						case "seealso":
							this.SeeAlso(element);
							break;
						case "note":
							this.Note(element);
							break;
						case "list":
							this.List(element);
							break;
						}
					}

					XmlText textNode = node as XmlText;
					// Escaping angle brackets makes text such as List<int> display literally
					// instead of being read as tags.
					if (textNode != null) this.writer.Write(textNode.InnerText.Replace("<", "&lt;").Replace(">", "&gt;"));
					XmlCDataSection dataSection = node as XmlCDataSection;
					if (dataSection != null) this.writer.Write(dataSection.InnerText.Replace("<", "&lt;").Replace(">", "&gt;"));
				}
			}

			/// <summary>
			/// Writes sections in a fixed order, whatever order they have in the XML.
			/// GetElementsByTagName counts matches at any depth, but the XPath calls that follow
			/// select only direct children. So a heading can appear with nothing under it when the
			/// tag occurs only deeper.
			/// </summary>
			private void Member(XmlElement element)
			{
				this.ApplyTemplates(element, "error");
				this.ApplyTemplates(element, "summary");
				if (element.GetElementsByTagName("param").Count != 0)
				{
					this.writer.Write("<h4>Parameters</h4>");
					this.writer.Write("<dl>");
					this.ApplyTemplates(element, "param");
					this.writer.Write("</dl>");
				}
				this.ApplyTemplates(element, "returns");
				this.ApplyTemplates(element, "value");
				if (element.GetElementsByTagName("exception").Count != 0)
				{
					this.writer.Write("<h4>Exceptions</h4>");
					this.writer.Write("<table cellspacing='0' class='standard'>");
					this.writer.Write("<tr valign='top'><th>Exception Type</th><th>Condition</th></tr>");
					this.ApplyTemplates(element, "exception");
					this.writer.Write("</table>");
				}
				if (element.GetElementsByTagName("permission").Count != 0)
				{
					this.writer.Write("<h4>Permission</h4>");
					this.writer.Write("<table cellspacing='0' class='standard'>");
					this.writer.Write("<tr valign='top'><th>Member</th><th>Description</th></tr>");
					this.ApplyTemplates(element, "permission");
					this.writer.Write("</table>");
				}
				this.ApplyTemplates(element, "remarks");
				if (element.GetElementsByTagName("example").Count != 0)
				{
					this.writer.Write("<h4>Example</h4>");
					this.ApplyTemplates(element, "example");
				}
				if (element.GetElementsByTagName("seealso").Count != 0)
				{
					this.writer.Write("<h4>See Also</h4>");
					this.ApplyTemplates(element, "seealso");
				}
				// Leaves a gap after the member's output.
				this.writer.Write("<br/><br/>");
			}

			/// <summary>
			/// A cref link takes precedence over topic text. The element's own content is never
			/// rendered.
			/// </summary>
			private void SeeAlso(XmlElement element)
			{
				if (this.Test(element, "@cref"))
				{
					this.writer.Write("<a href='");
					this.writer.Write("urn:member:" + this.ValueOf(element, "@cref"));
					this.writer.Write("' title='");
					this.writer.Write(MemberKey.GetFullName(this.ValueOf(element, "@cref")));
					this.writer.Write("'>");
					this.writer.Write(MemberKey.GetName(this.ValueOf(element, "@cref")));
					this.writer.Write("</a>");
				}
				else if (this.Test(element, "@topic"))
				{
					this.writer.Write("<u>");
					this.writer.Write(this.ValueOf(element, "@topic"));
					this.writer.Write("</u>");
				}

				// Writes " | " after every seealso sibling except the last. For three siblings A,
				// B and C, the loop checks indexes 0 and 1, giving "A | B | C".
				XmlNodeList seeAlsoList = element.ParentNode.SelectNodes("seealso");
				for (int index = 0; index < seeAlsoList.Count - 1; index++)
					if (seeAlsoList[index] == element)
						this.writer.Write(" | ");
			}

			/// <summary>
			/// Precedence is langword, then cref, then internal, then topic. An element with none
			/// of these writes nothing, and its content is ignored.
			/// </summary>
			private void See(XmlElement element)
			{
				if (this.Test(element, "@langword"))
				{
					this.writer.Write("<b>");
					this.writer.Write(this.ValueOf(element, "@langword"));
					this.writer.Write("</b>");
				}
				else if (this.Test(element, "@cref"))
				{
					this.writer.Write("<a href='");
					this.writer.Write("urn:member:" + this.ValueOf(element, "@cref"));
					this.writer.Write("' title='");
					this.writer.Write(MemberKey.GetFullName(this.ValueOf(element, "@cref")));
					this.writer.Write("'>");
					this.writer.Write(MemberKey.GetName(this.ValueOf(element, "@cref")));
					this.writer.Write("</a>");
				}
				else if (this.Test(element, "@internal"))
				{
					this.writer.Write("<u>");
					this.writer.Write(this.ValueOf(element, "@internal"));
					this.writer.Write("</u>");
				}
				else if (this.Test(element, "@topic"))
				{
					this.writer.Write("<u>");
					this.writer.Write(this.ValueOf(element, "@topic"));
					this.writer.Write("</u>");
				}
			}

			private void Note(XmlElement element)
			{
				// A type other than these three, including a missing type, writes nothing for the
				// note.
				switch (
					this.ValueOf(element, "@type")
					)
				{
				case "note":
					this.writer.Write("<blockquote><b>Note: </b>");
					this.ApplyTemplates(element);
					this.writer.Write("</blockquote>");
					break;
				case "inheritinfo":
					this.writer.Write("<p><b>Note to Inheritors: </b>");
					this.ApplyTemplates(element);
					this.writer.Write("</p>");
					break;
				case "inotes":
					this.writer.Write("<p><b>Note to Implementers: </b>");
					this.ApplyTemplates(element);
					this.writer.Write("</p>");
					break;
				}
			}

			/// <summary>
			/// A list whose type is missing or not one of these three renders nothing. Bullet and
			/// numbered lists output the term and then the description of each item.
			/// </summary>
			private void List(XmlElement element)
			{
				switch (
					this.ValueOf(element, "@type")
					)
				{
				case "table":
					this.writer.Write("<table cellspacing='0' class='standard'>");
					// GetElementsByTagName searches all descendants, so listheader and item
					// elements of a nested list are also emitted as rows of this table.
					foreach (XmlElement listHeaderElement in element.GetElementsByTagName("listheader"))
					{
						this.writer.Write("<tr><th>");
						foreach (XmlElement termElement in listHeaderElement.GetElementsByTagName("term"))
							this.ApplyTemplates(termElement);
						this.writer.Write("</th><th>");
						foreach (XmlElement descriptionElement in listHeaderElement.GetElementsByTagName("description"))
							this.ApplyTemplates(descriptionElement);
						this.writer.Write("</th></tr>");
					}
					foreach (XmlElement itemElement in element.GetElementsByTagName("item"))
					{
						this.writer.Write("<tr><td>");
						foreach (XmlElement termElement in itemElement.GetElementsByTagName("term"))
							this.ApplyTemplates(termElement);
						this.writer.Write("</td><td>");
						foreach (XmlElement descriptionElement in itemElement.GetElementsByTagName("description"))
							this.ApplyTemplates(descriptionElement);
						this.writer.Write("</td></tr>");
					}
					this.writer.Write("</table>");
					break;
				case "bullet":
					this.writer.Write("<ul>");
					foreach (XmlElement itemElement in element.GetElementsByTagName("item"))
					{
						this.writer.Write("<li>");
						foreach (XmlElement termElement in itemElement.GetElementsByTagName("term"))
							this.ApplyTemplates(termElement);
						foreach (XmlElement descriptionElement in itemElement.GetElementsByTagName("description"))
							this.ApplyTemplates(descriptionElement);
						this.writer.Write("</li>");
					}
					this.writer.Write("</ul>");
					break;
				case "number":
					this.writer.Write("<ol type='1'>");
					foreach (XmlElement itemElement in element.GetElementsByTagName("item"))
					{
						this.writer.Write("<li>");
						foreach (XmlElement termElement in itemElement.GetElementsByTagName("term"))
							this.ApplyTemplates(termElement);
						foreach (XmlElement descriptionElement in itemElement.GetElementsByTagName("description"))
							this.ApplyTemplates(descriptionElement);
						this.writer.Write("</li>");
					}
					this.writer.Write("</ol>");
					break;
				}
			}

			/// <summary>
			/// Returns the InnerText of the single match, escaped for HTML text and for attribute
			/// values quoted with ' or ". If the XPath matches zero nodes or more than one, it
			/// returns an empty string. For example, a cref of a&lt;b&gt; becomes
			/// a&amp;lt;b&amp;gt;.
			/// </summary>
			private string ValueOf(XmlNode parent, string xpath)
			{
				XmlNodeList nodeList = parent.SelectNodes(xpath);
				if (nodeList.Count == 1)
				{
					string result = nodeList[0].InnerText;
					result = result.Replace("<", "&lt;");
					result = result.Replace(">", "&gt;");
					result = result.Replace("\"", "&quot;");
					result = result.Replace("'", "&#39;");
					return result;
				}
				return string.Empty;
			}

			/// <summary>
			/// For an attribute XPath this tests whether the attribute is present, even if its
			/// value is empty.
			/// </summary>
			private bool Test(XmlNode parent, string test)
			{
				XmlNodeList nodeList = parent.SelectNodes(test);
				return nodeList.Count != 0;
			}

			/// <summary>
			/// Each call runs Translate again and appends to the same writer. A second call would
			/// return two bodies concatenated.
			/// </summary>
			public override string ToString()
			{
				this.Translate();
				return this.writer.ToString();
			}

			private XmlDocument document;
			/// <summary>
			/// The invariant culture keeps formatting independent of the user's locale.
			/// </summary>
			private TextWriter writer = new StringWriter(CultureInfo.InvariantCulture);
		}
	}
}
