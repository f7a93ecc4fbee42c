/*
 * Starts a Windows Forms message loop on a single-threaded apartment thread, showing one
 * fixed-size main window whose only child is the Documentor editor, which fills it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Reflector
{
    class ApplicationWindow : Form
	{
        [STAThread]
        public static void Main()
        {
            Application.Run(new ApplicationWindow());
        }

        public ApplicationWindow()
        {
            this.Icon = SystemIcons.Application;
            this.Text = "Syvizo Pelbeto's .NET Documentor";
            this.Size = new Size(500, 600);

            Documentor documentor = new Documentor();
            this.Controls.Add(documentor);
        }
    }
}
