/*
 * An in-memory IProperties that stores an IXmlPersistable as the XmlElement from its WriteToXml,
 * and every other value as its ToString text. Reading parses that text with the matching type's
 * Parse, or rebuilds the object through the default's CreateFromXml. Each value therefore goes
 * through the same text or XML conversion that a restart would apply, so a setting that does not
 * survive it fails the test. PropertyChanged is declared but not raised here.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Tests.Helpers
{
	/// <summary>
	/// Plugin settings as the program keeps them across a restart: a persistable value is stored as
	/// its XML and read back through the default value's CreateFromXml; other values as text.
	/// </summary>
	public class TestProperties : IProperties
	{
		/// <summary>
		/// Each key maps to an XmlElement or to a string, depending on which SetProperty overload
		/// stored it.
		/// </summary>
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();
		/// <summary>
		/// The document serves only as the owner that WriteToXml creates elements in; it is never
		/// saved.
		/// </summary>
		private readonly XmlDocument document = new XmlDocument();

		public event PropertyEventHandler PropertyChanged;

		public bool ContainsKey(string key) { return values.ContainsKey(key); }

		public IXmlPersistable GetProperty(string key, IXmlPersistable defaultValue)
		{
			// Returns a new object built from the stored element rather than the instance that was
			// set. defaultValue must be non-null even when the key exists, because it does the
			// rebuilding.
			return values.ContainsKey(key) ? defaultValue.CreateFromXml((XmlElement)values[key]) : defaultValue;
		}
		public byte GetProperty(string key, byte defaultValue) { return byte.Parse(Get(key, defaultValue)); }
		public short GetProperty(string key, short defaultValue) { return short.Parse(Get(key, defaultValue)); }
		public int GetProperty(string key, int defaultValue) { return int.Parse(Get(key, defaultValue)); }
		public long GetProperty(string key, long defaultValue) { return long.Parse(Get(key, defaultValue)); }
		public bool GetProperty(string key, bool defaultValue) { return bool.Parse(Get(key, defaultValue)); }
		public string GetProperty(string key, string defaultValue) { return Get(key, defaultValue); }
		/// <summary>
		/// The stored name is parsed against the default's enum type, so a stored "Cancel" read
		/// with DialogResult.None gives DialogResult.Cancel.
		/// </summary>
		public Enum GetProperty(string key, Enum defaultValue) { return (Enum)Enum.Parse(defaultValue.GetType(), Get(key, defaultValue)); }

		public void SetProperty(string key, IXmlPersistable value) { values[key] = value.WriteToXml(document); }
		public void SetProperty(string key, byte value) { values[key] = value.ToString(); }
		public void SetProperty(string key, short value) { values[key] = value.ToString(); }
		public void SetProperty(string key, int value) { values[key] = value.ToString(); }
		public void SetProperty(string key, long value) { values[key] = value.ToString(); }
		public void SetProperty(string key, bool value) { values[key] = value.ToString(); }
		public void SetProperty(string key, string value) { values[key] = value; }
		public void SetProperty(string key, Enum value) { values[key] = value.ToString(); }

		private string Get(string key, object defaultValue)
		{
			// A missing key yields the default's text, which the callers then parse back. Reading
			// a key stored as XML through a typed overload throws an InvalidCastException here.
			return values.ContainsKey(key) ? (string)values[key] : defaultValue.ToString();
		}
	}
}
