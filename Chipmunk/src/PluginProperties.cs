/*
 * Holds named settings as objects in a dictionary and saves them to XML and loads them back. Each
 * typed getter and setter goes through one private GetProperty or SetProperty. On a miss, the
 * getter stores the caller's non-null default. The setter raises PropertyChanged only when the
 * value really changes. Values loaded from XML stay raw: simple values are kept as strings and
 * parsed by the typed getters, and complex values are kept as XmlElement until a getter with an
 * IXmlPersistable default turns them into objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Windows.Forms;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;
using System.Xml;

namespace Chipmunk
{
	public class PluginProperties: MarshalByRefObject, IProperties, IXmlPersistable
	{
		#region members
		/// <summary>
		/// Each value is a string or an XmlElement when it came from XML, or the object that was
		/// set; the typed getters accept any of these.
		/// </summary>
		private Dictionary<string, object> properties;
		PropertyEventHandler propertyChanged;
		#endregion

		/// <summary>
		/// A null lease keeps a remoted instance alive for the life of its application domain.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public PluginProperties()
		{
		 	properties = new Dictionary<string, object>();
		}

		/// <summary>
		/// Clears the Dictionary.
		/// </summary>
		public void Clear()
		{
			properties.Clear();
		}

		public event PropertyEventHandler PropertyChanged
		{
			// Synchronized accessors lock on the instance, so adding and removing handlers from
			// several threads can't interleave.
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add
			{ propertyChanged += value; }
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove
			{ propertyChanged -= value; }
		}

		private void OnPropertyChanged(string key, object oldValue, object newValue)
		{
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyEventArgs(this, key, oldValue, newValue));
			}
		}

		public bool ContainsKey(string key)
		{
			return properties.ContainsKey(key);
		}

		#region GetProperty
		public IXmlPersistable GetProperty(string key, IXmlPersistable defaultValue)
		{
			return (IXmlPersistable)GetProperty(key, (object)defaultValue);
		}

		public byte GetProperty(string key, byte defaultValue)
		{
			// ToString then Parse handles both a boxed byte and a string read from XML, for
			// example "7" gives 7. Text that doesn't parse throws FormatException.
			return byte.Parse(GetProperty(key, (object)defaultValue).ToString());
		}

		public short GetProperty(string key, short defaultValue)
		{
			return short.Parse(GetProperty(key, (object)defaultValue).ToString());
		}

		public int GetProperty(string key, int defaultValue)
		{
			return int.Parse(GetProperty(key, (object)defaultValue).ToString());
		}

		public long GetProperty(string key, long defaultValue)
		{
			return long.Parse(GetProperty(key, (object)defaultValue).ToString());
		}

		public bool GetProperty(string key, bool defaultValue)
		{
			return bool.Parse(GetProperty(key, (object)defaultValue).ToString());
		}

		public string GetProperty(string key, string defaultValue)
		{
			return GetProperty(key, (object)defaultValue).ToString();
		}

		public Enum GetProperty(string key, Enum defaultValue)
		{
			// The enum type comes from the default, so the default must not be null. The stored
			// text is parsed by member name.
			return (Enum)Enum.Parse(defaultValue.GetType(), GetProperty(key, (object)defaultValue).ToString());
		}
		#endregion

		#region SetProperty
		public void SetProperty(string key, IXmlPersistable defaultValue)
		{
			SetProperty(key, (object)defaultValue);
		}

		public void SetProperty(string key, byte defaultValue)
		{
			SetProperty(key, (object)defaultValue);
		}

		public void SetProperty(string key, short defaultValue)
		{
			SetProperty(key, (object)defaultValue);
		}

		public void SetProperty(string key, int defaultValue)
		{
			SetProperty(key, (object)defaultValue);
		}

		public void SetProperty(string key, long defaultValue)
		{
			SetProperty(key, (object)defaultValue);
		}

		public void SetProperty(string key, bool defaultValue)
		{
			SetProperty(key, (object)defaultValue);
		}

		public void SetProperty(string key, string defaultValue)
		{
			SetProperty(key, (object)defaultValue);
		}

		public void SetProperty(string key, Enum defaultValue)
		{
			SetProperty(key, (object)defaultValue);
		}
		#endregion

		/// <summary>
		/// On a miss, a non-null default is stored, which raises PropertyChanged with old value
		/// null; a null default is returned without being stored. A stored XmlElement is rebuilt
		/// through the default's CreateFromXml and written back, so later reads skip the parsing.
		/// </summary>
		private object GetProperty(string key, object defaultValue)
		{
			if (!properties.ContainsKey(key))
			{
				if (defaultValue != null)
					SetProperty(key, defaultValue);
				return defaultValue;
			}
			object val = properties[key];
			if (val is XmlElement && defaultValue is IXmlPersistable)
			{
				val = ((IXmlPersistable)defaultValue).CreateFromXml((XmlElement)val);
				properties[key] = val;
			}
			return val;
		}

		/// <summary>
		/// The event fires before the store, so handlers still see the old value in the dictionary.
		/// Null to null raises nothing. A string "5" from XML replaced by int 5 does raise it,
		/// because "5".Equals(5) is false.
		/// </summary>
		private void SetProperty(string key, object value)
		{
			object oldValue = null;
			if (properties.ContainsKey(key))
				oldValue = properties[key];
			if (oldValue == null)
			{
				if (value != null)
					OnPropertyChanged(key, oldValue, value);
			}
			else if (!oldValue.Equals(value))
				OnPropertyChanged(key, oldValue, value);
			properties[key] = value;
		}

		/// <summary>
		/// Only children named Property are read. Keys already present are overwritten, and keys
		/// not in the XML are kept.
		/// </summary>
		protected void ReadXmlProperties(XmlElement element)
		{
			foreach (XmlElement propertyNode in element.ChildNodes)
			{
				if (propertyNode.Name != "Property")
					continue;
				string key = propertyNode.Attributes["Key"].InnerText;
				bool isComplex = bool.Parse(propertyNode.Attributes["IsComplex"].InnerText);
				if (!isComplex)
				{
					XmlNode valueNode = propertyNode.SelectSingleNode("Value");
					properties[key] = valueNode.InnerText;
				}
				else
				{
					// The nested element is kept as it is and converted later by GetProperty.
					properties[key] = propertyNode.FirstChild;
				}
			}
		}

		#region IXmlPersistable Members
		/// <summary>
		/// Returns a new instance and does not fill this one, so handlers on this instance don't
		/// carry over.
		/// </summary>
		public virtual IXmlPersistable CreateFromXml(XmlElement xmlElement)
		{
			PluginProperties pluginProperties = new PluginProperties();
			pluginProperties.ReadXmlProperties(xmlElement);
			return pluginProperties;
		}

		public virtual XmlElement WriteToXml(XmlDocument xmlDocument)
		{
			XmlElement propertiesNode = xmlDocument.CreateElement("Properties");
			foreach (KeyValuePair<String, object> keyValuePair in properties)
			{
				// Null values are not written, so those keys are missing after a reload.
				if (keyValuePair.Value == null)
					continue;
				bool isComplex = false;
				XmlElement propertyNode = xmlDocument.CreateElement("Property");
				XmlAttribute attribute = xmlDocument.CreateAttribute("Key");
				attribute.InnerText = keyValuePair.Key.ToString();
				propertyNode.Attributes.Append(attribute);
				XmlElement valueNode = null;
				if (keyValuePair.Value is XmlElement)
				{
					isComplex = true;
					// A complex value that was never read comes back unchanged. ImportNode is
					// needed because the element may belong to a different XmlDocument.
					propertyNode.AppendChild(xmlDocument.ImportNode((XmlElement)keyValuePair.Value, true));
				}
				else if (keyValuePair.Value is IXmlPersistable)
				{
					isComplex = true;
					valueNode = ((IXmlPersistable)keyValuePair.Value).WriteToXml(xmlDocument);
				}
				else
				{
					valueNode = xmlDocument.CreateElement("Value");
					valueNode.InnerText = keyValuePair.Value.ToString();
				}
				if (valueNode != null)
				{
					propertyNode.AppendChild(xmlDocument.ImportNode(valueNode, true));
				}
				// Readers use this flag to choose between Value text and the nested element.
				XmlAttribute isComplexAttribute = xmlDocument.CreateAttribute("IsComplex");
				isComplexAttribute.InnerText = isComplex.ToString();
				propertyNode.Attributes.Append(isComplexAttribute);
				propertiesNode.AppendChild(propertyNode);
			}
			return propertiesNode;
		}
		#endregion
	}
}
