/*
 * A fixed-size dialog that shows a program name large in a gradient header, a version line beneath
 * it and an OK button at the bottom; callers set ProgramName and ProgramVersion before showing it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NorlaRa
{
    public class AboutWindow : Form
    {
        private readonly Label _nameLabel = new Label { Name = "nameLabel", Dock = DockStyle.Fill, Font = new Font(SystemFonts.DefaultFont.FontFamily, 14f), BackColor = Color.Transparent, Padding = new Padding(10, 10, 0, 0) };
        private readonly Label _versionLabel = new Label { Name = "versionLabel", Dock = DockStyle.Top, Height = 40, Padding = new Padding(10) };

        /// <summary>
        /// ProgramName and ProgramVersion read and write the label texts directly, so a change
        /// shows at once even while the dialog is open.
        /// </summary>
        public string ProgramName { get { return _nameLabel.Text; } set { _nameLabel.Text = value; } }

        public string ProgramVersion { get { return _versionLabel.Text; } set { _versionLabel.Text = value; } }

        public AboutWindow()
        {
            Text = "Info";
            ClientSize = new Size(360, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;

            var header = new BELSAVELGradientPanel { Dock = DockStyle.Top, Height = 50 };
            header.Controls.Add(_nameLabel);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom, Height = 30 };
            AcceptButton = ok;

            // WinForms docks the last added control first, so OK takes the bottom, the header
            // takes the top and the version label fills in below the header.
            Controls.Add(_versionLabel);
            Controls.Add(header);
            Controls.Add(ok);
        }
    }
}
