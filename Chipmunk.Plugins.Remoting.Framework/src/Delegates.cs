using System;

namespace Chipmunk.Plugins.Remoting.Framework
{
	//-------------------------------------------------------------------------------------------------
	//the delegate that represents a method that take JoinedEventArgs as its paramter (listener side)
	public delegate void JoinedEventHandler(object sender, JoinedEventArgs e);

	//-------------------------------------------------------------------------------------------------
	//the delegate that represents a method that take ReceiveEventArgs as its paramter
	public delegate void ReceiveEventHandler(object sender, ReceiveEventArgs e);

	//-------------------------------------------------------------------------------------------------
	//the delegate that represents a method that takes LeaveEventArgs as its paramter (listener side)
	public delegate void LeaveEventHandler(object sender, LeaveEventArgs e);

	//-------------------------------------------------------------------------------------------------
	//the delegate that represents a method that takes TerminateEventArgs as its paramter (speaker side)
	public delegate void TerminateEventHandler(object sender, TerminateEventArgs e);
}
