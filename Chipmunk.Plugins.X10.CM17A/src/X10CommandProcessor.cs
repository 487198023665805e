using System;
using System.Collections.Generic;
using System.Threading;
using Chipmunk.Common;

namespace Chipmunk.Plugins.X10.CM17A
{
	/// <summary>
	/// Sends queued commands through the controller, one frame after another, on a thread of its
	/// own so Transmit returns at once.
	/// </summary>
	internal class X10CommandProcessor : IDisposable
	{
		private readonly X10Controller controller;
		private readonly Queue<X10Command> queue = new Queue<X10Command>();
		private readonly Thread thread;
		private bool disposed = false;

		internal X10CommandProcessor(X10Controller controller)
		{
			this.controller = controller;
			thread = new Thread(new ThreadStart(Run));
			thread.IsBackground = true;
			thread.Name = "X10 CM17A";
			thread.Start();
		}

		internal X10Controller X10Controller
		{
			get { return controller; }
		}

		internal void Enqueue(X10Command command)
		{
			lock (queue)
			{
				queue.Enqueue(command);
				Monitor.Pulse(queue);
			}
		}

		private void Run()
		{
			while (true)
			{
				X10Command command;
				lock (queue)
				{
					while (queue.Count == 0 && !disposed)
						Monitor.Wait(queue);
					if (disposed)
						return;
					command = queue.Dequeue();
				}
				try
				{
					controller.Send(command);
				}
				catch (Exception ex)
				{
					Program.SendLogEntry(ex, "X10 Transmit Error", LogEntryType.Error);
				}
			}
		}

		/// <summary>
		/// Stops the thread after the frame being sent; commands still queued are dropped.
		/// </summary>
		public void Dispose()
		{
			lock (queue)
			{
				disposed = true;
				Monitor.Pulse(queue);
			}
			thread.Join();
		}
	}
}
