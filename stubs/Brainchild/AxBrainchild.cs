// Stand-in for the Brainchild syntax-colouring editor ActiveX control (AxChipmunk.Brainchild.AxBrainchild)
// that the Lua viewers host: a plain multi-line text control with the members they call.
// Parser files and colours are accepted and kept but not applied.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AxChipmunk.Brainchild
{
    public class AxBrainchild : TextBox, ISupportInitialize
    {
        public AxBrainchild()
        {
            Multiline = true;
            ScrollBars = ScrollBars.Both;
            WordWrap = false;
            AcceptsTab = true;
            Font = new Font(FontFamily.GenericMonospace, 9f);
        }

        /// <summary>Saved control state of the ActiveX host; kept as given.</summary>
        [Browsable(false)]
        public AxHost.State OcxState { get; set; }

        public string ParserFile { get; private set; }

        public string FileName { get; private set; }

        public bool Readonly
        {
            get { return ReadOnly; }
            set { ReadOnly = value; }
        }

        public void LoadParser(string path)
        {
            ParserFile = path;
        }

        public void SyntaxColoring(bool enable, bool redraw)
        {
        }

        public void SetFileName(string name)
        {
            FileName = name;
        }

        /// <summary>Replaces the text; the first argument (clear undo) has no effect here.</summary>
        public void SetText(bool clearUndo, string text)
        {
            Text = (text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        /// <summary>Sets the colour of an editor element (BGR value); element 2 is the background.</summary>
        public void SetColor(int index, int bgr)
        {
            if (index == 2)
            {
                BackColor = Color.FromArgb(bgr & 0xFF, (bgr >> 8) & 0xFF, (bgr >> 16) & 0xFF);
            }
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}
