/*
 * Gives managed code a view of a COM type library: structs and enums passed by value, dual
 * interfaces called on COM objects, IDispatch-only event interfaces with matching delegates, and
 * two creatable classes. Structs must keep the field order and packing of the native layout, and
 * the interop marshaler converts their strings to and from BSTRs. Each collection has the same
 * shape: an enumerator at DispId -4 that becomes a .NET IEnumerator, and a default Item member at
 * DispId 0 that takes and returns VARIANTs. No method has a managed body, so the runtime forwards
 * every call to the COM object and turns a failing HRESULT into an exception.
 */
namespace VelbeNo.CLMgrLib
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Sequential layout with Pack=4 places fields in declaration order, each aligned to at most 4
    /// bytes, so reordering, inserting or retyping a field shifts every later offset and breaks the
    /// native side's reading of the struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct PubCLMgrCallDetails
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sLastCallLcrPrefix;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sLastCallOriginatingExtension;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sLastCallChargingDetails;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sLastCallPeersPbxUserName;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sLastCallPeersNumber;
        /// <summary>
        /// Both time fields use the struct type as declared, so its size and layout fix the offsets
        /// of the three int fields that follow.
        /// </summary>
        public __MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_LastCallStartTime;
        public __MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_LastCallFinishedTime;
        /// <summary>
        /// These three fields are 32-bit ints, copied across without conversion; any meaning beyond
        /// the integer value is set by the native side.
        /// </summary>
        public int m_LastCallIsOutgoing;
        public int m_LastCallWasConnected;
        public int m_LastCallDiscReason;
    }

    /// <summary>
    /// No member has an explicit value, so they number from 0 in declaration order;
    /// PubCLMgrCtiValidationError is 3, and reordering members changes the integers exchanged with
    /// COM.
    /// </summary>
    public enum PubCLMgrCtiValidation
    {
        PubCLMgrCtiValidationSuccess,
        PubCLMgrCtiValidationOwnNumber,
        PubCLMgrCtiValidationMoreNumbers,
        PubCLMgrCtiValidationError
    }

    /// <summary>
    /// DefaultMember("Item") matches DispId 0 on Item below, so late-bound callers can index the
    /// collection directly.
    /// </summary>
    [ComImport, Guid("F8E55531-4C00-11D3-80BC-00105A653379"), DefaultMember("Item"), TypeLibType((TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable))]
    public interface IFileEntryCollection : IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard new-enum slot; EnumeratorToEnumVariantMarshaler wraps the
        /// returned IEnumVARIANT as an IEnumerator so foreach works, and "new" hides
        /// IEnumerable.GetEnumerator so this COM slot is the one called.
        /// </summary>
        [DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        /// <summary>
        /// The index goes in as a VARIANT and the element comes back as a VARIANT, so callers cast
        /// the result to the expected type themselves.
        /// </summary>
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Struct)]
        object Item([In, MarshalAs(UnmanagedType.Struct)] object index);
    }

    /// <summary>
    /// These delegates are not visible to COM and take no arguments, matching the event methods of
    /// IVideoLinkEvents one for one.
    /// </summary>
    [ComVisible(false)]
    public delegate void IVideoLinkEvents_OnIncomingVideoEventHandler();

    [ComVisible(false)]
    public delegate void IVideoLinkEvents_OnReleaseIncomingVideoSessionEventHandler();

    [ComVisible(false)]
    public delegate void IVideoLinkEvents_OnReleaseOutgoingVideoSessionEventHandler();

    /// <summary>
    /// With Pack=4 on a 64-bit process, the four BSTR pointers sit at offsets 0, 8, 16 and 24, the
    /// int at 32, and the next pointer at 36 rather than 40, giving 52 bytes. On 32-bit the int is
    /// at 16 and the struct is 28 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct PubCLMgrGroupNotificationDetails
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sPeerNumber;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sPeerName;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sCalledExtension;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sCalledName;
        public int m_bCallWasRedirected;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sRedirectedFromNumber;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sRedirectedFromName;
    }

    /// <summary>
    /// The delegate's VIDEORESULT parameter must keep the same type as
    /// IVideoSessionEvents.OnStartVideoAck; ComAliasName only records the type library alias for
    /// that parameter.
    /// </summary>
    [ComVisible(false)]
    public delegate void IVideoSessionEvents_OnStartVideoAckEventHandler([In, ComAliasName("VelbeNo.CLMgrLib.VIDEORESULT")] VIDEORESULT videores);

    /// <summary>
    /// As an IDispatch-only interface, its methods are reached through Invoke by DispId, so the
    /// numbers 1 to 3 matter and declaration order does not; FNonExtensible means no members beyond
    /// these are added at run time.
    /// </summary>
    [Guid("F8E555F0-4C00-11D3-80BC-00105A653379"), TypeLibType((TypeLibTypeFlags.FHidden | (TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable))), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IVideoLinkEvents
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnIncomingVideo();
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnReleaseIncomingVideoSession();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnReleaseOutgoingVideoSession();
    }

    /// <summary>
    /// All three events carry a single VIDEORESULT, and each has a delegate of the same signature
    /// declared elsewhere in this namespace.
    /// </summary>
    [ComImport, Guid("F8E555ED-4C00-11D3-80BC-00105A653379"), TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IVideoSessionEvents
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnStartVideoAck([In, ComAliasName("VelbeNo.CLMgrLib.VIDEORESULT")] VIDEORESULT videores);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnStopVideoAck([In, ComAliasName("VelbeNo.CLMgrLib.VIDEORESULT")] VIDEORESULT videores);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnStoppedVideo([In, ComAliasName("VelbeNo.CLMgrLib.VIDEORESULT")] VIDEORESULT videores);
    }

    [ComVisible(false)]
    public delegate void IVideoSessionEvents_OnStopVideoAckEventHandler([In, ComAliasName("VelbeNo.CLMgrLib.VIDEORESULT")] VIDEORESULT videores);

    [ComVisible(false)]
    public delegate void IVideoSessionEvents_OnStoppedVideoEventHandler([In, ComAliasName("VelbeNo.CLMgrLib.VIDEORESULT")] VIDEORESULT videores);

    /// <summary>
    /// The first ten fields repeat PubCLMgrCallDetails in the same order and types, so both structs
    /// agree on the offsets of those fields; the extra fields follow them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4), ComConversionLoss]
    public struct PubCLMgrCallDetailsEx
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sLastCallLcrPrefix;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sLastCallOriginatingExtension;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sLastCallChargingDetails;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sLastCallPeersPbxUserName;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sLastCallPeersNumber;
        public __MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_LastCallStartTime;
        public __MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_LastCallFinishedTime;
        public int m_LastCallIsOutgoing;
        public int m_LastCallWasConnected;
        public int m_LastCallDiscReason;
        /// <summary>
        /// Unlike the signed int fields around it, this is an unsigned 32-bit value.
        /// </summary>
        public uint m_LastCallId;
        public int m_LastCallHistoryItemsArraySize;
        public int m_LastCallNumHistoryItems;
        public int m_LastCallNumHistoryItemsAvailable;
        /// <summary>
        /// ComConversionLoss marks a type library pointer that interop could not describe, so the
        /// value arrives as a raw IntPtr. The marshaler neither follows nor frees it, and reading
        /// it needs explicit Marshal calls with an element layout given elsewhere.
        /// </summary>
        [ComConversionLoss]
        public IntPtr m_LastCallCallHistoryItems;
    }

    /// <summary>
    /// With two BSTR fields and nothing else, the struct is 8 bytes in a 32-bit process and 16 in a
    /// 64-bit one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct PubCLMgrCallbackOnBusyNotifyDetails
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sPeerNumber;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sPeerName;
    }

    /// <summary>
    /// In a dual interface, declaration order sets vtable slot order for early-bound calls, so
    /// methods here must not be reordered.
    /// </summary>
    [Guid("F8E555EF-4C00-11D3-80BC-00105A653379"), ComImport, TypeLibType((TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable))]
    public interface IVideoLink
    {
        /// <summary>
        /// Both Destroy methods take the session as an IDispatch, so the argument must be an object
        /// that exposes IDispatch.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void DestroyOutgoingVideoSession([In, MarshalAs(UnmanagedType.IDispatch)] object pVal);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void DestroyIncomingVideoSession([In, MarshalAs(UnmanagedType.IDispatch)] object pVal);
    }

    /// <summary>
    /// On 64-bit with Pack=4 the fields fall at offsets 0, 4, 12 and 20, for 24 bytes; on 32-bit at
    /// 0, 4, 8 and 12, for 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct PubCLMgrChatMsg
    {
        public uint m_ulMessageId;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sMessageText;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sPeerName;
        /// <summary>
        /// The peer address is a plain 32-bit unsigned value; this struct applies no byte-order
        /// conversion.
        /// </summary>
        public uint m_dwPeerIpAddress;
    }

    /// <summary>
    /// Values run from 0 for PubCLMgrAudioModeHandset to 5 for PubCLMgrUnknownAudioMode, in
    /// declaration order.
    /// </summary>
    public enum PubCLMgrAudioMode
    {
        PubCLMgrAudioModeHandset,
        PubCLMgrAudioModeHeadset,
        PubCLMgrAudioModeHandsfree,
        PubCLMgrAudioModeOpenListening,
        PubCLMgrAudioModeRinging,
        PubCLMgrUnknownAudioMode
    }

    /// <summary>
    /// Shares m_ulMessageId, m_sPeerName and m_dwPeerIpAddress with PubCLMgrChatMsg, with the same
    /// types, but has no message text field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct PubCLMgrChatMsgAck
    {
        public uint m_ulMessageId;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_sPeerName;
        public uint m_dwPeerIpAddress;
    }

    /// <summary>
    /// This interface has only the two standard collection members, enumeration and indexed Item,
    /// and no methods that change the collection.
    /// </summary>
    [Guid("F8E55598-4C00-11D3-80BC-00105A653379"), DefaultMember("Item"), ComImport, TypeLibType((TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable))]
    public interface ILoggedInDevicesCollection : IEnumerable
    {
        [TypeLibFunc(TypeLibFuncFlags.FRestricted), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(-4)][return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Struct)]
        object Item([In, MarshalAs(UnmanagedType.Struct)] object index);
    }

    /// <summary>
    /// Besides enumeration and Item, it offers account changes, each passed an IDispatch account
    /// object or identified by a SIPUserID and SIPRealm pair.
    /// </summary>
    [Guid("F8E554DA-4C00-11D3-80BC-00105A653379"), DefaultMember("Item"), TypeLibType((TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)), ComImport]
    public interface ISIPAccountCollection : IEnumerable
    {
        [DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)][return: MarshalAs(UnmanagedType.Struct)]
        object Item([MarshalAs(UnmanagedType.Struct), In] object index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        void AddAccount([In, MarshalAs(UnmanagedType.IDispatch)] object pVal);
        /// <summary>
        /// The account to update is found by the SIPUserID and SIPRealm strings, and pVal carries
        /// the replacement as an IDispatch object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        void UpdateAccount([In, MarshalAs(UnmanagedType.BStr)] string SIPUserID, [In, MarshalAs(UnmanagedType.BStr)] string SIPRealm, [In, MarshalAs(UnmanagedType.IDispatch)] object pVal);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        void DeleteAccount([In, MarshalAs(UnmanagedType.BStr)] string SIPUserID, [In, MarshalAs(UnmanagedType.BStr)] string SIPRealm);
        /// <summary>
        /// These variants pair add with register and delete with unregister in one call; whatever
        /// they do beyond AddAccount and DeleteAccount happens on the COM side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        void AddAccountAndRegister([In, MarshalAs(UnmanagedType.IDispatch)] object pVal);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        void DeleteAccountAndUnRegister([In, MarshalAs(UnmanagedType.BStr)] string SIPUserID, [In, MarshalAs(UnmanagedType.BStr)] string SIPRealm);
    }

    /// <summary>
    /// This interface has only enumeration and the indexed Item, with no methods to add or remove
    /// entries.
    /// </summary>
    [Guid("F8E554D6-4C00-11D3-80BC-00105A653379"), DefaultMember("Item"), TypeLibType((TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)), ComImport]
    public interface ISIPProviderCollection : IEnumerable
    {
        [DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)][return: MarshalAs(UnmanagedType.Struct)]
        object Item([MarshalAs(UnmanagedType.Struct), In] object index);
    }

    /// <summary>
    /// All four methods take no arguments and return nothing, so success shows only as the absence
    /// of an exception.
    /// </summary>
    [Guid("F8E555EC-4C00-11D3-80BC-00105A653379"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), ComImport]
    public interface IVideoSession
    {
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void StartVideo();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void StopVideo();
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SuspendVideo();
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ResumeVideo();
    }

    /// <summary>
    /// The same collection pattern, plus AddItem, which takes an IDispatch object to append.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("F8E55543-4C00-11D3-80BC-00105A653379"), DefaultMember("Item"), ComImport]
    public interface INameNumberSearchResultCollection : IEnumerable
    {
        [DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Struct)]
        object Item([MarshalAs(UnmanagedType.Struct), In] object index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        void AddItem([In, MarshalAs(UnmanagedType.IDispatch)] object pVal);
    }

    /// <summary>
    /// FNonExtensible stops late-bound callers from adding members to this interface at run time;
    /// otherwise it is the read-only collection pattern.
    /// </summary>
    [TypeLibType((TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)), Guid("F8E554EE-4C00-11D3-80BC-00105A653379"), DefaultMember("Item"), ComImport]
    public interface IRedialCollection : IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted)][return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)][return: MarshalAs(UnmanagedType.Struct)]
        object Item([MarshalAs(UnmanagedType.Struct), In] object index);
    }

    /// <summary>
    /// Implicit values: TypeNone 0, Hallo 1, Bye 2, msg 3, State 4; the member names are part of
    /// the contract as they stand.
    /// </summary>
    public enum MSGTYPE
    {
        TypeNone,
        Hallo,
        Bye,
        msg,
        State
    }

    /// <summary>
    /// A ComImport class: constructing it with new asks COM to create the object registered under
    /// this Guid, and raises a COMException if no such class is registered. ClassInterfaceType.None
    /// means no class interface is generated, so callers use the listed interfaces.
    /// </summary>
    [TypeLibType((TypeLibTypeFlags.FCanCreate)), Guid("F8E55597-4C00-11D3-80BC-00105A653379"), ClassInterface(ClassInterfaceType.None), DefaultMember("Item"), ComImport]
    public class LoggedInDevicesCollectionClass : ILoggedInDevicesCollection, LoggedInDevicesCollection, IEnumerable
    {
        // Methods
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), TypeLibFunc(TypeLibFuncFlags.FRestricted), DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public virtual extern IEnumerator GetEnumerator();

        /// <summary>
        /// Extern and InternalCall, so the runtime routes the call to the wrapped COM object's Item
        /// at DispId 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object Item([MarshalAs(UnmanagedType.Struct), In] object index);
    }

    /// <summary>
    /// Implicit values: DirNone 0, Request 1, ResponseOK 2, ResponseTimeout 3.
    /// </summary>
    public enum MSGDIR
    {
        DirNone,
        Request,
        ResponseOK,
        ResponseTimeout
    }

    /// <summary>
    /// Creatable like LoggedInDevicesCollectionClass, and it also exposes AddItem from
    /// INameNumberSearchResultCollection.
    /// </summary>
    [TypeLibType((TypeLibTypeFlags.FCanCreate)), ClassInterface(ClassInterfaceType.None), Guid("F8E55545-4C00-11D3-80BC-00105A653379"), DefaultMember("Item"), ComImport]
    public class NameNumberSearchResultCollectionClass : INameNumberSearchResultCollection, NameNumberSearchResultCollection, IEnumerable
    {
        // Methods
        [TypeLibFunc(TypeLibFuncFlags.FRestricted), DispId(-4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public virtual extern IEnumerator GetEnumerator();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object Item([MarshalAs(UnmanagedType.Struct), In] object index);
        /// <summary>
        /// pVal is marshaled as IDispatch, so a COM-created item object is passed straight through
        /// to the COM collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        public virtual extern void AddItem([In, MarshalAs(UnmanagedType.IDispatch)] object pVal);
    }
}
