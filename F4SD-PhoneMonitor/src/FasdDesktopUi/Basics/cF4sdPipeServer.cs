using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Text;
using System.Threading;
using LORDALIX.Logging;

namespace FasdDesktopUi.Basics
{
	/// <summary>
	/// Listens on a named pipe on a thread of its own and raises PipeMessage, on that thread, once
	/// for each message that a cF4sdPipeClient sends (one message per connection, UTF-8).
	/// </summary>
	public class cF4sdPipeServer : IDisposable
	{
		public event DelegateMessage PipeMessage;

		private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);
		private Thread listenThread;
		private string pipeName;
		private int bufferSize;
		private int timeout;

		/// <summary>
		/// Starts listening on pipeName. isBackground makes the listening thread a background
		/// thread, so it does not keep the process alive; timeout is the time in milliseconds a
		/// connected client has to deliver its message. Returns false when already listening.
		/// </summary>
		public bool Listen(string pipeName, int bufferSize, bool isBackground, int timeout)
		{
			MethodBase CM = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);
			try
			{
				if (listenThread != null)
					return false;
				this.pipeName = pipeName;
				this.bufferSize = bufferSize;
				this.timeout = timeout;
				listenThread = new Thread(ListenLoop) { IsBackground = isBackground, Name = "pipe " + pipeName };
				listenThread.Start();
				return true;
			}
			catch (Exception E)
			{
				cLogManager.LogException(E);
			}
			finally
			{
				cLogManager.LogMethodEnd(CM);
			}
			return false;
		}

		private NamedPipeServerStream CreateInstance()
		{
			return new NamedPipeServerStream(pipeName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, bufferSize, bufferSize);
		}

		/// <summary>
		/// Serves one connection after the other; the next instance is listening before the
		/// current one is closed, so a client that connects meanwhile is not dropped.
		/// </summary>
		private void ListenLoop()
		{
			NamedPipeServerStream next = null;
			try
			{
				while (!stopEvent.WaitOne(0))
				{
					try
					{
						using (NamedPipeServerStream server = next ?? CreateInstance())
						{
							next = null;
							IAsyncResult connecting = server.BeginWaitForConnection(null, null);
							if (WaitHandle.WaitAny(new WaitHandle[] { connecting.AsyncWaitHandle, stopEvent }) != 0)
								return;
							server.EndWaitForConnection(connecting);
							next = CreateInstance();

							string message = ReadMessage(server);
							if (message != null)
								PipeMessage?.Invoke(message);
						}
					}
					catch (Exception E)
					{
						cLogManager.LogException(E);
						// a pipe that cannot be created (e.g. the name is taken) is not retried at full speed
						stopEvent.WaitOne(1000);
					}
				}
			}
			finally
			{
				next?.Dispose();
			}
		}

		/// <summary>
		/// Reads until the client closes its end; null when the client takes longer than the
		/// timeout, in which case the connection is dropped.
		/// </summary>
		private string ReadMessage(NamedPipeServerStream server)
		{
			MemoryStream received = new MemoryStream();
			byte[] buffer = new byte[Math.Max(bufferSize, 1)];
			DateTime end = DateTime.UtcNow.AddMilliseconds(timeout);
			while (true)
			{
				IAsyncResult reading = server.BeginRead(buffer, 0, buffer.Length, null, null);
				int wait = Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds);
				if (WaitHandle.WaitAny(new WaitHandle[] { reading.AsyncWaitHandle, stopEvent }, wait) != 0)
				{
					cLogManager.LogEntry($"Pipe '{pipeName}': message not complete within {timeout} ms, dropped.", LogLevels.Warning);
					return null;
				}
				int count = server.EndRead(reading);
				if (count <= 0)
					break;
				received.Write(buffer, 0, count);
			}
			return Encoding.UTF8.GetString(received.ToArray());
		}

		/// <summary>
		/// Stops listening; a message being read is dropped.
		/// </summary>
		public void Dispose()
		{
			stopEvent.Set();
			if (listenThread != null && listenThread != Thread.CurrentThread)
				listenThread.Join(2000);
			listenThread = null;
		}
	}
}
