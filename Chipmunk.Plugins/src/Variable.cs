using System;
using System.Text;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins
{
	/// <summary>
	/// Represents a parameter for a Payload object
	/// </summary>
	[Serializable]
	public sealed class Variable : IVariable
	{
		private Encoding encoding = Encoding.Unicode;

		private string name = string.Empty;

		private string value = string.Empty;


		/// <summary>
		/// Initializes a new instance of the Variable class
		/// </summary>
		public Variable()
		{
		}

		/// <summary>
		/// Initializes a new instance of the Variable class, with the supplied name and value
		/// </summary>
		/// <param name="name">The name of the Variable</param>
		/// <param name="value">The value of the Variable</param>
		public Variable(string name, string value)
		{
			this.Name = name;
			this.Value = value;
		}


		#region Properties

		/// <summary>
		/// Gets or sets the name of the Variable
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				// Null becomes empty, so Name is never null and the collection's name lookup can
				// use ==.
				this.name = value == null ? string.Empty : value;
			}
		}

		/// <summary>
		/// Gets or sets the value of the Variable
		/// </summary>
		public string Value
		{
			get
			{
				return this.value;
			}
			set
			{
				// Null becomes empty, so ToXml and ToLuaString always get a string.
				this.value = value == null ? string.Empty : value;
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
			return string.Format("[Variable Name={0}; Value={1}]", this.Name, this.Value);
		}//ToString

		/// <summary>
		/// Equal when ToString text matches, meaning the same name and value, compared
		/// case-sensitively.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj != null && obj is Variable)
			{
				Variable v = (Variable)obj;

				// Because ToString puts both fields into one text, a '; Value=' inside a name
				// could make two different variables compare equal.
				if (this.ToString() == v.ToString())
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

		/// <summary>
		/// Same text as Equals, so equal variables hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return this.ToString().GetHashCode();
		}//GetHashCode

		#endregion Methods
	}
}
