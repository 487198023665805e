using System.Xml;
using System.Xml.Serialization;

namespace NorsaVio
{
	/// <summary>
	/// Connector is a base class for a connector of a module.
	/// </summary>
	public abstract class Connector
	{
        #region constructors

        /// <summary>
		/// Instantiates a new empty connector.
		/// </summary>
		protected Connector() 
		{ }

		protected internal Connector(Module module, int connectorAddress)
		{
			this.module = module;
			// The module's address is copied into this connector's Address when it is built.
			// Reassigning the Address setter later can make the two disagree.
			this.address = new Address(module.ModuleAddress, connectorAddress);
		}

		protected internal Connector(Module module, int connectorAddress, string friendlyName) : this (module, connectorAddress)
		{
			this.friendlyName = friendlyName;
		}

		#endregion

        #region properties

        /// <summary>
		/// Gets the connector's address.
		/// </summary>
		public Address Address 
		{
			get { return address; }
			// Equality and hash depend on Address, so changing it while the connector is in a
			// hashed collection breaks lookup.
			set { address = value; }
		}

		/// <summary>
		/// Gets the module that the connector reside in.
		/// </summary>
		[XmlIgnore]
		public Module Module 
		{
			get { return module; }
		}

		/// <summary>
		/// Gets or sets the connector's friendly name.
		/// </summary>
		public string FriendlyName 
		{
			get { return friendlyName; }
			set { friendlyName = value; }
		}

		/// <summary>
		/// Gets or sets the connector's description.
		/// </summary>
		public string Description 
		{
			get { return description; }
			set { description = value; }
		}

		/// <summary>
		/// Gets or sets an object associated with the connector.
		/// </summary>
		public object Tag 
		{
			get { return tag; }
			set { tag = value; }
		}

        #endregion

        #region methods

        public override string ToString()
        {
			return this.Address.ToString();
        }

		public override int GetHashCode()
		{
			return this.ToString().GetHashCode();
		}

		/// <summary>
		/// Any two connectors with the same address are equal, even when their concrete types or
		/// modules differ.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj != null && obj is Connector)
			{
				if (this.ToString() == ((Connector)obj).ToString())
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
		}

        internal abstract string GetInfo();
        
        internal abstract void GetXMLInfo(XmlTextWriter writer);
        
        internal void Send(Command command)
        {
            // Throws if the connector has no module or the module has no client, for example after
            // the parameterless constructor.
            this.Module.GC100Client.Send(command);
        }

        #endregion

        private object tag;

		private Module module;
		private Address address;
		private string friendlyName = string.Empty;
		private string description = string.Empty;
	}
}
