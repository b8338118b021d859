/*
 * F4SD-PhoneMonitor.exe: monitors one telephone line outside the desktop program and hands each
 * connected call to it as a phone search. cAppStartUp.StartPhoneMonitorExternal starts it with five
 * quoted arguments: the program's pipe, the monitor's own pipe, the line ("SwyxItNative" for the
 * telephony client's line manager, else a TAPI line name), the external call prefix, and "1"/"0"
 * for signalling outgoing calls. It runs a Windows Forms message loop without a window (COM and
 * TAPI events need one) and exits when "STOP" arrives on its own pipe.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FasdDesktopUi.Basics;
using LORDALIX.F4SD.TAPI;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.Logging;
using Newtonsoft.Json;

namespace F4SD_PhoneMonitor
{
	public class cPhoneMonitor
	{
		public const string constSwyxItNative = "SwyxItNative";

		private readonly string mainPipeName;
		private readonly string externalCallPrefix;
		private readonly bool signalOutgoingCalls;

		public cPhoneMonitor(string mainPipeName, string externalCallPrefix, bool signalOutgoingCalls)
		{
			this.mainPipeName = mainPipeName;
			this.externalCallPrefix = externalCallPrefix;
			this.signalOutgoingCalls = signalOutgoingCalls;
		}

		/// <summary>
		/// The number rules of cAppStartUp.TapiMessageHandler: trimmed, the external call prefix
		/// removed, "+" with the next two characters or "00" with the next two removed, then a single
		/// leading "0"; "9+4930123" with prefix "9" becomes "30123", as does "030123".
		/// </summary>
		public static string NormalizeNumber(string number, string externalCallPrefix)
		{
			number = number.Trim();
			if (!string.IsNullOrEmpty(externalCallPrefix) && number.StartsWith(externalCallPrefix))
				number = number.Remove(0, externalCallPrefix.Length);

			if (number.StartsWith("+"))
				number = number.Remove(0, Math.Min(number.Length, "+49".Length));
			else if (number.StartsWith("00"))
				number = number.Remove(0, Math.Min(number.Length, "0049".Length));

			if (number.StartsWith("0"))
				number = number.Remove(0, 1);
			return number;
		}

		/// <summary>
		/// Sends "phonesearch:" with the JSON of cPhoneSearchParameters to the program's pipe;
		/// outgoing calls only when signalling them is on.
		/// </summary>
		public void SignalCall(string number, string name, bool isOutgoing)
		{
			MethodBase CM = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);
			try
			{
				if (isOutgoing && !signalOutgoingCalls)
				{
					cLogManager.LogEntry("An outgoing call is signaled but signaling outgoing calls is not enabled.");
					return;
				}
				if (number == null)
				{
					cLogManager.LogEntry("A call without the other party's number is signaled.", LogLevels.Warning);
					return;
				}

				cPhoneSearchParameters search = new cPhoneSearchParameters
				{
					phone = NormalizeNumber(number, externalCallPrefix),
					name = (name ?? "").Trim()
				};
				cF4sdPipeClient.Send("phonesearch:" + JsonConvert.SerializeObject(search), mainPipeName, 1000);
			}
			catch (Exception E)
			{
				cLogManager.LogException(E);
			}
			finally
			{
				cLogManager.LogMethodEnd(CM);
			}
		}

		/// <summary>Handler for C4TapiHelper: only connected calls lead to a search.</summary>
		public void TapiMessageHandler(C4TapiHelper.C4TapiLineInfo lineInfo)
		{
			if (lineInfo.eventType == C4TapiHelper.eTapiEventType.connected)
				SignalCall(lineInfo.participantPhoneNumber, lineInfo.participantName, lineInfo.IsOutbound);
		}
	}

	public static class Program
	{
		/// <summary>
		/// Exit codes: 0 after STOP, 1 for missing arguments, 2 when the line cannot be monitored.
		/// </summary>
		[STAThread]
		public static int Main(string[] args)
		{
			cLogManagerFile.CreateInstance(false, Assembly.GetExecutingAssembly());
			MethodBase CM = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);
			C4TapiHelper tapi = null;
			CLMgrHelper lineManager = null;
			try
			{
				if (args.Length < 5)
				{
					cLogManager.LogEntry("Usage: F4SD-PhoneMonitor \"<program pipe>\" \"<monitor pipe>\" \"<line>\" \"<external call prefix>\" \"<1|0 signal outgoing calls>\"", LogLevels.Error);
					return 1;
				}
				cPhoneMonitor monitor = new cPhoneMonitor(args[0], args[3], args[4] == "1");

				// Created on this thread, so STOP can end this thread's message loop from the pipe thread.
				SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
				SynchronizationContext ui = SynchronizationContext.Current;

				using (cF4sdPipeServer server = new cF4sdPipeServer())
				{
					server.PipeMessage += message =>
					{
						if (message.Trim().Equals("STOP", StringComparison.OrdinalIgnoreCase))
							ui.Post(_ => Application.ExitThread(), null);
					};
					server.Listen(args[1], 4096, true, 10000);

					if (args[2] == cPhoneMonitor.constSwyxItNative)
					{
						lineManager = new CLMgrHelper();
						lineManager.ActiveCall += monitor.SignalCall;
						lineManager.LineManagerMessage += e => cLogManager.LogEntry($"CLMgr: message {e.Msg}, parameter {e.Param}", LogLevels.Debug);
						if (!lineManager.Initialize())
							return 2;
					}
					else
					{
						tapi = new C4TapiHelper();
						if (!tapi.Initialize(monitor.TapiMessageHandler) || !tapi.ConnectLine(args[2]))
						{
							cLogManager.LogEntry($"Cannot monitor the TAPI line '{args[2]}'.", LogLevels.Error);
							return 2;
						}
					}

					cLogManager.LogEntry($"Monitoring line '{args[2]}', stop with STOP on pipe '{args[1]}'.");
					Application.Run();
				}
				return 0;
			}
			catch (Exception E)
			{
				cLogManager.LogException(E);
				return 2;
			}
			finally
			{
				lineManager?.Dispose();
				tapi?.Dispose();
				cLogManager.LogMethodEnd(CM);
				cLogManager.Instance.Flush();
			}
		}
	}
}
