/*
 * Stores a delegate and its arguments so they can be run later, by reference, through Invoke.
 */
using System;
using System.Collections;using System.Collections.Generic;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins
{
	public class SurrogateInvoker : MarshalByRefObject, ISurrogateInvoker
	{
		private Delegate d;

		private object[] args;

		public SurrogateInvoker(Delegate d, Object[] args) 
		{
			this.d = d;
			this.args = args;
		}

		public object Invoke() 
		{
			// A null delegate yields null without invoking anything.
			if(d != null) 
			{
				return d.DynamicInvoke(args);
			}

			return null;
		}
	}
}
