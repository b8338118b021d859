using System;
using System.IO.Pipes;
using System.Reflection;
using System.Text;
using LORDALIX.Logging;
using Microsoft.Win32;

namespace FasdDesktopUi.Basics
{
	/// <summary>
	/// Sends one message per connection to a named pipe that a cF4sdPipeServer listens on, and
	/// registers the URL scheme whose links start the program with a verb and the URL.
	/// </summary>
	public static class cF4sdPipeClient
	{
		/// <summary>
		/// Connects to the pipe within timeoutMs, writes the message as UTF-8 and closes the
		/// connection, which ends the message for the server. Returns false when no server
		/// accepted it in time or the write failed.
		/// </summary>
		public static bool Send(string message, string pipeName, int timeoutMs)
		{
			MethodBase CM = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);
			try
			{
				using (NamedPipeClientStream client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
				{
					client.Connect(timeoutMs);
					byte[] data = Encoding.UTF8.GetBytes(message ?? "");
					client.Write(data, 0, data.Length);
					client.Flush();
				}
				return true;
			}
			catch (TimeoutException)
			{
				cLogManager.LogEntry($"No listener on pipe '{pipeName}' within {timeoutMs} ms.", LogLevels.Debug);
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

		/// <summary>
		/// Registers the URL scheme for the current user so that opening "scheme://..." starts
		/// this program as "&lt;exe&gt; verb &lt;url&gt;".
		/// </summary>
		public static bool RegisterProtocol(string scheme, string verb)
		{
			MethodBase CM = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);
			try
			{
				string exe = Assembly.GetEntryAssembly().Location;
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + scheme))
				{
					key.SetValue("", "URL:" + scheme + " Protocol");
					key.SetValue("URL Protocol", "");
					using (RegistryKey command = key.CreateSubKey(@"shell\open\command"))
					{
						command.SetValue("", "\"" + exe + "\" " + verb + " \"%1\"");
					}
				}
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
	}
}
