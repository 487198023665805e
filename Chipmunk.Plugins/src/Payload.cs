using System;
using System.Text;
using System.Xml;
using System.IO;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins
{
	/// <summary>
	/// Represents a 'carrier' object for a processor Plugin to send an event to a receiver Plugin along with a variable-length list of 1 or more parameters
	/// </summary>
	[Serializable]
	public sealed class Payload : IPayload
	{
		private static Encoding encoding = Encoding.Unicode;

		private int deviceID = 0;

		private string eventString = string.Empty;

		private VariableCollection variables = null;


		/// <summary>
		/// Initializes a new instance of the Payload class
		/// </summary>
		public Payload()
		{
		}

		/// <summary>
		/// Initializes a new instance of the Payload class, using the supplied parameters
		/// </summary>
		/// <param name="deviceID">A unique identifier for the device associated with this Payload</param>
		/// <param name="eventString">The event string associated with this Payload</param>
		public Payload(int deviceID, string eventString)
		{
			this.DeviceID = deviceID;
			this.EventString = eventString;
		}


		#region Properties

		/// <summary>
		/// Gets or sets the unique identifier for the device associated with this Payload
		/// </summary>
		public int DeviceID
		{
			get
			{
				return this.deviceID;
			}
			set
			{
				// Negative IDs are clamped, so -5 is stored as 0.
				this.deviceID = Math.Max(0, value);
			}
		}

		/// <summary>
		/// Gets or sets the event string associated with this Payload
		/// </summary>
		public string EventString
		{
			get
			{
				return this.eventString;
			}
			set
			{
				// Null becomes empty, so EventString is never null.
				this.eventString = value == null ? string.Empty : value;
			}
		}
	
		/// <summary>
		/// Gets the variable collection for this Payload
		/// </summary>
		public IVariableCollection Variables
		{
			get
			{
				// Created on first read, so reading Variables always gives a collection, even on a
				// payload built by FromXml or with no variables.
				if (this.variables == null)
				{
					this.variables = new VariableCollection();
				}

				return this.variables;
			}
		}

		#endregion Properties


		#region Methods

		/// <summary>
		/// Returns a String that represents the current Object
		/// </summary>
		/// <returns>A String that represents the current Object</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// Equals and GetHashCode both compare this text, so any change to the format changes
			// equality.
			sb.AppendFormat("[Payload DeviceID={0}; EventString={1}]", this.DeviceID, this.EventString);

			if (this.Variables.Count > 0)
			{
				sb.Append(Environment.NewLine);
				sb.Append(this.Variables.ToString());
			}

			return sb.ToString();
		}//ToString

		/// <summary>
		/// Returns a String that represents the current Object in Lua format
		/// </summary>
		/// <returns>A String that represents the current Object in Lua format</returns>
		public string ToLuaString()
		{
			StringBuilder sb = new StringBuilder();
			// Braces are doubled for AppendFormat; DeviceID 3 and event "Up" give LastPayload =
			// {DeviceID=3,EventString='Up',Variables={}};
			sb.AppendFormat("LastPayload = {{DeviceID={0},EventString='{1}',Variables={{}}}};", this.DeviceID, this.EscapeLuaString(this.EventString));

			foreach (Variable v in this.Variables)
			{
				// Each variable becomes one assignment; a repeated name is assigned again, so the
				// last one wins.
				sb.AppendFormat("LastPayload.Variables['{0}'] = '{1}';", this.EscapeLuaString(v.Name), this.EscapeLuaString(v.Value));
			}

			return sb.ToString();
		}//ToLuaString

		/// <summary>
		/// Returns the input string with certain characters escaped
		/// </summary>
		/// <returns>The input string with certain characters escaped</returns>
		private string EscapeLuaString(string input)
		{
			// Null and empty input both return an empty string.
			if (input != null && input.Length > 0)
			{
				StringBuilder sb = new StringBuilder();

				foreach (char c in input)
				{
					// Escapes control characters, quotes and backslash so the text stays inside a
					// single-quoted Lua string.
					if      (c == '\a')  sb.Append(@"\a");
					else if (c == '\b')  sb.Append(@"\b");
					else if (c == '\f')  sb.Append(@"\f");
					else if (c == '\n')  sb.Append(@"\n");
					else if (c == '\r')  sb.Append(@"\r");
					else if (c == '\t')  sb.Append(@"\t");
					else if (c == '\v')  sb.Append(@"\v");
					else if (c == '\\')  sb.Append(@"\\");
					else if (c == '\"')  sb.Append(@"\""");
					else if (c == '\'')  sb.Append(@"\'");
					else sb.Append(c);
				}

				return sb.ToString();
			}

			return string.Empty;
		}//EscapeLuaString

		/// <summary>
		/// Returns the Xml equivalent of the current Object
		/// </summary>
		/// <returns>The Xml equivalent of the current Object</returns>
		public string ToXml()
		{
			StringWriter stringWriter = new StringWriter();
			XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter);

			try
			{
				xmlTextWriter.WriteStartElement("Payload");

				xmlTextWriter.WriteAttributeString("DeviceID", this.DeviceID.ToString());
				xmlTextWriter.WriteAttributeString("EventString", this.EventString);

				foreach (Variable v in this.Variables)
				{
					xmlTextWriter.WriteStartElement("Variable");
					xmlTextWriter.WriteAttributeString("Name", v.Name);
					xmlTextWriter.WriteAttributeString("Value", v.Value);
					xmlTextWriter.WriteEndElement();
				}

				xmlTextWriter.WriteEndElement();
			}

			finally
			{
				// Closing a StringWriter leaves its text readable, so the ToString below still
				// works.
				stringWriter.Close();
			}

			return stringWriter.ToString();
		}//ToXml
		
		/// <summary>
		/// Returns a Payload object built from the specified xml string
		/// </summary>
		/// <returns>A Payload object built form the specified xml string</returns>
		public static Payload FromXml(string XmlString)
		{
			XmlTextReader xmlTextReader = new XmlTextReader(new System.IO.StringReader(XmlString));
			// A null resolver stops external entities and DTDs from being fetched while parsing.
			xmlTextReader.XmlResolver = null;
			Payload payload = null;

			try
			{
				while (xmlTextReader.Read())
				{
					if (xmlTextReader.NodeType.Equals(XmlNodeType.Element))
					{
						if (xmlTextReader.Name.Equals("Payload"))
						{
							payload = new Payload();

							// Attributes are read by position: DeviceID must come first and
							// EventString second, just as ToXml writes them, or they are skipped.
							xmlTextReader.MoveToFirstAttribute();
							if (xmlTextReader.Name.Equals("DeviceID"))
							{
								// A non-numeric DeviceID throws FormatException.
								payload.DeviceID = int.Parse(xmlTextReader.Value);
							}

							xmlTextReader.MoveToNextAttribute();
							if (xmlTextReader.Name.Equals("EventString"))
							{
								payload.EventString = xmlTextReader.Value;
							}
						}

						if (xmlTextReader.Name.Equals("Variable"))
						{
							Variable variable = new Variable();

							xmlTextReader.MoveToFirstAttribute();
							if (xmlTextReader.Name.Equals("Name"))
							{
								variable.Name = xmlTextReader.Value;
							}

							xmlTextReader.MoveToNextAttribute();
							if (xmlTextReader.Name.Equals("Value"))
							{
								variable.Value = xmlTextReader.Value;
							}

							// A Variable found before any Payload element is dropped; for several
							// Payload elements, only the last is returned.
							if (payload != null)
							{
								payload.Variables.Add(variable);
							}
						}
					}
				}
			}

			finally
			{
				xmlTextReader.Close();
			}

			// Null when the text holds no Payload element.
			return payload;
		}//FromXml

		public override bool Equals(object obj)
		{
			if (obj != null && obj is Payload)
			{
				Payload p = (Payload)obj;

				// Equality is decided by the ToString text, which joins DeviceID, EventString and
				// each variable's name and value.
				if (this.ToString() == p.ToString())
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}//Equals

		public override int GetHashCode()
		{
			// Hashes the same text that Equals compares, so equal payloads give equal hashes.
			return this.ToString().GetHashCode();
		}//GetHashCode

		#endregion Methods
	}
}
