/*
 * A modal dialog where the user sets a longitude and latitude, either as decimal degrees or as
 * degrees, minutes and seconds, chooses a sun threshold, and turns dawn/dusk events on or off. The
 * constructor copies the stored settings into fields and controls, and Load shows today's sunrise
 * and sunset for them. Test and Save share one pattern. If the degrees, minutes and seconds option
 * is checked with a nonzero entry, that entry is first converted into the decimal text box. The
 * text is then parsed by IsValidLongitude and IsValidLatitude, which write the result into the
 * fields and report errors in labelInfo. Test passes valid results to DawnDusk.GetSunInformation
 * for display, while Save stores them and closes with OK.
 */
namespace Chipmunk
{
    using System;
    using System.Windows.Forms;
	using System.Globalization;

    /// <summary>
    /// Dawn Dusk Settings UI class.
    /// </summary>
    internal class DawnDuskSettings : Form
    {
        /// <summary>
        /// These fields start as the stored settings and are overwritten by every validation pass.
        /// </summary>
        private bool enabled;
        /// <summary>
        /// After a Test or Save these hold the last parsed values, valid or not. At Load they are
        /// still the stored settings.
        /// </summary>
        private double longitude;
        private double latitude;
        /// <summary>
        /// Only the Test button overwrites this field. Save reads the combo box directly.
        /// </summary>
        private SunThreshold sunThreshold;

        /// <summary>
        /// Dispose releases this only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private CheckBox checkBoxEnable;
        private Label label1;
        private ComboBox comboBoxSunThreshold;
        private GroupBox groupBoxLongitude;
        private GroupBox groupBoxLatitude;
        private GroupBox groupBoxTestSettings;
        private Label labelSunset;
        private Label labelSunrise;
        private Label labelInfo;
        private Button buttonGetTimes;
        private Button buttonSave;
        private Button buttonCancel;
        private Label labelDecimalDegressLongitude;
        private NumericUpDown numericUpDownDegLong;
        /// <summary>
        /// Both radio buttons sit in the same group box, so WinForms lets only one be checked at a
        /// time. The designer starts the decimal one checked.
        /// </summary>
        private RadioButton radioButtonLongitude;
        private Label label4;
        private Label label3;
        private Label label2;
        private TextBox textBoxLongitude;
        private RadioButton radioButtonDecimalLongitude;
        private NumericUpDown numericUpDownSecsLong;
        private NumericUpDown numericUpDownMinsLong;
        private NumericUpDown numericUpDownSecsLat;
        private NumericUpDown numericUpDownMinsLat;
        private NumericUpDown numericUpDownDegLat;
        private Label label6;
        private Label label7;
        private Label label8;
        /// <summary>
        /// This is paired with radioButtonDecimalLatitude inside groupBoxLatitude, in the same way
        /// as the longitude pair.
        /// </summary>
        private RadioButton radioButtonLatitude;
        private TextBox textBoxLatitude;
        private RadioButton radioButtonDecimalLatitude;
        private Label label5;
        /// <summary>
        /// The designer registers this provider's keyword and Topic navigator on the form, so F1
        /// opens the DawnDusk topic of the help file.
        /// </summary>
        private HelpProvider helpProvider1;
        private LinkLabel linkLabel1;

        /// <summary>
        /// Initializes a new instance of the <see cref="DawnDuskSettings"/> class.
        /// </summary>
        internal DawnDuskSettings()
        {
            // Every control field used below is created here, so this call must come before any of
            // them is touched.
            this.InitializeComponent();
            this.Icon = Chipmunk.Properties.Resources.AppIcon;
            // The test times are computed for today, so the group is titled with today's date.
            this.groupBoxTestSettings.Text = DateTime.Today.ToLongDateString();

            // This replaces the relative help path set by the designer, so the help file is found
            // from the startup folder whatever the working directory.
            this.helpProvider1.HelpNamespace = System.IO.Path.Combine(Application.StartupPath, @"Help\chipmunk.chm");

            // Settings are read once here. Later changes to the stored values are not seen while
            // the dialog is open.
            this.enabled = IsolatedStorage.Settings.EnableDawnDusk;
            this.longitude = IsolatedStorage.Settings.Longitude;
            this.latitude = IsolatedStorage.Settings.Latitude;
            this.sunThreshold = IsolatedStorage.Settings.SunThreshold;

            this.checkBoxEnable.Checked = this.enabled;
            // Invariant formatting matches the invariant parsing in IsValidLongitude and
            // IsValidLatitude, so the value round-trips under any user culture.
            this.textBoxLongitude.Text = this.longitude.ToString(CultureInfo.InvariantCulture);
            this.textBoxLatitude.Text = this.latitude.ToString(CultureInfo.InvariantCulture);
            // The SunThreshold values must stay in the same order as the combo items Official,
            // Civil, Nautical, Astronomical, because the enum and the index are cast into each
            // other.
            this.comboBoxSunThreshold.SelectedIndex = (int)this.sunThreshold;

            // Each text box is enabled only while its decimal radio button is checked. The numeric
            // fields below follow the other button of each pair.
            this.textBoxLongitude.DataBindings.Add("Enabled", this.radioButtonDecimalLongitude, "Checked");
            this.textBoxLatitude.DataBindings.Add("Enabled", this.radioButtonDecimalLatitude, "Checked");

            // The decimal buttons start checked, so these numeric fields begin disabled and the
            // text boxes enabled.
            this.numericUpDownDegLong.DataBindings.Add("Enabled", this.radioButtonLongitude, "Checked");
            this.numericUpDownMinsLong.DataBindings.Add("Enabled", this.radioButtonLongitude, "Checked");
            this.numericUpDownSecsLong.DataBindings.Add("Enabled", this.radioButtonLongitude, "Checked");

            this.numericUpDownDegLat.DataBindings.Add("Enabled", this.radioButtonLatitude, "Checked");
            this.numericUpDownMinsLat.DataBindings.Add("Enabled", this.radioButtonLatitude, "Checked");
            this.numericUpDownSecsLat.DataBindings.Add("Enabled", this.radioButtonLatitude, "Checked");
        }

        #region UI Event Handlers

        /// <summary>
        /// Validates both coordinates and shows today's times for them without storing anything. A
        /// degrees, minutes and seconds entry stays converted in the text box afterwards.
        /// </summary>
        private void buttonGetTimes_Click(object sender, EventArgs e)
        {
            // Clearing first means an invalid entry leaves no stale times or messages on screen.
            this.labelInfo.Text = string.Empty;
            this.labelSunrise.Text = string.Empty;
            this.labelSunset.Text = string.Empty;

            bool validLongitude = false, validLatitude = false;

            // The text box is updated only when some degrees, minutes or seconds field is nonzero,
            // so all zeros leave the typed decimal value in place.
            if (this.radioButtonLongitude.Checked && (this.numericUpDownDegLong.Value != 0 || this.numericUpDownMinsLong.Value > 0 || this.numericUpDownSecsLong.Value > 0))
            {
                // For example, 2° 30' 0" writes "2.5". The text box is parsed below, so converted
                // and typed values pass the same validation.
                this.textBoxLongitude.Text = ConvertToDecimalDegrees(this.numericUpDownDegLong.Value, this.numericUpDownMinsLong.Value, this.numericUpDownSecsLong.Value).ToString(CultureInfo.InvariantCulture);
            }

            // The out argument overwrites the field even when validation fails: with 0 if parsing
            // fails, or with the out-of-range value.
            if (this.IsValidLongitude(this.textBoxLongitude.Text, out this.longitude))
            {
                validLongitude = true;
            }

            // This mirrors the longitude step. A latitude of 0° 0' 0" leaves the typed decimal
            // text unchanged.
            if (this.radioButtonLatitude.Checked && (this.numericUpDownDegLat.Value != 0 || this.numericUpDownMinsLat.Value > 0 || this.numericUpDownSecsLat.Value > 0))
            {
                this.textBoxLatitude.Text = ConvertToDecimalDegrees(this.numericUpDownDegLat.Value, this.numericUpDownMinsLat.Value, this.numericUpDownSecsLat.Value).ToString(CultureInfo.InvariantCulture);
            }

            // Both validators write labelInfo, so when both fail only the latitude message is
            // shown.
            if (this.IsValidLatitude(this.textBoxLatitude.Text, out this.latitude))
            {
                validLatitude = true;
            }

            // If either coordinate fails, the sunrise and sunset labels stay empty and labelInfo
            // keeps the last validator message.
            if (validLongitude && validLatitude)
            {
                // The threshold is read only for the test and is not stored here.
                this.sunThreshold = (SunThreshold)this.comboBoxSunThreshold.SelectedIndex;

                try
                {
                    // The calculation takes latitude before longitude.
                    var si = DawnDusk.GetSunInformation(DateTime.Today, this.latitude, this.longitude, this.sunThreshold);

                    // TimeOfDay is a TimeSpan, so the label shows hh:mm:ss with no date.
                    this.labelSunrise.Text = "Sunrise: " + si.Sunrise.TimeOfDay;
                    this.labelSunset.Text = "Sunset: " + si.Sunset.TimeOfDay;
                }
                catch (Exception ex)
                {
                    // Wrapping keeps the original exception as InnerException under a readable
                    // message. The dialog stays open after the handler returns.
                    string s = "There was an error while attempting to retrieve sunrise/sunset times.";
                    ApplicationException ae = new ApplicationException(s, ex);
                    GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(ae));
                }
            }
        }

        /// <summary>
        /// Runs the same conversion and validation as Test, but it does not clear labelInfo first.
        /// A message from an earlier pass stays until a validator overwrites it.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            bool validLongitude = false, validLatitude = false;

            if (this.radioButtonLongitude.Checked && (this.numericUpDownDegLong.Value != 0 || this.numericUpDownMinsLong.Value > 0 || this.numericUpDownSecsLong.Value > 0))
            {
                this.textBoxLongitude.Text = ConvertToDecimalDegrees(this.numericUpDownDegLong.Value, this.numericUpDownMinsLong.Value, this.numericUpDownSecsLong.Value).ToString(CultureInfo.InvariantCulture);
            }

            // As in Test, a failed parse or an out-of-range value still overwrites the field.
            if (this.IsValidLongitude(this.textBoxLongitude.Text, out this.longitude))
            {
                validLongitude = true;
            }

            if (this.radioButtonLatitude.Checked && (this.numericUpDownDegLat.Value != 0 || this.numericUpDownMinsLat.Value > 0 || this.numericUpDownSecsLat.Value > 0))
            {
                this.textBoxLatitude.Text = ConvertToDecimalDegrees(this.numericUpDownDegLat.Value, this.numericUpDownMinsLat.Value, this.numericUpDownSecsLat.Value).ToString(CultureInfo.InvariantCulture);
            }

            if (this.IsValidLatitude(this.textBoxLatitude.Text, out this.latitude))
            {
                validLatitude = true;
            }

            // The threshold is stored even when a coordinate is invalid.
            IsolatedStorage.Settings.SunThreshold = (SunThreshold)this.comboBoxSunThreshold.SelectedIndex;

            // The two coordinates are stored only as a pair. One valid coordinate on its own is
            // not saved.
            if (validLongitude && validLatitude)
            {
                IsolatedStorage.Settings.Longitude = this.longitude;
                IsolatedStorage.Settings.Latitude = this.latitude;
                // Setting DialogResult closes a modal form and reports OK to the caller.
                this.DialogResult = DialogResult.OK;
            }

            // The enable flag is stored whatever the coordinates. With invalid coordinates
            // DialogResult stays unset and the dialog stays open.
            IsolatedStorage.Settings.EnableDawnDusk = this.checkBoxEnable.Checked;
        }

        /// <summary>
        /// Opens the same topic that F1 reaches through helpProvider1.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // HelpNamespace here is the absolute path set in the constructor, not the designer's
            // relative one.
            Help.ShowHelp(this, this.helpProvider1.HelpNamespace, "MainMenu.htm#DawnDusk");
        }

        /// <summary>
        /// Times are shown for the stored settings before the user edits anything. Errors go to the
        /// global handler, and the help text is set afterwards either way.
        /// </summary>
        private void DawnDuskSettings_Load(object sender, EventArgs e)
        {
            try
            {
                // Load runs after the constructor, so these are the stored values with no user
                // edits yet.
                var si = DawnDusk.GetSunInformation(DateTime.Today, this.latitude, this.longitude, this.sunThreshold);

                this.labelSunrise.Text = "Sunrise: " + si.Sunrise.TimeOfDay;
                this.labelSunset.Text = "Sunset: " + si.Sunset.TimeOfDay;
            }
            catch (Exception ex)
            {
                string s = "There was an error while attempting to retrieve sunrise/sunset times.";
                ApplicationException ae = new ApplicationException(s, ex);
                GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(ae));
            }

            // This line sits after the try block, so the instructions appear even when the
            // calculation fails.
            this.labelInfo.Text = "Enter longitude and latitude values for your location either in decimal format or in degrees, minutes and seconds.";
        }

        /// <summary>
        /// CheckedChanged fires on both check and uncheck. Only a switch to decimal copies the
        /// degrees, minutes and seconds into the text box.
        /// </summary>
        private void radioButtonDecimalLongitude_CheckedChanged(object sender, EventArgs e)
        {
            // Switching back to degrees, minutes and seconds does nothing. The numeric fields are
            // not filled from the text box, so they keep their earlier values.
            if (radioButtonDecimalLongitude.Checked)
            {
                if (this.numericUpDownDegLong.Value != 0 || this.numericUpDownMinsLong.Value > 0 || this.numericUpDownSecsLong.Value > 0)
                {
                    this.textBoxLongitude.Text = ConvertToDecimalDegrees(this.numericUpDownDegLong.Value, this.numericUpDownMinsLong.Value, this.numericUpDownSecsLong.Value).ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// The latitude counterpart of the longitude handler, using the latitude numeric fields and
        /// text box.
        /// </summary>
        private void radioButtonDecimalLatitude_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonDecimalLatitude.Checked)
            {
                if (this.numericUpDownDegLat.Value != 0 || this.numericUpDownMinsLat.Value > 0 || this.numericUpDownSecsLat.Value > 0)
                {
                    this.textBoxLatitude.Text = ConvertToDecimalDegrees(this.numericUpDownDegLat.Value, this.numericUpDownMinsLat.Value, this.numericUpDownSecsLat.Value).ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        #endregion

        /// <summary>
        /// Degrees are rounded to whole units before summing and carry the sign, so -12° 30' 36"
        /// gives -(12 + 0.5 + 0.01) = -12.51. With 0 degrees the result is never negative.
        /// </summary>
        private decimal ConvertToDecimalDegrees(decimal degrees, decimal minutes, decimal seconds)
        {
            // decimal.Round defaults to banker's rounding, so a fractional 2.5 becomes 2 and 3.5
            // becomes 4. Minutes and seconds are not passed through Math.Abs. Their controls keep
            // the default minimum of 0 and a maximum of 59.
            decimal decimalVal = decimal.Round(Math.Abs(degrees), 0) + (decimal.Round(minutes, 0) / 60) + (decimal.Round(seconds, 0) / 3600);
            if (degrees < 0)
            {
                decimalVal = -decimalVal;
            }

            // Five places keeps one-second resolution, since 1/3600 = 0.000277...
            return decimal.Round(decimalVal, 5);
        }

        /// <summary>
        /// Returns true only for a number from -180 to 180 inclusive. On success labelInfo is left
        /// untouched, and on any failure it is overwritten with a message.
        /// </summary>
        private bool IsValidLongitude(string input, out double result)
        {
            // Group separators are not allowed, so a comma makes the parse fail instead of being
            // skipped. Parentheses and a currency symbol are also accepted.
            if (double.TryParse(input, System.Globalization.NumberStyles.Any & ~System.Globalization.NumberStyles.AllowThousands, System.Globalization.NumberFormatInfo.InvariantInfo, out result))
            {
                // Both bounds are inclusive. "NaN" parses under the invariant format but fails
                // both comparisons, so it gets the range message.
                if (result >= -180 && result <= 180)
                {
                    return true;
                }

                this.labelInfo.Text = "Longitude must be between -180 and +180 degrees";
                return false;
            }

            // Reached for empty text and for any input that does not parse, such as "12,5", since
            // group separators are excluded.
            this.labelInfo.Text = "Longitude must be in the format [-][digits][decimal][digits]";
            return false;
        }

        /// <summary>
        /// Uses the same parse rules as IsValidLongitude, with the range -90 to 90 and its own
        /// messages.
        /// </summary>
        private bool IsValidLatitude(string input, out double result)
        {
            if (double.TryParse(input, System.Globalization.NumberStyles.Any & ~System.Globalization.NumberStyles.AllowThousands, System.Globalization.NumberFormatInfo.InvariantInfo, out result))
            {
                // Both bounds are inclusive, so the poles at 90 and -90 are accepted.
                if (result >= -90 && result <= 90)
                {
                    return true;
                }

                this.labelInfo.Text = "Latitude must be between -90 and +90 degrees";
                return false;
            }

            this.labelInfo.Text = "Latitude must be in the format [-][digits][decimal][digits]";
            return false;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit dispose, not from the finalizer path.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            // The base Form disposes its child controls, so the fields need no separate cleanup.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.checkBoxEnable = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxSunThreshold = new System.Windows.Forms.ComboBox();
			this.groupBoxLongitude = new System.Windows.Forms.GroupBox();
			this.numericUpDownSecsLong = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownMinsLong = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownDegLong = new System.Windows.Forms.NumericUpDown();
			this.radioButtonLongitude = new System.Windows.Forms.RadioButton();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxLongitude = new System.Windows.Forms.TextBox();
			this.radioButtonDecimalLongitude = new System.Windows.Forms.RadioButton();
			this.labelDecimalDegressLongitude = new System.Windows.Forms.Label();
			this.groupBoxLatitude = new System.Windows.Forms.GroupBox();
			this.numericUpDownSecsLat = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownMinsLat = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownDegLat = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.radioButtonLatitude = new System.Windows.Forms.RadioButton();
			this.textBoxLatitude = new System.Windows.Forms.TextBox();
			this.radioButtonDecimalLatitude = new System.Windows.Forms.RadioButton();
			this.label5 = new System.Windows.Forms.Label();
			this.groupBoxTestSettings = new System.Windows.Forms.GroupBox();
			this.labelInfo = new System.Windows.Forms.Label();
			this.labelSunset = new System.Windows.Forms.Label();
			this.labelSunrise = new System.Windows.Forms.Label();
			this.buttonGetTimes = new System.Windows.Forms.Button();
			this.buttonSave = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.groupBoxLongitude.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSecsLong)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinsLong)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDegLong)).BeginInit();
			this.groupBoxLatitude.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSecsLat)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinsLat)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDegLat)).BeginInit();
			this.groupBoxTestSettings.SuspendLayout();
			this.SuspendLayout();
			// 
			// checkBoxEnable
			// 
			this.checkBoxEnable.AutoSize = true;
			this.checkBoxEnable.Location = new System.Drawing.Point(12, 11);
			this.checkBoxEnable.Name = "checkBoxEnable";
			this.checkBoxEnable.Size = new System.Drawing.Size(156, 17);
			this.checkBoxEnable.TabIndex = 0;
			this.checkBoxEnable.Text = "Enable Dawn/Dusk Events";
			this.checkBoxEnable.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(229, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(76, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Sun Threshold";
			// 
			// comboBoxSunThreshold
			// 
			this.comboBoxSunThreshold.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSunThreshold.FormattingEnabled = true;
			this.comboBoxSunThreshold.Items.AddRange(new object[] {
            "Official",
            "Civil",
            "Nautical",
            "Astronomical"});
			this.comboBoxSunThreshold.Location = new System.Drawing.Point(310, 9);
			this.comboBoxSunThreshold.Name = "comboBoxSunThreshold";
			this.comboBoxSunThreshold.Size = new System.Drawing.Size(121, 21);
			this.comboBoxSunThreshold.TabIndex = 2;
			// 
			// groupBoxLongitude
			// 
			this.groupBoxLongitude.Controls.Add(this.numericUpDownSecsLong);
			this.groupBoxLongitude.Controls.Add(this.numericUpDownMinsLong);
			this.groupBoxLongitude.Controls.Add(this.numericUpDownDegLong);
			this.groupBoxLongitude.Controls.Add(this.radioButtonLongitude);
			this.groupBoxLongitude.Controls.Add(this.label4);
			this.groupBoxLongitude.Controls.Add(this.label3);
			this.groupBoxLongitude.Controls.Add(this.label2);
			this.groupBoxLongitude.Controls.Add(this.textBoxLongitude);
			this.groupBoxLongitude.Controls.Add(this.radioButtonDecimalLongitude);
			this.groupBoxLongitude.Controls.Add(this.labelDecimalDegressLongitude);
			this.groupBoxLongitude.Location = new System.Drawing.Point(12, 34);
			this.groupBoxLongitude.Name = "groupBoxLongitude";
			this.groupBoxLongitude.Size = new System.Drawing.Size(203, 128);
			this.groupBoxLongitude.TabIndex = 3;
			this.groupBoxLongitude.TabStop = false;
			this.groupBoxLongitude.Text = "Longitude";
			// 
			// numericUpDownSecsLong
			// 
			this.numericUpDownSecsLong.Location = new System.Drawing.Point(139, 82);
			this.numericUpDownSecsLong.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
			this.numericUpDownSecsLong.Name = "numericUpDownSecsLong";
			this.numericUpDownSecsLong.Size = new System.Drawing.Size(53, 20);
			this.numericUpDownSecsLong.TabIndex = 9;
			// 
			// numericUpDownMinsLong
			// 
			this.numericUpDownMinsLong.Location = new System.Drawing.Point(85, 82);
			this.numericUpDownMinsLong.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
			this.numericUpDownMinsLong.Name = "numericUpDownMinsLong";
			this.numericUpDownMinsLong.Size = new System.Drawing.Size(53, 20);
			this.numericUpDownMinsLong.TabIndex = 8;
			// 
			// numericUpDownDegLong
			// 
			this.numericUpDownDegLong.Location = new System.Drawing.Point(31, 82);
			this.numericUpDownDegLong.Maximum = new decimal(new int[] {
            180,
            0,
            0,
            0});
			this.numericUpDownDegLong.Minimum = new decimal(new int[] {
            180,
            0,
            0,
            -2147483648});
			this.numericUpDownDegLong.Name = "numericUpDownDegLong";
			this.numericUpDownDegLong.Size = new System.Drawing.Size(53, 20);
			this.numericUpDownDegLong.TabIndex = 7;
			// 
			// radioButtonLongitude
			// 
			this.radioButtonLongitude.AutoSize = true;
			this.radioButtonLongitude.Location = new System.Drawing.Point(11, 84);
			this.radioButtonLongitude.Name = "radioButtonLongitude";
			this.radioButtonLongitude.Size = new System.Drawing.Size(14, 13);
			this.radioButtonLongitude.TabIndex = 6;
			this.radioButtonLongitude.TabStop = true;
			this.radioButtonLongitude.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(136, 67);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(31, 13);
			this.label4.TabIndex = 5;
			this.label4.Text = "Secs";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(81, 67);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(29, 13);
			this.label3.TabIndex = 4;
			this.label3.Text = "Mins";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(28, 67);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(27, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Deg";
			// 
			// textBoxLongitude
			// 
			this.textBoxLongitude.Location = new System.Drawing.Point(31, 40);
			this.textBoxLongitude.Name = "textBoxLongitude";
			this.textBoxLongitude.Size = new System.Drawing.Size(160, 20);
			this.textBoxLongitude.TabIndex = 2;
			// 
			// radioButtonDecimalLongitude
			// 
			this.radioButtonDecimalLongitude.AutoSize = true;
			this.radioButtonDecimalLongitude.Checked = true;
			this.radioButtonDecimalLongitude.Location = new System.Drawing.Point(11, 43);
			this.radioButtonDecimalLongitude.Name = "radioButtonDecimalLongitude";
			this.radioButtonDecimalLongitude.Size = new System.Drawing.Size(14, 13);
			this.radioButtonDecimalLongitude.TabIndex = 1;
			this.radioButtonDecimalLongitude.TabStop = true;
			this.radioButtonDecimalLongitude.UseVisualStyleBackColor = true;
			this.radioButtonDecimalLongitude.CheckedChanged += new System.EventHandler(this.radioButtonDecimalLongitude_CheckedChanged);
			// 
			// labelDecimalDegressLongitude
			// 
			this.labelDecimalDegressLongitude.Location = new System.Drawing.Point(28, 23);
			this.labelDecimalDegressLongitude.Name = "labelDecimalDegressLongitude";
			this.labelDecimalDegressLongitude.Size = new System.Drawing.Size(169, 16);
			this.labelDecimalDegressLongitude.TabIndex = 0;
			this.labelDecimalDegressLongitude.Text = "Decimal Degrees (-180 to +180)";
			// 
			// groupBoxLatitude
			// 
			this.groupBoxLatitude.Controls.Add(this.numericUpDownSecsLat);
			this.groupBoxLatitude.Controls.Add(this.numericUpDownMinsLat);
			this.groupBoxLatitude.Controls.Add(this.numericUpDownDegLat);
			this.groupBoxLatitude.Controls.Add(this.label6);
			this.groupBoxLatitude.Controls.Add(this.label7);
			this.groupBoxLatitude.Controls.Add(this.label8);
			this.groupBoxLatitude.Controls.Add(this.radioButtonLatitude);
			this.groupBoxLatitude.Controls.Add(this.textBoxLatitude);
			this.groupBoxLatitude.Controls.Add(this.radioButtonDecimalLatitude);
			this.groupBoxLatitude.Controls.Add(this.label5);
			this.groupBoxLatitude.Location = new System.Drawing.Point(228, 34);
			this.groupBoxLatitude.Name = "groupBoxLatitude";
			this.groupBoxLatitude.Size = new System.Drawing.Size(203, 128);
			this.groupBoxLatitude.TabIndex = 4;
			this.groupBoxLatitude.TabStop = false;
			this.groupBoxLatitude.Text = "Latitude";
			// 
			// numericUpDownSecsLat
			// 
			this.numericUpDownSecsLat.Location = new System.Drawing.Point(136, 82);
			this.numericUpDownSecsLat.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
			this.numericUpDownSecsLat.Name = "numericUpDownSecsLat";
			this.numericUpDownSecsLat.Size = new System.Drawing.Size(53, 20);
			this.numericUpDownSecsLat.TabIndex = 12;
			// 
			// numericUpDownMinsLat
			// 
			this.numericUpDownMinsLat.Location = new System.Drawing.Point(82, 82);
			this.numericUpDownMinsLat.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
			this.numericUpDownMinsLat.Name = "numericUpDownMinsLat";
			this.numericUpDownMinsLat.Size = new System.Drawing.Size(53, 20);
			this.numericUpDownMinsLat.TabIndex = 11;
			// 
			// numericUpDownDegLat
			// 
			this.numericUpDownDegLat.Location = new System.Drawing.Point(28, 82);
			this.numericUpDownDegLat.Maximum = new decimal(new int[] {
            90,
            0,
            0,
            0});
			this.numericUpDownDegLat.Minimum = new decimal(new int[] {
            90,
            0,
            0,
            -2147483648});
			this.numericUpDownDegLat.Name = "numericUpDownDegLat";
			this.numericUpDownDegLat.Size = new System.Drawing.Size(53, 20);
			this.numericUpDownDegLat.TabIndex = 10;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(134, 68);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(31, 13);
			this.label6.TabIndex = 8;
			this.label6.Text = "Secs";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(79, 68);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(29, 13);
			this.label7.TabIndex = 7;
			this.label7.Text = "Mins";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(26, 68);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(27, 13);
			this.label8.TabIndex = 6;
			this.label8.Text = "Deg";
			// 
			// radioButtonLatitude
			// 
			this.radioButtonLatitude.AutoSize = true;
			this.radioButtonLatitude.Location = new System.Drawing.Point(8, 84);
			this.radioButtonLatitude.Name = "radioButtonLatitude";
			this.radioButtonLatitude.Size = new System.Drawing.Size(14, 13);
			this.radioButtonLatitude.TabIndex = 4;
			this.radioButtonLatitude.UseVisualStyleBackColor = true;
			// 
			// textBoxLatitude
			// 
			this.textBoxLatitude.Location = new System.Drawing.Point(28, 40);
			this.textBoxLatitude.Name = "textBoxLatitude";
			this.textBoxLatitude.Size = new System.Drawing.Size(160, 20);
			this.textBoxLatitude.TabIndex = 3;
			// 
			// radioButtonDecimalLatitude
			// 
			this.radioButtonDecimalLatitude.AutoSize = true;
			this.radioButtonDecimalLatitude.Checked = true;
			this.radioButtonDecimalLatitude.Location = new System.Drawing.Point(8, 43);
			this.radioButtonDecimalLatitude.Name = "radioButtonDecimalLatitude";
			this.radioButtonDecimalLatitude.Size = new System.Drawing.Size(14, 13);
			this.radioButtonDecimalLatitude.TabIndex = 2;
			this.radioButtonDecimalLatitude.TabStop = true;
			this.radioButtonDecimalLatitude.UseVisualStyleBackColor = true;
			this.radioButtonDecimalLatitude.CheckedChanged += new System.EventHandler(this.radioButtonDecimalLatitude_CheckedChanged);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(26, 23);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(171, 16);
			this.label5.TabIndex = 1;
			this.label5.Text = "Decimal Degrees (-90 to +90)";
			// 
			// groupBoxTestSettings
			// 
			this.groupBoxTestSettings.Controls.Add(this.labelInfo);
			this.groupBoxTestSettings.Controls.Add(this.labelSunset);
			this.groupBoxTestSettings.Controls.Add(this.labelSunrise);
			this.groupBoxTestSettings.Location = new System.Drawing.Point(12, 168);
			this.groupBoxTestSettings.Name = "groupBoxTestSettings";
			this.groupBoxTestSettings.Size = new System.Drawing.Size(419, 105);
			this.groupBoxTestSettings.TabIndex = 5;
			this.groupBoxTestSettings.TabStop = false;
			// 
			// labelInfo
			// 
			this.labelInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelInfo.ForeColor = System.Drawing.Color.Navy;
			this.labelInfo.Location = new System.Drawing.Point(11, 52);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(397, 40);
			this.labelInfo.TabIndex = 2;
			// 
			// labelSunset
			// 
			this.labelSunset.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelSunset.ForeColor = System.Drawing.Color.Red;
			this.labelSunset.Location = new System.Drawing.Point(216, 16);
			this.labelSunset.Name = "labelSunset";
			this.labelSunset.Size = new System.Drawing.Size(192, 24);
			this.labelSunset.TabIndex = 1;
			this.labelSunset.Text = "Sunset:";
			this.labelSunset.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelSunrise
			// 
			this.labelSunrise.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelSunrise.ForeColor = System.Drawing.Color.Red;
			this.labelSunrise.Location = new System.Drawing.Point(11, 16);
			this.labelSunrise.Name = "labelSunrise";
			this.labelSunrise.Size = new System.Drawing.Size(192, 24);
			this.labelSunrise.TabIndex = 0;
			this.labelSunrise.Text = "Sunrise:";
			this.labelSunrise.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buttonGetTimes
			// 
			this.buttonGetTimes.Location = new System.Drawing.Point(105, 286);
			this.buttonGetTimes.Name = "buttonGetTimes";
			this.buttonGetTimes.Size = new System.Drawing.Size(75, 23);
			this.buttonGetTimes.TabIndex = 6;
			this.buttonGetTimes.Text = "Test";
			this.buttonGetTimes.UseVisualStyleBackColor = true;
			this.buttonGetTimes.Click += new System.EventHandler(this.buttonGetTimes_Click);
			// 
			// buttonSave
			// 
			this.buttonSave.Location = new System.Drawing.Point(187, 286);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new System.Drawing.Size(75, 23);
			this.buttonSave.TabIndex = 7;
			this.buttonSave.Text = "Save";
			this.buttonSave.UseVisualStyleBackColor = true;
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(269, 286);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 8;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// helpProvider1
			// 
			this.helpProvider1.HelpNamespace = "Help\\chipmunk.chm";
			// 
			// linkLabel1
			// 
			this.linkLabel1.AutoSize = true;
			this.linkLabel1.Location = new System.Drawing.Point(387, 291);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(44, 13);
			this.linkLabel1.TabIndex = 9;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "F1 Help";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// DawnDuskSettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(443, 324);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonSave);
			this.Controls.Add(this.buttonGetTimes);
			this.Controls.Add(this.groupBoxTestSettings);
			this.Controls.Add(this.groupBoxLatitude);
			this.Controls.Add(this.groupBoxLongitude);
			this.Controls.Add(this.comboBoxSunThreshold);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkBoxEnable);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.helpProvider1.SetHelpKeyword(this, "MainMenu.htm#DawnDusk");
			this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DawnDuskSettings";
			this.helpProvider1.SetShowHelp(this, true);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Dawn/Dusk Settings";
			this.Load += new System.EventHandler(this.DawnDuskSettings_Load);
			this.groupBoxLongitude.ResumeLayout(false);
			this.groupBoxLongitude.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSecsLong)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinsLong)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDegLong)).EndInit();
			this.groupBoxLatitude.ResumeLayout(false);
			this.groupBoxLatitude.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSecsLat)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinsLat)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDegLat)).EndInit();
			this.groupBoxTestSettings.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion
    }
}
