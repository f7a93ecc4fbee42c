/*
 * Edits XML documentation comments as source-style lines and previews them live. The editor holds
 * each line prefixed with "/// ". The Documentation property converts both ways: its setter adds
 * the prefix to every line and its getter strips it again. Every text change reads Documentation,
 * wraps it in <member> and hands it to the viewer. Context-menu items write template tags through
 * SelectedText. The cut, copy and paste items are re-enabled each time the editor gains focus or
 * its selection moves.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace Reflector
{
    class Documentor : Control
    {
        /// <summary>
        /// Holds the prefixed comment lines; its text is the only source the Documentation getter
        /// reads.
        /// </summary>
        RichTextBox editor = new RichTextBox();
        /// <summary>
        /// Renders the XML preview and receives a fresh string on each editor text change.
        /// </summary>
        Reflector.UserInterface.DocumentationControl viewer;
        /// <summary>
        /// These three menu items are kept as fields, unlike the other items, because
        /// UpdateContextMenu toggles their Enabled state.
        /// </summary>
        MenuItem cutButton;
        MenuItem copyButton;
        MenuItem pasteButton;

        public Documentor()
        {
            // The container, viewer and splitter take no tab stops, which leaves the editor as the
            // only stop, at index 0.
            this.TabStop = false;
            this.Dock = DockStyle.Fill;

            this.viewer = new UserInterface.DocumentationControl();
            this.viewer.TabStop = false;

            Splitter splitter = new Splitter();
            splitter.TabStop = false;
            splitter.Dock = DockStyle.Top;

            this.editor.BackColor = Color.FromArgb(250, 250, 225);
            this.editor.TabStop = true;
            this.editor.TabIndex = 0;
            this.editor.Font = new Font("Courier New", 9);
            this.editor.Size = new Size(100, 150);
            this.editor.Dock = DockStyle.Top;
            this.editor.WordWrap = false;
            // Tab inserts a tab character instead of moving focus; the Documentation getter trims
            // such leading tabs along with spaces.
            this.editor.AcceptsTab = true;
            this.editor.TextChanged += new EventHandler(this.Editor_TextChanged);
            this.editor.SelectionChanged += new EventHandler(this.Editor_SelectionChanged);
            this.editor.GotFocus += new EventHandler(this.Editor_GotFocus);

            this.cutButton = new MenuItem("Cu&t", new EventHandler(Cut_Click), Shortcut.CtrlX);
            this.copyButton = new MenuItem("&Copy", new EventHandler(Copy_Click), Shortcut.CtrlC);
            this.pasteButton = new MenuItem("&Paste", new EventHandler(Paste_Click), Shortcut.CtrlV);

            this.editor.ContextMenu = new ContextMenu();
            this.editor.ContextMenu.MenuItems.Add(this.cutButton);
            this.editor.ContextMenu.MenuItems.Add(this.copyButton);
            this.editor.ContextMenu.MenuItems.Add(this.pasteButton);
            this.editor.ContextMenu.MenuItems.Add("-");
            this.editor.ContextMenu.MenuItems.Add(new MenuItem("Select &All", new EventHandler(SelectAll_Click), Shortcut.CtrlA));
            this.editor.ContextMenu.MenuItems.Add("-");
            this.editor.ContextMenu.MenuItems.Add(new MenuItem("Insert <param>", new EventHandler(Param_Click), Shortcut.CtrlR));
            this.editor.ContextMenu.MenuItems.Add(new MenuItem("Insert <exception>", new EventHandler(Exception_Click), Shortcut.CtrlI));
            this.editor.ContextMenu.MenuItems.Add(new MenuItem("Insert <example>", new EventHandler(Example_Click), Shortcut.CtrlM));
            this.editor.ContextMenu.MenuItems.Add(new MenuItem("Insert <seealso>", new EventHandler(SeeAlso_Click), Shortcut.CtrlS));
            this.editor.ContextMenu.MenuItems.Add("-");
            this.editor.ContextMenu.MenuItems.Add(new MenuItem("Insert <see>", new EventHandler(See_Click), Shortcut.CtrlE));
            this.editor.ContextMenu.MenuItems.Add(new MenuItem("Insert <note>", new EventHandler(Note_Click), Shortcut.CtrlN));
            this.editor.ContextMenu.MenuItems.Add(new MenuItem("Insert <table>", new EventHandler(Table_Click), Shortcut.CtrlT));
            this.editor.ContextMenu.MenuItems.Add("-");
            this.editor.ContextMenu.MenuItems.Add(new MenuItem("Insert <![CDATA[...]]>", new EventHandler(CDATA_Click), Shortcut.CtrlD));

            // The editor is added last, so WinForms' reverse-order docking docks it first: it
            // takes the top edge and the splitter sits right below it.
            this.Controls.Add(viewer);
            this.Controls.Add(splitter);
            this.Controls.Add(editor);

            // The setter turns these two lines into "/// <summary>..." and "/// <remarks>...". The
            // trailing \n adds no third line because ReadLine returns null after it.
            this.Documentation = "<summary>Your summary...</summary>\n" +
                                 "<remarks>Your remarks...</remarks>\n";

            // Sets the preview using the same <member> wrapping that the TextChanged handler uses.
            this.viewer.Documentation = "<member>" + this.Documentation + "</member>";

            this.editor.Select(0, 0);
            this.editor.ScrollToCaret();
            this.editor.Focus();
        }

        void CDATA_Click(object sender, EventArgs e)
        {
            // Inline tags like this one replace the selection, or go in at the caret, with no
            // prefix or line break, so they suit the middle of an existing line.
            this.editor.SelectedText =  "<![CDATA[ <YourXmlFragment>...</YourXmlFragment> ]]>";
        }

        void Table_Click(object sender, EventArgs e)
        {
            // Only the first line lands on the caret's line, and the lines after it start without
            // "/// ". The getter passes unprefixed lines through unchanged, so the preview still
            // reads the whole table.
            this.editor.SelectedText = "<list type=\"table\">" + Environment.NewLine +
                                       "<listheader><term>Items</term><description>Descriptions</description></listheader>" + Environment.NewLine +
                                       "<item><term>Item1</term><description>Your Description</description></item>" + Environment.NewLine +
                                       "<item><term>Item2</term><description>Your Description</description></item>" + Environment.NewLine +
                                       "</list>";
        }

        void Note_Click(object sender, EventArgs e)
        {
            this.editor.SelectedText =  "<note type=\"note\">Your note...</note>";
        }

        void See_Click(object sender, EventArgs e)
        {
            this.editor.SelectedText =  "<see cref=\"T:YourMember\"/>";
        }        

        void Param_Click(object sender, EventArgs e)
        {
            // Line-level tags carry their own prefix and trailing newline, so they belong at the
            // start of an empty line. Inserted mid-line, their "/// " would sit after other text,
            // and the getter would not strip it.
            this.editor.SelectedText =  this.Prefix + "<param name=\"param1\">Your description...</param>" + Environment.NewLine;
        }

        void Exception_Click(object sender, EventArgs e)
        {
            this.editor.SelectedText = this.Prefix + "<exception cref=\"T:YourException\">Your description...</exception>" + Environment.NewLine;
        }

        void Example_Click(object sender, EventArgs e)
        {
            // Each of the three lines gets its own prefix, so the getter strips all of them again.
            this.editor.SelectedText = this.Prefix + "<example>Your description..." + Environment.NewLine + 
                                       this.Prefix + "<code lang=\"C#\">Your code...</code>" + Environment.NewLine + 
                                       this.Prefix + "</example>" + Environment.NewLine;
        }

        void SeeAlso_Click(object sender, EventArgs e)
        {
            this.editor.SelectedText = this.Prefix  + "<seealso cref=\"T:YourMember\"/>" + Environment.NewLine;
        }

        /// <summary>
        /// Focus and selection changes both refresh the menu, so its item states match the editor
        /// when the menu opens.
        /// </summary>
        void Editor_GotFocus(object sender, EventArgs e)
        {
            this.UpdateContextMenu();
        }

        void Editor_SelectionChanged(object sender, EventArgs e)
        {
            this.UpdateContextMenu();
        }

        void Editor_TextChanged(object sender, EventArgs e)
        {
            // Rebuilds the whole preview from all editor lines on every change, so even a
            // keystroke that leaves the XML unbalanced is passed to the viewer.
            this.viewer.Documentation = "<member>" + this.Documentation + "</member>";
        }

        void UpdateContextMenu()
        {
            // Cut and Copy are enabled only when the selection is non-empty; a bare caret disables
            // both.
            this.cutButton.Enabled = this.editor.SelectedText.Length > 0;
            this.copyButton.Enabled = this.editor.SelectedText.Length > 0;
            // Getting the clipboard can throw if another process holds it open; nothing here
            // catches that. An empty clipboard holds no text and leaves Paste disabled.
            this.pasteButton.Enabled = Clipboard.ContainsText();
        }

        void Cut_Click(object sender, EventArgs e)
        {
            this.editor.Cut();
        }

        void Copy_Click(object sender, EventArgs e)
        {
            this.editor.Copy();
        }

        void Paste_Click(object sender, EventArgs e)
        {
            this.editor.Paste();
        }

        void SelectAll_Click(object sender, EventArgs e)
        {
            this.editor.SelectAll();
        }

        string Documentation
        {
            get
            {
                // Each line is written with WriteLine, so the result always ends with a newline,
                // even for a single line.
                StringWriter writer = new StringWriter();

                // Reverses the setter: after leading spaces and tabs are trimmed, "/// " is
                // removed, then "///" if still present. Example: "  /// <summary>" becomes
                // "<summary>", and "///x" becomes "x". Lines without a prefix pass through
                // unchanged.
                foreach (string line in this.editor.Lines)
                {
                    string documentationLine = line.TrimStart(' ', '\t');
                    if (documentationLine.StartsWith(this.Prefix))
                        documentationLine = documentationLine.Substring(this.Prefix.Length);
                    if (documentationLine.StartsWith(this.Prefix.Trim()))
                        documentationLine = documentationLine.Substring(this.Prefix.Trim().Length);
                    writer.WriteLine(documentationLine);
                }

                return writer.ToString();
            }        
            set
            {
                // ReadLine splits on \n, \r or \r\n, so text with either line-ending style yields
                // the same lines.
                StringReader documentationLines = new StringReader(value);

                StringWriter sourceLines = new StringWriter();
                for (string documentationLine = documentationLines.ReadLine(); documentationLine != null; documentationLine = documentationLines.ReadLine())
                    sourceLines.WriteLine(this.Prefix + documentationLine);

                // Replacing Text raises TextChanged, which reads the lines back through the getter
                // to refresh the preview.
                this.editor.Text = sourceLines.ToString();
            }
        }

        string Prefix
        {
            // Used by both conversions and by the line-level insert handlers; the getter also
            // accepts the trimmed form "///".
            get { return "/// "; }
        }
    }
}
