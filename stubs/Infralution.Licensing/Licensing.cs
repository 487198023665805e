// Stand-in for the Infralution.Licensing library (EncryptedLicenseProvider, EncryptedLicense,
// LicenseInstallForm, EvaluationMonitor), holding only the members Chipmunk's AppContext calls.
// No licence is ever valid: GetLicense finds none and the install form accepts no key. The
// EvaluationMonitor records the real date of first use and counts the days since, so the
// program runs in its trial mode and expires after the trial period.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Infralution.Licensing
{
    /// <summary>An installed licence; none is ever issued by this stand-in.</summary>
    public class EncryptedLicense
    {
        private EncryptedLicense()
        {
        }

        public string LicenseKey { get; private set; }

        public string ProductInfo { get; private set; }
    }

    /// <summary>Looks for an installed licence; no key validates, so there never is one.</summary>
    public class EncryptedLicenseProvider
    {
        public EncryptedLicense GetLicense(string licenseParameters, string licenseFile)
        {
            return null;
        }
    }

    /// <summary>Asks the user for a licence key; every key is refused.</summary>
    public class LicenseInstallForm : Form
    {
        private TextBox keyBox = new TextBox();

        public LicenseInstallForm()
        {
            Text = "Install License";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(420, 130);

            Label label = new Label();
            label.Name = "labelProduct";
            label.SetBounds(12, 12, 396, 36);
            Controls.Add(label);
            Controls.Add(new Label { Text = "License key:", Bounds = new Rectangle(12, 54, 80, 20) });
            keyBox.SetBounds(95, 52, 313, 20);
            Controls.Add(keyBox);

            Button install = new Button { Text = "&Install", Bounds = new Rectangle(172, 92, 115, 26) };
            install.Click += delegate
            {
                MessageBox.Show(this, "The license key is not valid.", "Install License",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            };
            Controls.Add(install);
            Button evaluate = new Button { Text = "&Evaluate", Bounds = new Rectangle(293, 92, 115, 26), DialogResult = DialogResult.Cancel };
            Controls.Add(evaluate);
            AcceptButton = install;
            CancelButton = evaluate;
        }

        /// <summary>Shows the form; returns the installed licence, which is always null.</summary>
        public EncryptedLicense ShowDialog(string productName, string website, string licenseFile)
        {
            Controls["labelProduct"].Text = string.Format(
                "{0} is not licensed. Enter a license key from {1}, or choose Evaluate.", productName, website);
            ShowDialog();
            return null;
        }
    }

    /// <summary>Keeps the date of first use for a product id and counts the days in use.</summary>
    public class EvaluationMonitor
    {
        private readonly DateTime firstUse;
        private readonly bool invalid;

        public EvaluationMonitor(string productId)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Infralution");
            string file = Path.Combine(folder, productId + ".eval");
            try
            {
                if (File.Exists(file))
                {
                    firstUse = DateTime.ParseExact(File.ReadAllText(file).Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                }
                else
                {
                    firstUse = DateTime.Today;
                    Directory.CreateDirectory(folder);
                    File.WriteAllText(file, firstUse.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                }
                // a first-use date in the future means the clock was turned back
                invalid = firstUse > DateTime.Today;
            }
            catch (Exception)
            {
                invalid = true;
            }
        }

        /// <summary>Day of the evaluation: 1 on the day of first use.</summary>
        public int DaysInUse
        {
            get { return (DateTime.Today - firstUse).Days + 1; }
        }

        public bool Invalid
        {
            get { return invalid; }
        }
    }
}
