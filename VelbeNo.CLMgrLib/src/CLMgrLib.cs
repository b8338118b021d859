/*
 * Declares the managed views of the line manager's COM classes, structs and enums, so .NET callers
 * can create its objects, read line details and react to its events. The class wrappers have no
 * bodies: every method is extern with InternalCall, so the runtime routes each call through COM
 * using the DispId and marshaling attributes. The structs are filled by native code and laid out
 * sequentially with 4-byte packing, so field order and types must stay exactly as declared. The
 * enums name the integer codes the client uses for line states, presence states and collaboration
 * messages.
 */
namespace VelbeNo.CLMgrLib {
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

/// <summary>
/// Wraps the caller collection coclass: ComImport with this Guid makes new create the registered
/// COM object, and DefaultMember marks Item as the default member for late-bound callers.
/// </summary>
[ComImport()]
[DefaultMember("Item")]
[ClassInterface(ClassInterfaceType.None)]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
[Guid("F8E554EB-4C00-11D3-80BC-00105A653379")]
public class CallerCollectionClass : ICallerCollection, CallerCollection, System.Collections.IEnumerable {
    
    /// <summary>
    /// DispId -4 is the standard COM new-enum slot; the custom marshaler turns the IEnumVARIANT the
    /// object returns into an IEnumerator, which lets foreach walk the collection through
    /// IEnumerable.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(-4)]
    [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler," +
        " CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50" +
        "a3a")]
    public extern virtual System.Collections.IEnumerator GetEnumerator() ;
    
    /// <summary>
    /// The index goes across as a VARIANT, so the COM object decides which key types it accepts;
    /// the element comes back as a VARIANT boxed into object, and callers must cast it.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(0)]
    [return: MarshalAs(UnmanagedType.Struct)]
    public extern virtual object Item([In()] [MarshalAs(UnmanagedType.Struct)] object index) ;
}

/// <summary>
/// ComSourceInterfaces names the event interface, and implementing IChatClientListEvents_Event lets
/// managed code subscribe with +=; the name string ends in a double null, as the attribute's list
/// format requires.
/// </summary>
[ComImport()]
[ComSourceInterfaces("VelbeNo.CLMgrLib.IChatClientListEvents\0\0")]
[ClassInterface(ClassInterfaceType.None)]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
[Guid("F8E5558C-4C00-11D3-80BC-00105A653379")]
public class ChatClientListClass : IChatClientList, ChatClientList, IChatClientListEvents_Event {
    public virtual extern event IChatClientListEvents_MsgEventEventHandler MsgEvent;
    
    
    /// <summary>
    /// Returns the new client entry as an IDispatch object; Name is marshaled as a BSTR.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1)]
    [return: MarshalAs(UnmanagedType.IDispatch)]
    public extern virtual object Add([In()] int Id, [In()] [MarshalAs(UnmanagedType.BStr)] string Name) ;
    
    /// <summary>
    /// Takes a client object, such as one returned by Add or AddEx, passed back as IDispatch.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(2)]
    public extern virtual void Remove([In()] [MarshalAs(UnmanagedType.IDispatch)] object pDisp) ;
    
    /// <summary>
    /// Like Add, but the entry is identified by both userId and SiteID.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(5)]
    [return: MarshalAs(UnmanagedType.IDispatch)]
    public extern virtual object AddEx([In()] int userId, [In()] int SiteID, [In()] [MarshalAs(UnmanagedType.BStr)] string Name) ;
}

/// <summary>
/// Wraps one chat client: a message is built with CreateMsg, sent with SendMsg and read with
/// RecvMsg, and events arrive through IChatClientEvents_Event.
/// </summary>
[ComImport()]
[Guid("F8E5558D-4C00-11D3-80BC-00105A653379")]
[ClassInterface(ClassInterfaceType.None)]
[ComSourceInterfaces("VelbeNo.CLMgrLib.IChatClientEvents\0\0")]
public class ChatClientClass : IChatClient, ChatClient, IChatClientEvents_Event {
    public virtual extern event IChatClientEvents_MsgEventEventHandler MsgEvent;
    
    
    /// <summary>
    /// ComAliasName keeps the type library name of the enum, so val crosses as that enum's integer;
    /// the new message comes back as IDispatch.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(3)]
    [return: MarshalAs(UnmanagedType.IDispatch)]
    public extern virtual object CreateMsg([In()] [ComAliasName("VelbeNo.CLMgrLib.MSGTYPE")] VelbeNo.CLMgrLib.MSGTYPE val) ;
    
    /// <summary>
    /// Expects a message object, such as one from CreateMsg, passed as IDispatch.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(4)]
    public extern virtual void SendMsg([In()] [MarshalAs(UnmanagedType.IDispatch)] object pDisp) ;

    /// <summary>
    /// Takes no arguments and returns the message as IDispatch; what comes back when nothing is
    /// waiting is up to the COM object.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(5)]
    [return: MarshalAs(UnmanagedType.IDispatch)]
    public extern virtual object RecvMsg() ;
}

/// <summary>
/// Native line details record: Sequential with Pack=4 keeps every field at the offset the native
/// side uses, so adding, removing or reordering a field shifts all later offsets. BSTR fields are
/// converted to managed strings when the record is copied out of native memory.
/// </summary>
[StructLayoutAttribute(LayoutKind.Sequential, Pack=4)]
public struct CLMgrLineDetailsEx2 {
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sAcknowledgedDialstring;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sPeerNumber;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sPeerName;
    
    /// <summary>
    /// The peer address is held as a raw 32-bit unsigned value, not as text.
    /// </summary>
    public uint m_dwPeerIpAddress;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sCalledExtension;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sCalledName;
    
    /// <summary>
    /// The m_b fields are declared as int rather than bool, so each keeps the four-byte size of the
    /// native field.
    /// </summary>
    public int m_bIsDirectCall;
    
    public int m_bCallWasRedirected;
    
    public int m_bIsGroupCall;
    
    public int m_bIsRecording;
    
    public int m_bIsOutgoing;
    
    public int m_bIsInternalCall;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sRedirectedFromNumber;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sRedirectedFromName;
    
    public int m_bIsBlindCallTransferDestination;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sBlindCallTransferSourceNumber;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sBlindCallTransferSourceName;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sChargingDetails;
    
    public int m_iNuberOfConferenceParticipants;
    
    public int m_DiscReason;

    /// <summary>
    /// Start and finish times are embedded by value, so the whole native time struct sits inline in
    /// this record.
    /// </summary>
    public __MIDL___MIDL_itf_CLMgr_0002_0178_0012 m_ConnectionStartTime;

    public __MIDL___MIDL_itf_CLMgr_0002_0178_0012 m_ConnectionFinishedTime;
}

/// <summary>
/// Repeats Ex2's fields in the same order and appends the call ID and history fields, so the
/// leading part of an Ex3 has Ex2's layout. ComConversionLoss marks that type detail was lost on
/// import, here the pointer at the end.
/// </summary>
[StructLayoutAttribute(LayoutKind.Sequential, Pack=4)]
[ComConversionLoss()]
public struct CLMgrLineDetailsEx3 {
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sAcknowledgedDialstring;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sPeerNumber;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sPeerName;
    
    public uint m_dwPeerIpAddress;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sCalledExtension;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sCalledName;

    public int m_bIsDirectCall;
    
    public int m_bCallWasRedirected;
    
    public int m_bIsGroupCall;
    
    public int m_bIsRecording;
    
    public int m_bIsOutgoing;
    
    public int m_bIsInternalCall;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sRedirectedFromNumber;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sRedirectedFromName;
    
    public int m_bIsBlindCallTransferDestination;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sBlindCallTransferSourceNumber;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sBlindCallTransferSourceName;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sChargingDetails;
    
    public int m_iNuberOfConferenceParticipants;
    
    public int m_DiscReason;

    public __MIDL___MIDL_itf_CLMgr_0002_0178_0012 m_ConnectionStartTime;

    public __MIDL___MIDL_itf_CLMgr_0002_0178_0012 m_ConnectionFinishedTime;
    
    /// unsigned int
    public uint m_CallId;
    
    /// <summary>
    /// These three counts travel with the m_CallHistoryItems pointer and are written by native
    /// code.
    /// </summary>
    public int m_HistoryItemsArraySize;
    
    public int m_NumHistoryItems;
    
    public int m_NumHistoryItemsAvailable;
    
    /// <summary>
    /// The history array reaches managed code only as a raw pointer; the marshaler does not follow
    /// it, so reading the items means manual unmanaged access, sized by the counts above.
    /// </summary>
    [ComConversionLoss()]
    public nint m_CallHistoryItems;
}

/// <summary>
/// Like Ex3, but with two callback flags inserted after m_bIsInternalCall. Every field from
/// m_sRedirectedFromNumber on therefore sits eight bytes later than in Ex3, so the two records
/// cannot stand in for each other.
/// </summary>
[StructLayoutAttribute(LayoutKind.Sequential, Pack=4)]
[ComConversionLoss()]
public struct CLMgrLineDetailsEx4 {
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sAcknowledgedDialstring;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sPeerNumber;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sPeerName;
    
    public uint m_dwPeerIpAddress;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sCalledExtension;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sCalledName;

    public int m_bIsDirectCall;

    public int m_bCallWasRedirected;

    public int m_bIsGroupCall;

    public int m_bIsRecording;

    public int m_bIsOutgoing;

    public int m_bIsInternalCall;

    /// <summary>
    /// Callback request flags, present only in Ex4.
    /// </summary>
    public int m_bCallbackRequested;

    public int m_bCallbackOnBusyRequested;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sRedirectedFromNumber;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sRedirectedFromName;
    
    public int m_bIsBlindCallTransferDestination;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sBlindCallTransferSourceNumber;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sBlindCallTransferSourceName;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_sChargingDetails;
    
    public int m_iNuberOfConferenceParticipants;
    
    public int m_DiscReason;

    public __MIDL___MIDL_itf_CLMgr_0002_0178_0012 m_ConnectionStartTime;

    public __MIDL___MIDL_itf_CLMgr_0002_0178_0012 m_ConnectionFinishedTime;
    
    /// unsigned int
    public uint m_CallId;
    
    public int m_HistoryItemsArraySize;
    
    public int m_NumHistoryItems;

    public int m_NumHistoryItemsAvailable;

    /// <summary>
    /// The same raw history pointer as in Ex3, declared as IntPtr, which is the same type as nint.
    /// </summary>
    [ComConversionLoss()]
    public System.IntPtr m_CallHistoryItems;
}

/// <summary>
/// Identifies an entity by its type together with a site ID and an entity ID.
/// </summary>
[StructLayoutAttribute(LayoutKind.Sequential, Pack=4)]
public struct CLMgrQualifiedEntityID {
    
    public __MIDL___MIDL_itf_CLMgr_0000_0048_0035 m_eType;
    
    public int m_iSiteID;
    
    public int m_iEntityID;
}

/// <summary>
/// One sound device: its visible name, int flags for a player, recorder and mixer part, and the
/// device IDs and mixer name for those parts.
/// </summary>
[StructLayoutAttribute(LayoutKind.Sequential, Pack=4)]
public struct CLMgrSoundDeviceDescription {
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_bstrVisibleDeviceName;
    
    public int m_bHasPlayer;
    
    public int m_bHasRecorder;
    
    public int m_bHasMixer;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_bstrDeviceIdPlayer;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_bstrDeviceIdRecorder;
    
    [MarshalAsAttribute(UnmanagedType.BStr)]
    public string m_bstrMixerName;
}

/// <summary>
/// Integers the client reports for a line's state. LSNone at -1 lies below the real range, and
/// LSMaxLineStates at 28 is one past the last real state (27), so it serves for bounds checks and
/// array sizes rather than as a state of a line.
/// </summary>
public enum CLMgrLineStates {
    
    /// LSNone -> -1
    LSNone = -1,
    
    /// LSInactive -> 0
    LSInactive = 0,
    
    /// LSHookOffInternal -> 1
    LSHookOffInternal = 1,
    
    /// LSHookOffExternal -> 2
    LSHookOffExternal = 2,
    
    /// LSRinging -> 3
    LSRinging = 3,
    
    /// LSDialing -> 4
    LSDialing = 4,
    
    /// LSAlerting -> 5
    LSAlerting = 5,
    
    /// LSKnocking -> 6
    LSKnocking = 6,
    
    /// LSBusy -> 7
    LSBusy = 7,
    
    /// LSActive -> 8
    LSActive = 8,
    
    /// LSOnHold -> 9
    LSOnHold = 9,
    
    /// LSConferenceActive -> 10
    LSConferenceActive = 10,
    
    /// LSConferenceOnHold -> 11
    LSConferenceOnHold = 11,
    
    /// LSTerminated -> 12
    LSTerminated = 12,
    
    /// LSTransferring -> 13
    LSTransferring = 13,
    
    /// LSDisabled -> 14
    LSDisabled = 14,
    
    /// LSDirectCall -> 15
    LSDirectCall = 15,
    
    /// LSWaitingForControlledDev -> 16
    LSWaitingForControlledDev = 16,
    
    /// LSWaitingForConnect -> 17
    LSWaitingForConnect = 17,
    
    /// LSWaitingForConDc -> 18
    LSWaitingForConDc = 18,
    
    /// LSWaitingForDiscon -> 19
    LSWaitingForDiscon = 19,
    
    /// LSWaitingForOnHold -> 20
    LSWaitingForOnHold = 20,
    
    /// LSWaitingForConfHold -> 21
    LSWaitingForConfHold = 21,
    
    /// LSWaitingForConfAct -> 22
    LSWaitingForConfAct = 22,
    
    /// LSWaitingForTransfer -> 23
    LSWaitingForTransfer = 23,
    
    /// LSWaitingForDialAck -> 24
    LSWaitingForDialAck = 24,
    
    /// LSWaitingForOnHoldTrans -> 25
    LSWaitingForOnHoldTrans = 25,
    
    /// LSActiveAlerting -> 26
    LSActiveAlerting = 26,
    
    /// LSActiveAlertingDC -> 27
    LSActiveAlertingDC = 27,
    
    /// LSMaxLineStates -> 28
    LSMaxLineStates = 28,
}

/// <summary>
/// Presence states for a name key; NKUnknown is zero, so a default-initialised value reads as
/// unknown.
/// </summary>
public enum CLMgrNameKeyStates {
    
    /// NKUnknown -> 0
    NKUnknown = 0,
    
    /// NKLoggedOut -> 1
    NKLoggedOut = 1,
    
    /// NKLoggedIn -> 2
    NKLoggedIn = 2,
    
    /// NKBusy -> 3
    NKBusy = 3,
    
    /// NKGroupCallNotification -> 4
    NKGroupCallNotification = 4,
    
    /// NKAway -> 5
    NKAway = 5,
    
    /// NKDoNotDisturb -> 6
    NKDoNotDisturb = 6,
}

/// <summary>
/// Message types for collaboration exchanges; CollaborationNone is zero, so a default value means
/// no collaboration message.
/// </summary>
public enum COLLABORATIONMSGTYPE {
    
    /// CollaborationNone -> 0
    CollaborationNone = 0,
    
    /// CollaborationInvitation -> 1
    CollaborationInvitation = 1,
    
    /// CollaborationOK -> 2
    CollaborationOK = 2,
    
    /// CollaborationFailed -> 3
    CollaborationFailed = 3,
}

/// <summary>
/// Wraps the call history collection in the same shape as CallerCollectionClass: enumeration
/// through DispId -4 and indexing through Item at DispId 0.
/// </summary>
[ComImport()]
[Guid("F8E553E3-4C00-11D3-80BC-00105A653379")]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
[DefaultMember("Item")]
[ClassInterface(ClassInterfaceType.None)]
public class ClCallHistCollectionClass : IClCallHistCollectionDisp, ClCallHistCollection, System.Collections.IEnumerable {
    
    /// <summary>
    /// The custom marshaler again adapts the returned IEnumVARIANT so foreach can walk the history
    /// entries.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [System.Runtime.InteropServices.DispId(-4)]
    [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler," +
        " CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50" +
        "a3a")]
    public extern virtual System.Collections.IEnumerator GetEnumerator() ;
    
    /// <summary>
    /// Returns a history entry boxed as object from a VARIANT; the COM object checks which index
    /// types it accepts.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(0)]
    [return: MarshalAs(UnmanagedType.Struct)]
    public extern virtual object Item([In()] [MarshalAs(UnmanagedType.Struct)] object index) ;
}
    }
