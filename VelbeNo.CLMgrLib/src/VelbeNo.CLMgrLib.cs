/*
 * Managed COM interop declarations for an unmanaged client line manager: coclass wrappers,
 * interfaces, event delegates and a codec enum. .NET code uses them for RTP audio playback and
 * recording, number and file collections, collaboration and chat messaging, and PBX user, group
 * and gateway administration. Every member is extern and marked InternalCall, so the runtime
 * forwards each call to the COM object. Dual and dispatch members are matched by DispId; IClPBX
 * and IClUser are IUnknown-based, so their calls go by the declaration order of their members.
 * Objects from IClPBX and IClUser come back as raw IntPtr values for a requested interface ID,
 * which callers must wrap and release themselves.
 */
namespace VelbeNo.CLMgrLib
{
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System;
    using System.Runtime.InteropServices.ComTypes;
    using System.Reflection;
    
    // TYPE: VelbeNo.CLMgrLib.ClientLineMgrQAClass
    // ONNAME: VelbeNo.CLMgrLib, ONCLASS: ClientLineMgrQAClass
    [ComImport()]
    [Guid("F8E555FB-4C00-11D3-80BC-00105A653379")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class ClientLineMgrQAClass : IClientLineMgrQA, ClientLineMgrQA
    {
        /// <summary>
        /// Starts sending the file at sFullPath as an RTP stream. bLoop is a plain int rather than
        /// a C# bool, so callers pass 0 or a nonzero value. The string goes across as a BSTR, and
        /// the runtime allocates and frees it around the call.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern void PlayToRtp([In] [MarshalAs(UnmanagedType.BStr)] string sFullPath, [In] int bLoop, [In] uint dwPause);
        
        /// <summary>
        /// Ends the stream started by PlayToRtp. It takes no arguments, so it acts on whatever
        /// playback this object currently has running.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern void StopPlayToRtp();
        
        /// <summary>
        /// Writes the incoming RTP audio to sFullPath. bAppend and bAddLocalSounds are int flags
        /// like bLoop, passed as 0 or nonzero.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern void RecordFromRtp([In] [MarshalAs(UnmanagedType.BStr)] string sFullPath, [In] int bAppend, [In] int bAddLocalSounds);
        
        /// <summary>
        /// Counterpart of RecordFromRtp for this object, taking no arguments.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern void StopRecordFromRtp();

        /// <summary>
        /// Reads the codec and encryption state of the line numbered iLineNumber into two out
        /// parameters. peLineCodec uses the ELineCodec values declared below, where eLineCodecNone
        /// is 1, so a zeroed value is not a member of the enum. pbEncrypted comes back as an int
        /// flag.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void GetMediaParams([In] int iLineNumber, [ComAliasName("VelbeNo.CLMgrLib.ELineCodec")] out ELineCodec peLineCodec, out int pbEncrypted);
    }
    
    // TYPE: VelbeNo.CLMgrLib.ClientNumberCollectionClass
    // ONNAME: VelbeNo.CLMgrLib, ONCLASS: ClientNumberCollectionClass
    [ComImport()]
    [Guid("F8E554D1-4C00-11D3-80BC-00105A653379")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [DefaultMember("Item")]
    public class ClientNumberCollectionClass : IClientNumberCollection, ClientNumberCollection, System.Collections.IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard COM new-enumerator slot. FRestricted hides it from script
        /// clients. The custom marshaler turns the returned IEnumVARIANT into a .NET IEnumerator,
        /// which is what lets foreach walk the collection.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public virtual extern System.Collections.IEnumerator GetEnumerator();

        /// <summary>
        /// DispId 0 is the COM default value member, matching the class's DefaultMember("Item"), so
        /// late-bound callers can index the object directly. Both the index and the result are
        /// VARIANTs (UnmanagedType.Struct), and the server decides which index kinds it accepts.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object Item([In] [MarshalAs(UnmanagedType.Struct)] object index);
    }
    
    // TYPE: VelbeNo.CLMgrLib.CollaborationLinkClass
    // ONNAME: VelbeNo.CLMgrLib, ONCLASS: CollaborationLinkClass
    [ComImport()]
    [Guid("4A816D68-59E3-424D-AD49-645057CD16DA")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("VelbeNo.CLMgrLib.ICollaborationLinkEvents\0\0")]
    public class CollaborationLinkClass : ICollaborationLink, CollaborationLink, ICollaborationLinkEvents_Event
    {
        /// <summary>
        /// The event is backed by the ICollaborationLinkEvents source interface named in
        /// ComSourceInterfaces. Adding a handler makes the runtime subscribe to the object's
        /// connection point, and removing the last one unsubscribes.
        /// </summary>
        public virtual extern event ICollaborationLinkEvents_OnInvitationEventHandler OnInvitation;
        /// <summary>
        /// Raised through the same connection point as OnInvitation. It stays silent unless a
        /// handler is attached.
        /// </summary>
        public virtual extern event ICollaborationLinkEvents_OnACKEventHandler OnACK;
        
        /// <summary>
        /// Sends an invitation made of three BSTR strings: tool, version and invitation text.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern void SendInvitation([In] [MarshalAs(UnmanagedType.BStr)] string bstrTool, [In] [MarshalAs(UnmanagedType.BStr)] string bstrVersion, [In] [MarshalAs(UnmanagedType.BStr)] string bstrInvitation);
        
        /// <summary>
        /// Answers a collaboration message with the same three strings as SendInvitation, plus a
        /// COLLABORATIONMSGTYPE value that selects the kind of acknowledgment.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern void SendACK([In] [ComAliasName("VelbeNo.CLMgrLib.COLLABORATIONMSGTYPE")] COLLABORATIONMSGTYPE cmt, [In] [MarshalAs(UnmanagedType.BStr)] string bstrTool, [In] [MarshalAs(UnmanagedType.BStr)] string bstrVersion, [In] [MarshalAs(UnmanagedType.BStr)] string bstrInvitation);
    }
    
    // TYPE: VelbeNo.CLMgrLib.ELineCodec
    public enum ELineCodec
    {
        
        // NAME: eLineCodecNone
        eLineCodecNone = 1,
        
        // NAME: eLineCodecG711a
        eLineCodecG711a = 2,
        
        // NAME: eLineCodecG711u
        eLineCodecG711u = 3,
        
        // NAME: eLineCodecG722
        eLineCodecG722 = 4,
        
        // NAME: eLineCodecG729
        eLineCodecG729 = 5,
    }
    
    // TYPE: VelbeNo.CLMgrLib.FileEntryCollectionClass
    // ONNAME: VelbeNo.CLMgrLib, ONCLASS: FileEntryCollectionClass
    [ComImport()]
    [Guid("F8E55530-4C00-11D3-80BC-00105A653379")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [DefaultMember("Item")]
    public class FileEntryCollectionClass : IFileEntryCollection, FileEntryCollection, System.Collections.IEnumerable
    {
        /// <summary>
        /// Same enumeration contract as ClientNumberCollectionClass: DispId -4, hidden from
        /// scripts, IEnumVARIANT converted to IEnumerator for foreach.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public virtual extern System.Collections.IEnumerator GetEnumerator();

        /// <summary>
        /// Default indexed accessor at DispId 0, taking a VARIANT index and returning a VARIANT.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object Item([In] [MarshalAs(UnmanagedType.Struct)] object index);
    }
    
    // TYPE: VelbeNo.CLMgrLib.ICallerCollection
    // ONNAME: VelbeNo.CLMgrLib, ONCLASS: ICallerCollection
    [ComImport()]
    [TypeLibType((TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable))]
    [DefaultMember("Item")]
    [Guid("F8E554EA-4C00-11D3-80BC-00105A653379")]
    public interface ICallerCollection : System.Collections.IEnumerable
    {
        /// <summary>
        /// The new modifier hides IEnumerable.GetEnumerator so that this declaration, with its
        /// DispId and custom marshaler, is the one bound to the COM slot.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();

        /// <summary>
        /// Element lookup at DispId 0; DefaultMember("Item") makes it the default member for late
        /// binding.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Item([In] [MarshalAs(UnmanagedType.Struct)] object index);
    }
    
    // TYPE: VelbeNo.CLMgrLib.IChatClient
    // ONNAME: VelbeNo.CLMgrLib, ONCLASS: IChatClient
    [ComImport()]
    [TypeLibType((TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable))]
    [Guid("F8E55588-4C00-11D3-80BC-00105A653379")]
    public interface IChatClient
    {
        
        /// <summary>
        /// Returns a dispatch object for a message of the given MSGTYPE. The result is an
        /// IDispatch, so it is usable late-bound from script as well as from .NET.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateMsg([In] [ComAliasName("VelbeNo.CLMgrLib.MSGTYPE")] MSGTYPE val);
        
        /// <summary>
        /// Takes the message as an IDispatch, so the argument must be a COM-visible object.
        /// CreateMsg returns an object of that form.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void SendMsg([In] [MarshalAs(UnmanagedType.IDispatch)] object pDisp);
        
        /// <summary>
        /// Returns the received message as an IDispatch object.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object RecvMsg();
    }
    
    // TYPE: VelbeNo.CLMgrLib.IChatClientEvents
    // ONNAME: VelbeNo.CLMgrLib, ONCLASS: IChatClientEvents
    [ComImport()]
    [TypeLibType((TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable))]
    [Guid("F8E55589-4C00-11D3-80BC-00105A653379")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IChatClientEvents
    {
        
        /// <summary>
        /// Dispatch-only event with no arguments, so a handler learns only that the event fired.
        /// The IChatClientEvents_MsgEventEventHandler delegate below mirrors this signature.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void MsgEvent();
    }
    
    // TYPE: VelbeNo.CLMgrLib.IChatClientEvents_MsgEventEventHandler
    [ComVisible(false)]
    public delegate void IChatClientEvents_MsgEventEventHandler();
    
    // TYPE: VelbeNo.CLMgrLib.IChatClientList
    // ONNAME: VelbeNo.CLMgrLib, ONCLASS: IChatClientList
    [ComImport()]
    [TypeLibType((TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable))]
    [Guid("F8E55586-4C00-11D3-80BC-00105A653379")]
    public interface IChatClientList
    {
        
        /// <summary>
        /// Adds an entry from an int Id and a BSTR name and returns it as a dispatch object.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Add([In] int Id, [In] [MarshalAs(UnmanagedType.BStr)] string Name);
        
        /// <summary>
        /// Takes the entry as an IDispatch object rather than by Id.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void Remove([In] [MarshalAs(UnmanagedType.IDispatch)] object pDisp);
        
        /// <summary>
        /// Like Add but keyed by both userId and SiteID. Its DispId is 5, and clients bound late
        /// use that number, not the position in this interface.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object AddEx([In] int userId, [In] int SiteID, [In] [MarshalAs(UnmanagedType.BStr)] string Name);
    }
    
    // TYPE: VelbeNo.CLMgrLib.IChatClientListEvents
    // ONNAME: VelbeNo.CLMgrLib, ONCLASS: IChatClientListEvents
    [ComImport()]
    [TypeLibType((TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable))]
    [Guid("F8E55587-4C00-11D3-80BC-00105A653379")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IChatClientListEvents
    {
        
        /// <summary>
        /// Carries the MSGTYPE and the message object to the sink. Its handler delegate,
        /// IChatClientListEvents_MsgEventEventHandler, has the same two parameters.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void MsgEvent([In] [ComAliasName("VelbeNo.CLMgrLib.MSGTYPE")] MSGTYPE Type, [In] [MarshalAs(UnmanagedType.IDispatch)] object pDisp);
    }
    
    // TYPE: VelbeNo.CLMgrLib.IChatClientListEvents_MsgEventEventHandler
    [ComVisible(false)]
    public delegate void IChatClientListEvents_MsgEventEventHandler([In] [ComAliasName("VelbeNo.CLMgrLib.MSGTYPE")] MSGTYPE Type, [In] [MarshalAs(UnmanagedType.IDispatch)] object pDisp);
    
    // TYPE: VelbeNo.CLMgrLib.IClCallHistCollectionDisp
    // ONNAME: VelbeNo.CLMgrLib, ONCLASS: IClCallHistCollectionDisp
    [ComImport()]
    [TypeLibType((TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable))]
    [DefaultMember("Item")]
    [Guid("F8E553E2-4C00-11D3-80BC-00105A653379")]
    public interface IClCallHistCollectionDisp : System.Collections.IEnumerable
    {
        /// <summary>
        /// Redeclares GetEnumerator with new so COM enumeration goes through DispId -4 and the
        /// EnumeratorToEnumVariantMarshaler.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
        
        /// <summary>
        /// Default member at DispId 0 with VARIANT index and result, the same contract as the other
        /// collections in this library.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Item([In] [MarshalAs(UnmanagedType.Struct)] object index);
    }
    
    // TYPE: VelbeNo.CLMgrLib.IClPBX
    // ONNAME: VelbeNo.CLMgrLib, ONCLASS: IClPBX
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("F8E55286-4C00-11D3-80BC-00105A653379")]
    public interface IClPBX
    {
        
        /// <summary>
        /// Compares the four server and script version numbers and reports the result in bMatch as
        /// an int flag. Because IClPBX is IUnknown-only, reordering its members would shift every
        /// later call to the wrong slot. A failing HRESULT surfaces as an exception.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void VerifyServerVersion([In] uint ServerVerMajor, [In] uint ServerVerMinor, [In] uint ServerScriptVerMajor, [In] uint ServerScriptVerMinor, out int bMatch);
        
        /// <summary>
        /// Copies the PBX attributes into a SClPBXAttributes value the caller receives.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetAttributes([ComAliasName("VelbeNo.CLMgrLib.SClPBXAttributes")] out SClPBXAttributes pAttr);
        
        /// <summary>
        /// Passes the struct by reference, so the server gets a pointer to the caller's copy rather
        /// than a duplicate on the stack.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetAttributes([In] [ComAliasName("VelbeNo.CLMgrLib.SClPBXAttributes")] ref SClPBXAttributes attr);
        
        /// <summary>
        /// Shows the pattern shared by the Get...Enumerator and Get/Create members: riid names the
        /// interface wanted, and the out IntPtr receives a raw pointer to it. By COM convention the
        /// caller owns one reference, wraps it with Marshal.GetObjectForIUnknown or a similar call,
        /// and releases it.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetUserEnumerator([In] ref System.Guid riid, out System.IntPtr ppIEnumUser);
        
        /// <summary>
        /// Looks up a user by numeric userId and returns the interface named by riid, for example
        /// IClUser, as a raw pointer.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetUser([In] uint userId, [In] ref System.Guid riid, out System.IntPtr ppIClUser);
        
        /// <summary>
        /// Returns a new user object as a raw pointer to the interface named by riid.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void CreateUser([In] ref System.Guid riid, out System.IntPtr ppIClUser);
        
        /// <summary>
        /// Removes the user with that userId. An error HRESULT from the server becomes an
        /// exception.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void DeleteUser([In] uint userId);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetGroupEnumerator([In] ref System.Guid riid, out System.IntPtr ppIEnumGroup);
        
        /// <summary>
        /// Group counterpart of GetUser, keyed by groupId.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetGroup([In] uint groupId, [In] ref System.Guid riid, out System.IntPtr ppIClGroup);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void CreateGroup([In] ref System.Guid riid, out System.IntPtr ppIClGroup);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void DeleteGroup([In] uint groupId);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetGatewayEnumerator([In] ref System.Guid riid, out System.IntPtr ppIEnumGateway);
        
        /// <summary>
        /// Fetches a gateway by numeric id. GetGatewayByH323Alias below finds one by its H.323
        /// alias string instead.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetGateway([In] uint gatewayId, [In] ref System.Guid riid, out System.IntPtr ppIClGateway);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetGatewayByH323Alias([In] [MarshalAs(UnmanagedType.BStr)] string bstrH323Alias, [In] ref System.Guid riid, out System.IntPtr ppIClGateway);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void CreateGateway([In] ref System.Guid riid, out System.IntPtr ppIClGateway);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void DeleteGateway([In] uint gatewayId);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetPhoneBookEnumerator([In] ref System.Guid riid, out System.IntPtr ppIEnumPPB);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetAdminSD([In] uint SDMaxLen, out byte sd, out uint pSDLen);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetAdminSD([In] uint SDLen, [In] ref byte sd);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetStatusInterface([In] ref System.Guid riid, out System.IntPtr ppIStatus);
        
        /// <summary>
        /// Receives a BSTR. The marshaler copies it into a managed string and frees the unmanaged
        /// buffer.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetFreeExtension([Out] [MarshalAs(UnmanagedType.BStr)] out string pszExtension);
        
        /// <summary>
        /// Has no return value; the server reports a problem only through a failing HRESULT, which
        /// the runtime raises as an exception.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void VerifyExtension([In] [MarshalAs(UnmanagedType.BStr)] string szExtension);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetFreeMSNEnumerator([In] ref System.Guid riid, out System.IntPtr ppIFreeMSNEnum);
        
        /// <summary>
        /// Forces the user with that id to log off. ForceLogOffGateway does the same for a gateway.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void ForceLogOffUser([In] uint userId);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetLCREnumerator([In] ref System.Guid riid, out System.IntPtr ppIEnumLCR);
        
        /// <summary>
        /// Checks the account name and reports through the HRESULT only, like VerifyExtension.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void VerifyNTAccount([In] [MarshalAs(UnmanagedType.BStr)] string szUser);
        
        /// <summary>
        /// bEnable is an int flag, passed as 0 or nonzero. LoadLCR takes its bLoad argument the
        /// same way.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void EnableLCR([In] int bEnable);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void ForceLogOffGateway([In] uint gatewayId);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetFileVersionEnumerator([In] ref System.Guid riid, out System.IntPtr ppIEnumFileVersion);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void LoadLCR([In] int bLoad);
    }
    
    // TYPE: VelbeNo.CLMgrLib.IClUser
    // ONNAME: VelbeNo.CLMgrLib, ONCLASS: IClUser
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("F8E55282-4C00-11D3-80BC-00105A653379")]
    [ComConversionLoss()]
    public interface IClUser
    {
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetAttributes([Out] [ComAliasName("VelbeNo.CLMgrLib.SClUserAttributes")] System.IntPtr ppAttr);
        
        /// <summary>
        /// Sends the SClUserAttributes struct by reference.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetAttributes([In] [ComAliasName("VelbeNo.CLMgrLib.SClUserAttributes")] ref SClUserAttributes attr);
        
        /// <summary>
        /// Uses the same riid plus raw IntPtr pattern as IClPBX, so the returned pointer must be
        /// wrapped and released by the caller.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetPhoneCBEnumerator([In] ref System.Guid riid, out System.IntPtr ppIEnumCPCB);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetPhoneCallEnumerator([In] ref System.Guid riid, out System.IntPtr ppIEnumCPC);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetRedialListEnumerator([In] ref System.Guid riid, out System.IntPtr ppIEnumCR);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetExtensionEnumerator([In] ref System.Guid riid, out System.IntPtr ppIEnumExt);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetMSNEnumerator([In] ref System.Guid riid, out System.IntPtr ppIEnumMSN);
        
        /// <summary>
        /// Clears this user's phone callback list. The two Delete...List methods that follow clear
        /// the call list and the redial list.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void DeletePhoneCBList();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void DeletePhoneCallList();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void DeleteRedialList();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetPhoneBook([In] ref System.Guid riid, out System.IntPtr ppIClPB);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetSituations([In] ref System.Guid riid, out System.IntPtr ppIClUS);
        
        /// <summary>
        /// Removes one callback request by index. The valid range is set by the server.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void DeleteCallbackRequest([In] uint idxToDelete);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetConfigBuffer([In] uint Maxlen, [Out] out byte pBuf, out uint pLenReturned, out uint pLenNeeded);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetConfigBuffer([In] uint len, [In] ref byte pBuf);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetExtensions([In] ref System.Guid riid, out System.IntPtr ppIClExt);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetMSNs([In] ref System.Guid riid, out System.IntPtr ppIClMSNs);
        
        /// <summary>
        /// celt is both the requested count and, via SizeParamIndex 0, the length the marshaler
        /// gives grpIds. pceltFetched says how many entries were actually filled. Example: with
        /// celt 8 and pceltFetched 3, only grpIds[0] to grpIds[2] hold group ids.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetGroupMembership([In] uint celt, [Out] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] uint[] grpIds, out uint pceltFetched);
    }
}
