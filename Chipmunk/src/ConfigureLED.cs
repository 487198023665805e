/*
 * Lets the user pick a colour theme for each of two LED display lines and preview it. The
 * constructor copies the stored themes into working copies, each line's combo box and colour
 * buttons edit its copy and repaint the preview label, and OK writes both copies back to settings.
 * Cancel closes the dialog and leaves settings untouched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Chipmunk.Common;
using Chipmunk.Properties;
using Chipmunk.Windows.Forms;

namespace Chipmunk
{
  internal partial class ConfigureLED : Form
  {
    /// <summary>
    /// Working copies edited by this dialog; settings change only in buttonOK_Click.
    /// </summary>
    private LEDTheme ledThemeLine1;
    private LEDTheme ledThemeLine2;

    internal ConfigureLED()
    {
      InitializeComponent();
      Icon = Resources.AppIcon;
      // Clone so that edits made before Cancel never reach the stored settings objects.
      ledThemeLine1 = IsolatedStorage.Settings.LCDLine1.Clone();
      ledThemeLine2 = IsolatedStorage.Settings.LCDLine2.Clone();
      comboBoxLine1.DataSource = Enum.GetValues(typeof(LEDThemeType));
      comboBoxLine2.DataSource = Enum.GetValues(typeof(LEDThemeType));
    }

    private void ConfigureLCD_Load(object sender, EventArgs e)
    {
      // The selection is set before the handler is attached, so loading a saved Custom theme does
      // not fire the handler and its colours are kept.
      comboBoxLine1.SelectedItem = ledThemeLine1.LEDThemeType;
      comboBoxLine1.SelectedIndexChanged += new EventHandler(comboBoxLine1_SelectedIndexChanged);
      ledThemeLine1.SetLEDLabel(ledLine1);

      comboBoxLine2.SelectedItem = ledThemeLine2.LEDThemeType;
      comboBoxLine2.SelectedIndexChanged += new EventHandler(comboBoxLine2_SelectedIndexChanged);
      ledThemeLine2.SetLEDLabel(ledLine2);
    }

    private void buttonRestoreLine1_Click(object sender, EventArgs e)
    {
      ledThemeLine1 = new LEDTheme(LEDThemeType.Yellow);
      ledThemeLine1.SetLEDLabel(ledLine1);
      comboBoxLine1.SelectedItem = ledThemeLine1.LEDThemeType;
    }

    private void buttonRestoreLine2_Click(object sender, EventArgs e)
    {
      ledThemeLine2 = new LEDTheme(LEDThemeType.Magenta);
      ledThemeLine2.SetLEDLabel(ledLine2);
      comboBoxLine2.SelectedItem = ledThemeLine2.LEDThemeType;
    }

    private void comboBoxLine1_SelectedIndexChanged(object sender, EventArgs e)
    {
      LEDThemeType selectedItem = (LEDThemeType)comboBoxLine1.SelectedItem;
      // A preset replaces the whole theme with its fixed colours. Choosing Custom only relabels
      // the current theme, so the colours on screen stay as they are.
      if (selectedItem != LEDThemeType.Custom)
      {
        ledThemeLine1 = new LEDTheme(selectedItem);
        ledThemeLine1.SetLEDLabel(ledLine1);
      }
      else
      {
        ledThemeLine1.LEDThemeType = LEDThemeType.Custom;
      }
    }

    private void comboBoxLine2_SelectedIndexChanged(object sender, EventArgs e)
    {
      LEDThemeType selectedItem = (LEDThemeType)comboBoxLine2.SelectedItem;
      if (selectedItem != LEDThemeType.Custom)
      {
        ledThemeLine2 = new LEDTheme(selectedItem);
        ledThemeLine2.SetLEDLabel(ledLine2);
      }
      else
      {
        ledThemeLine2.LEDThemeType = LEDThemeType.Custom;
      }
    }

    private void buttonLine1Background_Click(object sender, EventArgs e)
    {
      ledLine1.BackColor = SetFontColor(comboBoxLine1, ledLine1.BackColor);
      ledThemeLine1.Background = ledLine1.BackColor;
    }

    private void buttonLine1DarkSegment_Click(object sender, EventArgs e)
    {
      ledLine1.DarkSegmentColor = SetFontColor(comboBoxLine1, ledLine1.DarkSegmentColor);
      ledThemeLine1.DarkSegment = ledLine1.DarkSegmentColor;
    }

    private void buttonLine1Foreground_Click(object sender, EventArgs e)
    {
      ledLine1.ForeColor = SetFontColor(comboBoxLine1, ledLine1.ForeColor);
      ledThemeLine1.Foreground = ledLine1.ForeColor;
    }

    private void buttonLine2Background_Click(object sender, EventArgs e)
    {
      ledLine2.BackColor = SetFontColor(comboBoxLine2, ledLine2.BackColor);
      ledThemeLine2.Background = ledLine2.BackColor;
    }

    private void buttonLine2DarkSegment_Click(object sender, EventArgs e)
    {
      ledLine2.DarkSegmentColor = SetFontColor(comboBoxLine2, ledLine2.DarkSegmentColor);
      ledThemeLine2.DarkSegment = ledLine2.DarkSegmentColor;
    }

    private void buttonLine2Foreground_Click(object sender, EventArgs e)
    {
      ledLine2.ForeColor = SetFontColor(comboBoxLine2, ledLine2.ForeColor);
      ledThemeLine2.Foreground = ledLine2.ForeColor;
    }

    private void buttonOK_Click(object sender, EventArgs e)
    {
      // Hands over the working objects themselves; this dialog does not edit them after OK.
      IsolatedStorage.Settings.LCDLine1 = ledThemeLine1;
      IsolatedStorage.Settings.LCDLine2 = ledThemeLine2;
      DialogResult = DialogResult.OK;
    }

    private Color SetFontColor(ComboBox cb, Color color)
    {
      colorDialog1.Color = color;
      // Returns the picked colour, or the passed colour unchanged if the dialog is cancelled. The
      // combo switches to Custom only when the colour actually differs.
      if (colorDialog1.ShowDialog() == DialogResult.OK)
      {
        if (! colorDialog1.Color.Equals(color))
        {
          cb.SelectedItem = LEDThemeType.Custom;
        }
        return colorDialog1.Color;
      }
      return color;
    }
  }
}
