/*
 * Makes the scheduler's event dialog persistable as XML, with both IXmlPersistable methods passing
 * the dialog itself to Utilities.
 */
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
