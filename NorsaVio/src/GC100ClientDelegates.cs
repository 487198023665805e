/*
 * Declares delegate signatures: internal invokers that take a millisecond timeout, one of them
 * returning a string like SendRawCommand.Send(String, int), and the public handler for
 * SendCompletedEventArgs.
 */
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;

namespace NorsaVio
{
    // Invoker and event handler delegates

    internal delegate void ConnectInvoker(int millisecondsTimeout);
    internal delegate string RawSendInvoker(string rawText, int millisecondsTimeout);
    internal delegate void SendIRInvoker(string prontoCode, int repeat, int millisecondsTimeout);
    internal delegate void SendIRPacketInvoker(IRPacket irPacket, int millisecondsTimeout);
    internal delegate void MethodInvoker();

    public delegate void SendCompletedEventHandler(object sender, SendCompletedEventArgs e);
}
