/*
 * Gathers callback-on-busy handling, simple dialing, voicemail inquiry, CTI pairing, user
 * registration, skin preference queries and chat messaging on one interface derived from IUnknown.
 * The runtime calls these members by vtable slot, so their declaration order must match the native
 * vtable exactly, and inserting or moving a member shifts every later call. No member uses
 * PreserveSig, so a failing HRESULT from any call is raised as an exception. Pairing is driven by
 * separate start, cancel, accept, reject and release calls, and its state is read back as a uint.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace VelbeNo.CLMgrLib
{
	[ComImport, Guid("F8E55407-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IClientLineMgrEx6
	{
		/// <summary>
		/// pMaxCallbackListItems is passed by reference, so the callee may overwrite the capacity
		/// it was given; pNumReturned reports a count separately.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetCallbackList([In][Out] ref uint pMaxCallbackListItems, [ComAliasName("VelbeNo.CLMgrLib.CLMgrCallbackListItem")] out CLMgrCallbackListItem pCallbackList, out uint pNumReturned);

		/// <summary>
		/// An item is identified by two uint IDs taken together, both passed by value.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void DeleteCallbackListItem([In] uint CallbackRequestId, [In] uint CallbackOnBusyId);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void DeleteCallbackList();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetCallbackOnBusyNotifyDetails([ComAliasName("VelbeNo.CLMgrLib.CLMgrCallbackOnBusyNotifyDetails")] out CLMgrCallbackOnBusyNotifyDetails pDetails);

		/// <summary>
		/// LineNumber is an int, matching the line numbering used by SimpleDial.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void PickupCallbackOnBusyNotification([In] int LineNumber);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void RejectCallbackOnBusyNotification();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SimpleDial([In][MarshalAs(UnmanagedType.BStr)] string dialstring, [In] int LineNumber);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void RequestCallbackOnBusy([In][MarshalAs(UnmanagedType.BStr)] string PeerNumber, [In][MarshalAs(UnmanagedType.BStr)] string PeerName);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void VoicemailRemoteInquiry();

		/// <summary>
		/// dwPeerIP travels as a raw uint; GetCtiPairing returns both its own and the peer value in
		/// the same uint form.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void StartCtiPairing([In] uint dwPeerIP);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void CancelCtiPairing();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void AcceptCtiPairing();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void RejectCtiPairing();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void ReleaseCtiPairing();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetCtiPairingState(out uint pulState);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetCtiPairing(out uint pdwOwnIP, out uint pdwPeerIP, [MarshalAs(UnmanagedType.BStr)] out string pPeerName);

		/// <summary>
		/// RegisterUserEx mixes directions: PbxUserName and bCtiMaster go in, pMaxUsers goes both
		/// ways by reference, and the user interface, user ID, PBX user string and returned count
		/// come back as outputs.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void RegisterUserEx([In][MarshalAs(UnmanagedType.BStr)] string PbxUserName, [In] int bCtiMaster, [MarshalAs(UnmanagedType.Interface)] out IClUser ppIClUser, out uint pulUserId, [In][Out] ref uint pMaxUsers, [MarshalAs(UnmanagedType.BStr)] out string pszPBXUser, out uint pNumReturned);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void UnInit();

		/// <summary>
		/// Both preference queries return int flags rather than bool through out parameters.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void WantSkinActionAreaStates(out int pbWantsActionAreaStates);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void WantSkinInfoDetails(out int pbWantsInfoDetails);

		/// <summary>
		/// The reader ID returned here is the value that ReadChatMessage and
		/// UnRegisterChatMessageReader take as input.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void RegisterChatMessageReader(out uint dwReaderID);

		/// <summary>
		/// The outgoing message is passed by value as a struct; ReadChatMessage returns a struct of
		/// the same type through its out parameter.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SendChatMessage([In][ComAliasName("VelbeNo.CLMgrLib.CLMgrChatMsg")] CLMgrChatMsg ChatMessage);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void ReadChatMessage([In] uint dwReaderID, [ComAliasName("VelbeNo.CLMgrLib.CLMgrChatMsg")] out CLMgrChatMsg pChatMessage);

		/// <summary>
		/// An acknowledgement uses its own struct type, which is separate from the message struct.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void AcknowledgeChatMessage([In][ComAliasName("VelbeNo.CLMgrLib.CLMgrChatMsgAck")] CLMgrChatMsgAck ChatMessageAcknowledge);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void UnRegisterChatMessageReader([In] uint dwReaderID);
	}
}
