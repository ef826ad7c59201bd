/*
 * A dialog where the user picks a product from ProgrammNames and activates it through a
 * NorlaRaControl built on the given context. The product list and the machine identifier are
 * filled in OnLoad, so ProgrammNames must be set before the window is shown. Both buttons pass the
 * current inputs to the control and get success back, with a demo end date through a ref string.
 * Success goes through Finish, which closes the window with DialogResult.OK. Failure keeps the
 * window open and puts a message in the red label at the bottom.
 */
using NorlaRa.Data;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NorlaRa
{
    /// <summary>
    /// Aktivierung online mit Seriennummer oder offline mit vier Aktivierungscodes zur
    /// angezeigten Rechnerkennung
    /// </summary>
    public class ActivateWindow : Form
    {
        /// <summary>
        /// Created once per window from the context passed in, and used both for the machine
        /// identifier and for both activation paths.
        /// </summary>
        private readonly NorlaRaControl _control;
        private readonly ComboBox _productBox = new ComboBox { Name = "productBox", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(130, 70), Width = 250 };
        private readonly TextBox _serialBox = new TextBox { Name = "serialBox", Location = new Point(130, 100), Width = 250 };
        private readonly Label _machineLabel = new Label { Name = "machineLabel", Location = new Point(130, 170), AutoSize = true };
        private readonly TextBox[] _codeBoxes = new TextBox[4];
        private readonly Label _responseLabel = new Label { Name = "responseLabel", Location = new Point(10, 265), Size = new Size(370, 60), ForeColor = Color.DarkRed };

        public List<string> ProgrammNames { get; set; } = new List<string>();

        public ActivateWindow(NorlaRaContext context)
        {
            _control = new NorlaRaControl(context);

            Text = "Produkt aktivieren";
            ClientSize = new Size(400, 330);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;

            var header = new BELSAVELGradientPanel { Dock = DockStyle.Top, Height = 50 };
            header.Controls.Add(new Label { Text = "Produkt aktivieren", Location = new Point(10, 15), AutoSize = true, BackColor = Color.Transparent, Font = new Font(Font.FontFamily, 12f) });
            Controls.Add(header);

            Controls.Add(new Label { Text = "Produkt:", Location = new Point(10, 73), AutoSize = true });
            Controls.Add(_productBox);
            Controls.Add(new Label { Text = "Seriennummer:", Location = new Point(10, 103), AutoSize = true });
            Controls.Add(_serialBox);
            var onlineButton = new Button { Name = "onlineButton", Text = "Online aktivieren", Location = new Point(130, 130), Width = 250 };
            onlineButton.Click += (s, e) => ActivateOnline();
            Controls.Add(onlineButton);

            Controls.Add(new Label { Text = "Rechnerkennung:", Location = new Point(10, 170), AutoSize = true });
            Controls.Add(_machineLabel);
            Controls.Add(new Label { Text = "Aktivierungscodes:", Location = new Point(10, 200), AutoSize = true });
            for (int i = 0; i < _codeBoxes.Length; i++)
            {
                // Box i sits at x = 130 + 64 * i, so the four 58-pixel boxes start at 130, 194,
                // 258 and 322, and the last one ends at 380, level with the right edge of the
                // 250-pixel fields above.
                _codeBoxes[i] = new TextBox { Name = "code" + (i + 1), Location = new Point(130 + i * 64, 197), Width = 58 };
                Controls.Add(_codeBoxes[i]);
            }
            var offlineButton = new Button { Name = "offlineButton", Text = "Offline aktivieren", Location = new Point(130, 230), Width = 250 };
            offlineButton.Click += (s, e) => ActivateOffline();
            Controls.Add(offlineButton);
            Controls.Add(_responseLabel);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            // Items are added here rather than in the constructor because ProgrammNames is set
            // after construction; with an empty list nothing is selected and SelectedItem stays
            // null for both activation calls.
            _productBox.Items.AddRange(ProgrammNames.Cast<object>().ToArray());
            if (_productBox.Items.Count > 0)
            {
                _productBox.SelectedIndex = 0;
            }
            // Offline activation passes this label's text back to the control, so the codes
            // entered must belong to exactly the identifier shown here.
            _machineLabel.Text = _control.GetContextSensitiveIdentifierShort(Types.HardwareIDType.DiskSerial);
            base.OnLoad(e);
        }

        private void ActivateOnline()
        {
            string responseText = "";
            string validUntil = "";
            // The serial is trimmed of surrounding spaces; responseText and validUntil start
            // empty, are filled by the control through ref, and on failure responseText is shown
            // as it came back.
            if (_control.ActivateOnlineLicenseServerWithDemo(_serialBox.Text.Trim(), (string)_productBox.SelectedItem, ref responseText, ref validUntil))
            {
                Finish(validUntil);
            }
            else
            {
                _responseLabel.Text = responseText;
            }
        }

        private void ActivateOffline()
        {
            string responseText = "";
            string validUntil = "";
            // The code boxes are passed untrimmed, unlike the serial, and on failure the control's
            // responseText is discarded and a fixed message is shown instead.
            if (_control.ActivateOfflineWithDemo(_serialBox.Text.Trim(), (string)_productBox.SelectedItem, _machineLabel.Text,
                                                 _codeBoxes[0].Text, _codeBoxes[1].Text, _codeBoxes[2].Text, _codeBoxes[3].Text,
                                                 ref responseText, ref validUntil))
            {
                Finish(validUntil);
            }
            else
            {
                _responseLabel.Text = "Aktivierungscode ungültig!";
            }
        }

        private void Finish(string validUntil)
        {
            // An empty validUntil means no end date, so no message appears; any other value is
            // shown as a demo end date before the window closes.
            if (validUntil != "")
            {
                MessageBox.Show("Demo gültig bis " + validUntil, Text);
            }
            // Setting DialogResult lets a caller that used ShowDialog see that activation
            // succeeded.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
