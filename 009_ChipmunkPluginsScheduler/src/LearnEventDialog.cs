using System;
using System.Xml;
using System.Windows.Forms;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Common;

namespace Chipmunk.Plugins.Scheduler
{
    [Serializable()]
    public partial class LearnEventDialog : Form, IXmlPersistable
    {
        public LearnEventDialog() : base()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// The schedule name the user picks as the trigger, held directly in the text box.
        /// </summary>
        public string ScheduleName
        {
            get
            { 
                return textBox1.Text;
            }
            set
            {
                textBox1.Text = value;
            }  
        }

        /// <summary>
        /// Persistence is left to the shared utility.
        /// </summary>
        public IXmlPersistable CreateFromXml(XmlElement xmlElement)
        {
            return Utilities.CreateFromXml(xmlElement, this);
        }

        public XmlElement WriteToXml(XmlDocument xmlDocument)
        {
            return Utilities.WriteToXml(xmlDocument, this);
        }
    }
}
