namespace Chipmunk
{
    using System;
    using System.Drawing;
    using System.Reflection;
    using System.Text;
    using System.Windows.Forms;

    using Chipmunk.Common;
    using Chipmunk.Properties;

    /// <summary>
    /// Shows the product, version, company and licence; ToJsonString gives the same facts to
    /// scripts.
    /// </summary>
    internal class AboutBox : Form
    {
        internal AboutBox()
        {
            Text = "About " + Application.ProductName;
            Icon = Resources.AppIcon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(380, 200);

            PictureBox logo = new PictureBox();
            logo.Image = Resources.Logo;
            logo.SizeMode = PictureBoxSizeMode.CenterImage;
            logo.SetBounds(12, 12, 64, 64);
            Label info = new Label();
            StringBuilder text = new StringBuilder();
            // Each pair becomes one line of the form "Label: value", in the order GetProperties
            // returns them.
            foreach (string[] property in GetProperties())
            {
                text.AppendFormat("{0}: {1}", property[0], property[1]).AppendLine();
            }
            info.Text = text.ToString();
            info.SetBounds(88, 12, 280, 140);
            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.SetBounds(293, 164, 75, 26);
            Controls.AddRange(new Control[] { logo, info, buttonOK });
            // OK is both the accept and the cancel button, so Enter and Esc both close the dialog
            // with DialogResult.OK.
            AcceptButton = buttonOK;
            CancelButton = buttonOK;
        }

        /// <summary>
        /// The about facts as a JSON object.
        /// </summary>
        internal static string ToJsonString()
        {
            StringBuilder json = new StringBuilder("{");
            foreach (string[] property in GetProperties())
            {
                // Length is 1 right after the opening brace, so only the first pair is written
                // without a leading comma.
                if (json.Length > 1)
                {
                    json.Append(",");
                }
                // Only values are escaped, and backslashes come first so the backslashes added for
                // quotes are not doubled again; the names are fixed words that need no escaping.
                // For example a value a"b is written as a\"b.
                json.AppendFormat("\"{0}\":\"{1}\"", property[0], property[1].Replace("\\", "\\\\").Replace("\"", "\\\""));
            }
            return json.Append("}").ToString();
        }

        private static string[][] GetProperties()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string copyright = string.Empty;
            object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            if (attributes.Length > 0)
            {
                copyright = ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
            // An activated licence names the licensed user; any other mode shows the trial day,
            // e.g. DaysInUse 5 and TrialPeriod 30 give "Evaluation, day 5 of 30".
            string license = StateService.LicenseMode == LicenseMode.Activated
                ? "Licensed to " + StateService.LicensedUser
                : string.Format("Evaluation, day {0} of {1}", StateService.DaysInUse, StateService.TrialPeriod);

            return new string[][]
            {
                new string[] { "Product", Application.ProductName },
                new string[] { "Version", StateService.AssemblyVersion.ToString() },
                new string[] { "Company", Application.CompanyName },
                new string[] { "Copyright", copyright },
                new string[] { "License", license }
            };
        }
    }
}
