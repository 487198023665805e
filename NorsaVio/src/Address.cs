using System;

namespace NorsaVio
{
	/// <summary>
	/// A structure that contains address information.
	/// </summary>
    [Serializable]
    public struct Address
    {
        /// <summary>
        /// Empty address structure.  This is (0,0).  A module address of 0, followed by a connector address of 0.
        /// </summary>
        public static readonly Address Empty = new Address(0, 0);

        private int moduleAddress;
        private int connectorAddress;

        /// <summary>
        /// Gets a new instance of Address.
        /// </summary>
        public Address(int moduleAddress, int connectorAddress)
        {
            this.moduleAddress = moduleAddress;
            this.connectorAddress = connectorAddress;
        }

        /// <summary>
        /// Instantiates and returns a new Address structure by parsing a string.
        /// </summary>
        public static Address GetAddress(string address)
        {
			// A colon at position 0, or no colon at all, is rejected. Only the "m:c" form gets
			// past this check.
			if (address.IndexOf(":") < 1)
			{
				throw new ArgumentException("Incorrect format", "address");
			}
			string[] split = address.Split(':');
			if (split.Length != 2)
			{
				throw new ArgumentException("Incorrect format", "address");
			}
			int module;
			int connector;
			try
			{
                // Any parse failure, including overflow, is rethrown as an ArgumentException with
                // the same message.
                module = Int32.Parse(split[0]);
                connector = Int32.Parse(split[1]);
			}
			catch
			{
				throw new ArgumentException("Incorrect format", "address");
			}
			return new Address(module, connector);
		}

        /// <summary>
        /// Gets or sets the module address.
        /// </summary>
		public int ModuleAddress
		{
			get { return moduleAddress; }
			set { moduleAddress = value; }
		}

        /// <summary>
        /// Gets or sets the connector address.
        /// </summary>
		public int ConnectorAddress
		{
			get { return connectorAddress; }
			set { connectorAddress = value; }
		}

        public override string ToString()
        {
            return string.Format("{0}:{1}", ModuleAddress, ConnectorAddress);
        }

		/// <summary>
		/// Hash and equality use the "m:c" text, which matches value equality on the two ints.
		/// </summary>
		public override int GetHashCode()
		{
			return this.ToString().GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj != null && obj is Address)
			{
                if (this.ToString() == ((Address)obj).ToString())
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

		/// <summary>
		/// Equates two Address objects.
		/// </summary>
		public static bool operator ==(Address address1, Address address2)
		{
			// Address is a struct, so the operands can never be null and this check is only a
			// value comparison.
			if (address1.Equals(address2))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Compares two Address objects.
		/// </summary>
		public static bool operator !=(Address address1, Address address2)
		{
			if (!address1.Equals(address2))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
    }
}
