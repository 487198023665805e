/*
 * Holds the configured ports, addressable by port name as well as by index, and delegates XML
 * reading and writing to Utilities. Name lookup is a linear scan that returns the first match.
 */
using Chipmunk.Plugins.Interfaces;
using System.Xml;
using System;

namespace Chipmunk.Plugins.Serial
{
    [Serializable]
	public class SerializablePortCollection : System.Collections.ObjectModel.Collection<SerializablePort>, IXmlPersistable
	{
		public SerializablePort this[string portName]
		{
			// An unknown name yields index -1, which the Collection<T> indexer rejects with
			// ArgumentOutOfRangeException.
			get {return this[this.Find(portName)];}
            set { this[this.Find(portName)] = value; }
        }
		public bool Contains(string portName)
		{
			if(this.Find(portName) != -1)
				return true;
			return false;
		}
        private int Find(string portName)
        {
            foreach (SerializablePort port in this)
            {
                // With duplicate names, the first port wins, since IndexOf also returns the
                // earliest position.
                if (port.Settings.PortName == portName)
                    return this.IndexOf(port);
            }
            return -1;
        }
        #region IXmlPersistable Members

        public IXmlPersistable CreateFromXml(XmlElement xmlElement)
        {
            // An element with this name produces a new empty collection, and its contents are not
            // read.
            if (xmlElement.Name == "ArrayOfChipmunkTermSettings")
                return new SerializablePortCollection();
            return Utilities.CreateFromXml(xmlElement, this);
        }

        public XmlElement WriteToXml(XmlDocument xmlDocument)
        {
            return Utilities.WriteToXml(xmlDocument, this);
        }
        #endregion
    }
}
