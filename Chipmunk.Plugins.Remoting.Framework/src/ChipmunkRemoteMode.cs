namespace Chipmunk.Plugins.Remoting.Framework
{
	//-------------------------------------------------------------------------------------------------
	//a helper enum to define the 2 modes of the Chipmunk Remote foundation
	//this class can be in client or listener mode (not both)
	public enum ChipmunkRemoteMode
	{
		/// <summary>
		/// Client is zero, so it is the default value of the enum.
		/// </summary>
		Client = 0,
		Listener
	}
}
