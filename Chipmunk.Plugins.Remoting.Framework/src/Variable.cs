/*
 * Holds a name and value pair of strings; the setters turn null into an empty string, so neither
 * property is ever null. Equality and the hash code both come from the ToString text, so two
 * Variables are equal when their names and values match.
 */
using System;
using System.Text;

using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.Remoting.Framework
{
	#region Variable

	[Serializable] 
	public sealed class Variable : IVariable
	{
		public Variable(){}
		public Variable(string name, string value)
		{
			Name = name;
			Value = value;
		}
	
		private string name = String.Empty;
		private string value = String.Empty;
		private Encoding encoding = Encoding.Unicode;

	
		#region IVariable Members

		public override string ToString()
		{
			return "[Variable Name=" + Name + "; Value=" + Value + "]";
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value != null ? value : String.Empty;
			}
		}

		public string Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value != null ? value : String.Empty;
			}
		}
		#endregion

		public override bool Equals(object obj)
		{
			if(obj != null && obj is Variable)
			{
				if(ToString() == obj.ToString())
				{
					return true;
				}

				return false;
			}

			return false;
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}

	}
	#endregion
}
