using System;
using System.Text;
using System.IO;
using System.Xml;

using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.Remoting.Framework
{
	//concrete implementations
	#region Payload
	[Serializable] 
	public sealed class Payload : IPayload
	{
		public Payload(){}
		public Payload(int deviceID, string eventString)
		{
			DeviceID = deviceID;
			EventString = eventString;
		}

		private int deviceID = 0;
		private string eventString = String.Empty;
		private VariableCollection variables = null;

		#region IPayload Members

		public int DeviceID
		{
			get
			{
				return deviceID;
			}
			set
			{
				// Negative IDs are clamped to zero, so the stored ID is always 0 or more.
				deviceID = Math.Max(0, value);
			}
		}

		public string EventString
		{
			get
			{
				return eventString;
			}
			set
			{
				// Null becomes an empty string, so readers and the XML writer never see null.
				eventString = value != null ? value : String.Empty;
			}
		}

		public IVariableCollection Variables
		{
			get
			{
				// The collection is created on first access, so a payload with no variables holds
				// no collection until asked.
				if(variables == null)
				{
					variables = new VariableCollection();
				}

				return variables;
			}
		}

		/// <summary>
		/// Returns null if no Payload element is found. Variables read before the Payload element
		/// are dropped, and a second Payload element replaces the first.
		/// </summary>
		public static IPayload FromXml(string XmlString)
		{
			//create a reader from the xml type stream
			XmlTextReader reader = new XmlTextReader(new StringReader(XmlString));
			// Turning off the resolver keeps the reader from fetching external entities or DTDs.
			reader.XmlResolver = null;

			IPayload p = null;
			//read the xml stream
			try
			{
				while (reader.Read())
				{
					//we are looking for variables
					if(reader.NodeType == XmlNodeType.Element) 
					{
						//create the Payload
						if(reader.Name == "Payload")
						{
							p = new Payload();

							// Attributes are matched by position, so DeviceID must come first and
							// EventString second; in any other order they are silently skipped.
							reader.MoveToFirstAttribute();
							if(reader.Name == "DeviceID")
							{
								// A non-numeric DeviceID throws out of this method after the
								// reader is closed.
								p.DeviceID = int.Parse(reader.Value);
							}

							reader.MoveToNextAttribute();
							if(reader.Name == "EventString")
							{
								p.EventString = reader.Value;
							}
						}
					
						//create the variable
						if(reader.Name == "Variable") 
						{
							Variable v = new Variable();

							//this is the variable information
							reader.MoveToFirstAttribute();
							// As with Payload, Name must be the first attribute and Value the
							// second.
							if(reader.Name == "Name")
							{
								v.Name = reader.Value;
							}

							reader.MoveToNextAttribute();
							if(reader.Name == "Value")
							{
								v.Value = reader.Value;
							}

							//add the variable to the vaiable collection
							if(p != null)
							{
								p.Variables.Add(v);
							}
						}
					}
				}
			}
			finally
			{
				//clean up
				reader.Close();
			}

			return p;
		}



		/// <summary>
		/// Serializes the variable into an XML string of the type
		/// <Payload DeviceID="0" EventString="event string goes here'> 
		///  <Variable Name="Variable 1" Value="Value 1" /> 
		///  <Variable Name="Variable 2" Value="Value 2" /> 
		/// </Payload>
		/// </summary>
		/// <returns></returns>
		public string ToXml()
		{
			// Without a root document declaration, the output is a bare element that FromXml can
			// read back.
			StringWriter sw = new StringWriter();
			XmlTextWriter xml = new XmlTextWriter(sw);
			try
			{
				xml.WriteStartElement("Payload"); //<Payload>
				xml.WriteAttributeString("DeviceID", this.DeviceID.ToString()); //<Payload DeviceID="0">
				xml.WriteAttributeString("EventString", this.EventString); //<Payload DeviceID="0" EventString="event string">

				//for each variable
				foreach(Variable v in Variables)
				{
					xml.WriteStartElement("Variable");//<Payload DeviceID="0" EventString="event string"><Variable> 
					xml.WriteAttributeString("Name", v.Name);//<Payload DeviceID="0" EventString="event string"><Variable Name="Variable 1"> 
					xml.WriteAttributeString("Value", v.Value);//<Payload DeviceID="0" EventString="event string"><Variable Name="Variable 1" Value="Value 1"> 
					xml.WriteEndElement(); 					//<Payload DeviceID="0" EventString="event string"><Variable Name="Variable 1" Value="Value 1" /> 
				}



				xml.WriteEndElement();//<Payload DeviceID="0" EventString="event string"><Variable Name="Variable 1" Value="Value 1" /> </Payload>
			}
			finally
			{
				//clean up
				sw.Close();
			}

			// Reading the text after Close still works because a StringWriter keeps its buffer
			// once closed.
			return sw.ToString();	
		}

		#endregion

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("[Payload DeviceID=" + DeviceID + "; EventString=" + EventString + "]");
			// Reading Variables here creates the empty collection as a side effect.
			if(Variables.Count > 0)
			{
				sb.Append("\r\n");
				sb.Append(Variables.ToString());
			}

			return sb.ToString();
		}
	}
	#endregion
}
