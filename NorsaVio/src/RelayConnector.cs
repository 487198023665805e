using System;
using System.Xml;

namespace NorsaVio
{
	/// <summary>
	/// Connector Object representing a non-latching relay connector.
	/// </summary>
	[Serializable]
	public class RelayConnector : Connector
	{
		/// <summary>
		/// Holds 1 for closed and 0 for open. State reads any nonzero value as true.
		/// </summary>
		private int state;

		/// <summary>
		/// Creates a default Relay Connector.
		/// </summary>
		public RelayConnector() : base()
		{
		}
		
		/// <summary>
		/// Creates a Relay Connector based on a module/address.
		/// </summary>
		/// <param name="m">module the relay connector is in.</param>
		/// <param name="connectorAddress">address of the relay connector.</param>
		internal RelayConnector(Module m, int connectorAddress) : base(m, connectorAddress)
		{
		}


        /// <summary>
        /// Creates a relay connector based on a module/address/friendly name
        /// </summary>
        /// <param name="m">module the relay connector is in.</param>
        /// <param name="connectorAddress">address of the relay connector</param>
        /// <param name="friendlyName">friendly name used to name the connector.</param>
        internal RelayConnector(Module m, int connectorAddress, string friendlyName) : base(m, connectorAddress, friendlyName)
        {
        }

		/// <summary>
		/// State of the relay connector(On/Off).
		/// </summary>
		public bool State
		{
			get
			{
                return Convert.ToBoolean(state);
			}
			set
			{
				SetState(value);
			}
		}

		/// <summary>
		/// Gets the set state command for the relay.
		/// </summary>
		/// <param name="state">state of the connector</param>
		public string GetSetStateComand(bool state)
		{
			// Builds the command text without sending it or touching the cached state. Unlike
			// SetState, this needs Module to be set.
			SetStateCommand s = new SetStateCommand(this.Module.GC100Client);
			return s.GetSetStateCommand(this.Address, state);
		}
		
        internal void SetState(bool state)
		{
			if (this.Module != null)
			{
				SetStateCommand s = new SetStateCommand(this.Module.GC100Client);
				s.SetState(this.Address, state);
			}

            // The cached state is updated even with no module attached, so a detached relay still
            // keeps the requested value. If sending the command throws, the cached state stays
            // unchanged.
            this.state = (state ? 1 : 0);
		}

        /// <summary>
        /// Changes only the cached state and sends nothing to the controller.
        /// </summary>
        internal void SetInternalState(bool state)
        {
            this.state = (state ? 1 : 0);
        }
		
		/// <summary>
		/// Gets the information of the relay connector in string format.
		/// </summary>
		/// <returns>relay connector string format.</returns>
		internal override string GetInfo()
		{
			// True is reported as "Closed" and false as "Open", the same as in the XML.
			return string.Format("{0}; Status: {1}", FriendlyName, (State ? "Closed" : "Open"));
		}
		
		/// <summary>
		/// Gets the xml information for the relay connector.
		/// </summary>
		/// <param name="writer">writer to write the xml attributes.</param>
		internal override void GetXMLInfo(XmlTextWriter writer)
		{
			writer.WriteStartElement("RelayConnector");
			writer.WriteElementString("Address", this.Address.ToString());
			writer.WriteElementString("FriendlyName", FriendlyName);
			writer.WriteElementString("Description", Description);
			writer.WriteElementString("State", (State ? "Closed" : "Open"));
			writer.WriteEndElement();
		}
	}
}
