using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using LORDALIX.Logging;
using Microsoft.VisualBasic;
using VelbeNo.CLMgrLib;

namespace F4SD_PhoneMonitor {
	/// <summary>
	/// Call states of one line, as reported by the telephony client interface; the values start at
	/// zero and run in declaration order.
	/// </summary>
	public enum LineState {

		Inactive	 = 0,
		HookOffInternal,
		HookOffExternal,
		Ringing,
		Dialing,
		Alerting,
		Knocking,
		Busy,
		Active,
		OnHold,
		ConferenceActive,
		ConferenceOnHold,
		Terminated,
		Transferring,
		Disabled
	}
	/// <summary>
	/// Reasons for call termination, with Normal = 0 and the rest numbered in order.
	/// </summary>
	public enum DisconnectReason : int {

		Normal	 = 0,
		Busy,
		Rejected,
		Cancelled,
		Transferred,
		JoinedConference,
		NoAnswer,
		TooLate,
		DirectCallImpossible,
		WrongNumber,
		Unreachable,
		CallDiverted,
		CallRoutingFailed,
		PermissionDenied,
		NetworkCongestion,
		NoChannelAvailable,
		NumberChanged,
		IncompatibleDestination
	}
	/// <summary>
	/// Message codes with gaps; the values that are set explicitly must match the codes the client
	/// sends.
	/// </summary>
	public enum CLMgrMessage : int
	{
		CLMgrLineStateChangedMessage = 0,
		CLMgrLineSelectionChangedMessage,
		CLMgrLineDetailsChangedMessage,
		/// <summary>
		/// 3 is skipped, so CLMgrCallDetailsMessage is 4 and the following entries run 5 to 8.
		/// </summary>
		CLMgrCallDetailsMessage = 4,
		CLMgrServerDownMessage,
		CLMgrServerUpMessage,
		CLMgrWaveDeviceChanged,
		CLMgrGroupCallNotificationMessage,
		CLMgrNumberOfLinesChangedMessage = 10,
		CLMgrClientShutDownRequest,
		CLMgrLineStateChangedMessageEx = 28,
		CLMgrSIPRegistrationStateChanged = 30,
		CLMgrWaveFilePlayed = 31,
		PubCLMgrFirstDataReceived = 32
	}
	public delegate void LineManagerMessageHandler(ClientSdkEventArgs e);
	/// <summary>
	/// Reports the other party of the current call and whether the call was placed from this
	/// workstation.
	/// </summary>
	public delegate void ActiveCallMessage(string phone, string name, bool isOutgoing);

	/// <summary>
	/// One notification of the line manager: the message code and its parameter (for the line
	/// messages the number of the line).
	/// </summary>
	public class ClientSdkEventArgs : EventArgs
	{
		public CLMgrMessage Msg { get; }
		public int Param { get; }

		public ClientSdkEventArgs(CLMgrMessage msg, int param)
		{
			Msg = msg;
			Param = param;
		}
	}

	/// <summary>
	/// Monitors the telephony client's line manager, created by its ProgID: raises
	/// LineManagerMessage for each notification, and ActiveCall with the peer's number and name
	/// once per call, when a line becomes active.
	/// </summary>
	public class CLMgrHelper : IDisposable
	{
		public const string constProgId = "CLMgr.ClientLineMgr";

		public event LineManagerMessageHandler LineManagerMessage;
		public event ActiveCallMessage ActiveCall;

		private object lineManager;
		private IClientLineMgr2 lines;
		/// <summary>Lines whose active call was reported; cleared when the line becomes idle again.</summary>
		private readonly HashSet<int> reportedLines = new HashSet<int>();

		/// <summary>
		/// Creates the line manager and attaches to its notifications; false (logged) when the
		/// telephony client is not available.
		/// </summary>
		public bool Initialize()
		{
			MethodBase CM = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);
			try
			{
				lineManager = Interaction.CreateObject(constProgId);
				lines = (IClientLineMgr2)lineManager;
				((IClientLineMgrEventsDisp_Event)lineManager).DispOnLineMgrNotification += OnLineManagerNotification;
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

		private void OnLineManagerNotification(int msg, int param)
		{
			try
			{
				CLMgrMessage message = (CLMgrMessage)msg;
				LineManagerMessage?.Invoke(new ClientSdkEventArgs(message, param));
				if (message == CLMgrMessage.CLMgrLineStateChangedMessage)
					CheckLine(param);
			}
			catch (Exception E)
			{
				cLogManager.LogException(E);
			}
		}

		private void CheckLine(int lineNumber)
		{
			lines.GetLine(lineNumber, out IClientLine2 line);
			line.GetState(out CLMgrLineStates state);
			LineState lineState = (LineState)(int)state;
			cLogManager.LogEntry($"CLMgr: line {lineNumber} state {lineState}", LogLevels.Debug);
			if (lineState == LineState.Active)
			{
				if (!reportedLines.Add(lineNumber))
					return;
				((IClientLineEx2)line).GetDetailsEx2(out CLMgrLineDetailsEx2 details);
				ActiveCall?.Invoke(details.m_sPeerNumber, details.m_sPeerName, details.m_bIsOutgoing != 0);
			}
			else if (lineState == LineState.Inactive || lineState == LineState.Terminated)
			{
				reportedLines.Remove(lineNumber);
			}
		}

		public void Dispose()
		{
			try
			{
				if (lineManager != null)
				{
					((IClientLineMgrEventsDisp_Event)lineManager).DispOnLineMgrNotification -= OnLineManagerNotification;
					if (Marshal.IsComObject(lineManager))
						Marshal.ReleaseComObject(lineManager);
				}
			}
			catch (Exception E)
			{
				cLogManager.LogException(E);
			}
			lineManager = null;
			lines = null;
		}
	}
}
