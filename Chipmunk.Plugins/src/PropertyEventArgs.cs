using System;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins
{
	/// <summary>
	/// Represents the status of an Property value which has changed
	/// </summary>
	[Serializable]
	public class PropertyEventArgs : EventArgs, IPropertyEventArgs
	{
		/// <summary>
		/// Fields are set only in the constructor, so the arguments cannot change after the event
		/// is raised.
		/// </summary>
		private IProperties properties;

		private string key;

		private object newValue;

		private object oldValue;


		public IProperties Properties
		{
			get
			{
				return this.properties;
			}
		}

		public string Key
		{
			get
			{
				return this.key;
			}
		}

		public object NewValue
		{
			get
			{
				return this.newValue;
			}
		}

		public object OldValue
		{
			get
			{
				return this.oldValue;
			}
		}


		/// <summary>
		/// Initializes a new instance of the PropertyEventArgs class using the provided values
		/// </summary>
		/// <param name="properties">The Properties collection which initiated these events</param>
		/// <param name="key">The key for the Property which changed</param>
		/// <param name="oldValue">The old value for the Property</param>
		/// <param name="newValue">The new value for the Property</param>
		public PropertyEventArgs(IProperties properties, string key, object oldValue, object newValue)
		{
			// No argument is checked; any of them may be null.
			this.properties = properties;
			this.key = key;
			this.oldValue = oldValue;
			this.newValue = newValue;
		}
	}
}
