namespace Chipmunk.Plugins.X10.CM17A
{
	internal class X10ControllerFactory
	{
		/// <summary>
		/// Opens the port and gives the CM17A controller on it.
		/// </summary>
		internal static X10Controller GetX10Controller(string port)
		{
			return new X10Controller(port);
		}
	}
}
