using LORDALIX.Logging;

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
}
