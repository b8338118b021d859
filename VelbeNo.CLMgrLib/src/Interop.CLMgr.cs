/*
 * Declares a COM wrapper class, so managed code can create one COM object with new and call it
 * like an ordinary .NET type. Every method is extern with a body the runtime supplies, so each
 * call goes straight to the COM object with no C# logic in between, and all calls on one instance
 * act on that single object and whatever state it keeps. Strings travel as BSTRs, object-typed
 * values as VARIANT or IDispatch, and flags as plain ints. Events from three outgoing interfaces
 * reach managed handlers through COM connection points. The declarations impose no order of calls.
 */
namespace VelbeNo.CLMgrLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport with the Guid makes new ClientLineMgrClass() ask COM to create the object
    /// registered under that CLSID; if no such class is registered, the new expression throws a
    /// COMException. The wrapper holds the COM reference until it is collected or released with
    /// Marshal.ReleaseComObject. ComSourceInterfaces names three outgoing interfaces, separated by
    /// null characters and ended by a double null. ClassInterface None means no class interface is
    /// generated, so callers work through the listed interfaces. TypeLibType 0x0002 is the
    /// FCanCreate flag, which marks the class as creatable.
    /// </summary>
    [ComImport]
    [ComSourceInterfaces("VelbeNo.CLMgrLib.IClientLineMgrEventsDisp\0VelbeNo.CLMgrLib.IClientPresenceInformationEvents\0VelbeNo.CLMgrLib.IClientLineMgrEventsPub\0\0")]
    [Guid("F8E552F8-4C00-11D3-80BC-00105A653379")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(0x0002)]
    public class ClientLineMgrClass : IClientLineMgrDisp, ClientLineMgr, IClientLineMgrEventsDisp_Event, IClientLineMgr2, IClientLineMgrEx, IClientLineMgrEx2, IClientLineMgrEx3, IClientLineMgrEx4, IClientLineMgrEx5, IClientLineMgrEx6, IClientLineMgrEx7, IClientLineMgrEx8, IClientLineMgrEx9, IClientLineMgrEx10, IClientLineMgrEx11, IClientLineMgrEx12, IClientLineMgrEx13, IClientLineMgrEx14, IClientLineMgrPub, IClientLineMgrPub2, IClientLineMgrPub3, IClientLineMgrPub4, IClientLineMgrPub5, IClientLineMgrPub6, IClientLineMgrPub7, IClientLineMgrPub8, IClientLineMgrPub9, IClientPresenceInformation, IClientPresenceInformationEvents_Event, IClientLineMgrEventsPub_Event
    {
        /// <summary>
        /// Adding the first handler makes the runtime find the COM object's connection point for
        /// this source interface and advise a sink, and removing the last handler unadvises it. The
        /// event is extern, so it has no managed backing field and the subscription lives in the
        /// runtime's sink for this instance.
        /// </summary>
        public virtual extern event IClientLineMgrEventsDisp_DispOnLineMgrNotificationEventHandler DispOnLineMgrNotification;
        /// <summary>
        /// Comes from the second source interface named in ComSourceInterfaces, so subscribing here
        /// advises a connection point separate from the two line-manager notification events.
        /// </summary>
        public virtual extern event IClientPresenceInformationEvents_OnSubscribedUserPresenceStateChangedEventHandler OnSubscribedUserPresenceStateChanged;
        /// <summary>
        /// Comes from the third source interface, so it is advised separately from
        /// DispOnLineMgrNotification. Subscribing to both sets up two independent sinks, and a
        /// handler on one does not replace a handler on the other.
        /// </summary>
        public virtual extern event IClientLineMgrEventsPub_PubOnLineMgrNotificationEventHandler PubOnLineMgrNotification;
        
        /// <summary>
        /// DispId 1 is the number a late-bound IDispatch caller uses to reach this method, and
        /// early-bound calls from C# ignore it. No PreserveSig is applied, so a failing HRESULT is
        /// thrown as an exception and the int result is the method's return value, not a status
        /// code.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int DispInit([MarshalAs(UnmanagedType.BStr), In] string ServerName);
        
        /// <summary>
        /// Returns an int, while DispReleaseUser takes an int userId and ReleaseUser further down
        /// takes a uint. Moving a value between the two families therefore needs a cast: an
        /// unchecked cast turns -1 into 4294967295.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int DispRegisterUser([MarshalAs(UnmanagedType.BStr), In] string UserName);
        
        /// <summary>
        /// Returns nothing, so failure can only show up as an exception raised from a failing
        /// HRESULT.
        /// </summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispReleaseUser([In] int userId);
        
        /// <summary>
        /// The count goes over by value with no range check in the declaration, so zero or a
        /// negative number reaches the COM object unchanged, and any rejection comes back as an
        /// exception. SetLineCount and PubSetNumberOfLines further down take the same kind of int.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int DispSetNumberOfLines([In] int NumberOfLines);
        
        /// <summary>
        /// The result arrives as an IDispatch pointer typed as object. Casting it to a line
        /// interface triggers a QueryInterface, or it can be invoked late-bound through dynamic; a
        /// null pointer from the server arrives as null.
        /// </summary>
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object DispGetLine([In] int iLineNumber);
        
        /// <summary>
        /// Takes a line index, whereas DispSelectLine two members down takes the line object
        /// itself; both return an int value rather than a status.
        /// </summary>
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int DispSelectLineNumber([In] int iLineNumber);
        
        /// <summary>
        /// Because the parameter is marshalled as IDispatch, passing a managed object that is not
        /// already a COM reference makes the runtime wrap it in a COM-callable wrapper, which only
        /// works for objects that can expose IDispatch.
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int DispSelectLine([MarshalAs(UnmanagedType.IDispatch), In] object pIClientLine);
        
        /// <summary>
        /// Pairs with DispSwitchToLine in the same number-versus-object way as DispSelectLineNumber
        /// and DispSelectLine, with DispIds 11 and 12 following 8 and 10.
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int DispSwitchToLineNumber([In] int iLineNumber);
        
        /// <summary>
        /// The IDispatch marshalling rule described for DispSelectLine applies to this parameter as
        /// well.
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int DispSwitchToLine([MarshalAs(UnmanagedType.IDispatch), In] object pIClientLine);
        
        /// <summary>
        /// The handle and thread id are signed 32-bit ints here, while RegisterMessageTarget
        /// further down takes uint for both. A value above int.MaxValue needs an unchecked cast to
        /// fit: 0x80000000 becomes -2147483648.
        /// </summary>
        [DispId(15)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispRegisterMessageTarget([In] int hWnd, [In] int dwThreadId);
        
        /// <summary>
        /// Takes the same int pair as DispRegisterMessageTarget. Its DispId, 16, directly follows
        /// that method's 15.
        /// </summary>
        [DispId(16)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispUnRegisterMessageTarget([In] int hWnd, [In] int dwThreadId);
        
        /// <summary>
        /// Takes the same int LineNumber as PickupGroupNotificationCall and
        /// PubPickupGroupNotificationCall further down, but only this one carries a DispId.
        /// </summary>
        [DispId(17)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispPickupGroupNotificationCall([In] int LineNumber);
        
        /// <summary>
        /// The BSTR result is copied into a managed string and the unmanaged BSTR is freed by the
        /// marshaller, so the caller owns no native memory. A null BSTR arrives as null.
        /// </summary>
        [DispId(27)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string DispGetExtension([In] int iIndex);
        
        /// <summary>
        /// Shares the int iIndex parameter with DispSpeedDialNumber and DispSpeedDialState.
        /// PubGetNumberOfSpeedDials further down reports an int count that can bound the index.
        /// </summary>
        [DispId(29)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string DispSpeedDialName([In] int iIndex);
        
        /// <summary>
        /// Returns a fresh managed string on each call, so repeated calls for the same index
        /// allocate separate strings.
        /// </summary>
        [DispId(30)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string DispSpeedDialNumber([In] int iIndex);
        
        /// <summary>
        /// Returns the state as a bare int with no enum type attached, so interpreting the value is
        /// left entirely to the caller.
        /// </summary>
        [DispId(31)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int DispSpeedDialState([In] int iIndex);
        
        /// <summary>
        /// The void form of the dial family. DispSimpleDialEx returns a uint, DispSimpleDialEx2
        /// adds a line number, and DispSimpleDialEx3 further adds a processing flag and a name.
        /// </summary>
        [DispId(32)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispSimpleDial([MarshalAs(UnmanagedType.BStr), In] string dialstring);
        
        /// <summary>
        /// The number goes in as a BSTR and the result comes back as one. ResolveNumber and
        /// PubResolveNumber further down do the same through an out parameter instead of a return
        /// value.
        /// </summary>
        [DispId(33)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string DispResolveNumber([MarshalAs(UnmanagedType.BStr), In] string Number);
        
        /// <summary>
        /// Style is an unsigned value passed through untouched. Its meaning is set by the COM
        /// server, not by this declaration.
        /// </summary>
        [DispId(34)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string DispConvertNumber([In] uint Style, [MarshalAs(UnmanagedType.BStr), In] string NumberFrom);
        
        /// <summary>
        /// Same input as DispSimpleDial, but returns a uint. DispIds jump from 34 to 40 here, since
        /// ids need not be contiguous.
        /// </summary>
        [DispId(40)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern uint DispSimpleDialEx([MarshalAs(UnmanagedType.BStr), In] string dialstring);
        
        /// <summary>
        /// Adds a second BSTR server name to DispInit's single one. InitEx and PubInitEx further
        /// down take the same two names.
        /// </summary>
        [DispId(41)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int DispInitEx([MarshalAs(UnmanagedType.BStr), In] string ServerName, [MarshalAs(UnmanagedType.BStr), In] string BackupServerName);
        
        /// <summary>
        /// The conference line number is a plain int with no range check in the declaration.
        /// </summary>
        [DispId(48)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispCreateConference([In] int iConferenceLine);
        
        /// <summary>
        /// bCreateConference is an int flag rather than a bool, so callers pass a numeric value
        /// such as 0 or 1 directly.
        /// </summary>
        [DispId(49)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispJoinAllToConference([In] int bCreateConference);
        
        /// <summary>
        /// Counterpart of JoinLineToConference and PubJoinLineToConference further down, with the
        /// same int parameter.
        /// </summary>
        [DispId(53)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispJoinLineToConference([In] int iLine);
        
        /// <summary>
        /// bPlayLoop is an int flag and iLoopInterval a signed int. The declaration leaves interval
        /// units and the handling of negative values to the server.
        /// </summary>
        [DispId(54)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispPlaySoundFile([MarshalAs(UnmanagedType.BStr), In] string sFileName, [In] int bPlayLoop, [In] int iLoopInterval);
        
        /// <summary>
        /// Takes no arguments, so it addresses whatever playback the COM object currently tracks
        /// for this instance.
        /// </summary>
        [DispId(55)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispStopPlaySoundFile();
        
        /// <summary>
        /// dwPause is unsigned, so a negative int argument would need an unchecked cast: -1 becomes
        /// 4294967295.
        /// </summary>
        [DispId(56)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispPlayToRtp([MarshalAs(UnmanagedType.BStr), In] string sFullPath, [In] int bLoop, [In] uint dwPause);
        
        [DispId(57)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispStopPlayToRtp();
        
        /// <summary>
        /// The two trailing ints are flags passed by value. The path is a BSTR handed over as is,
        /// with no check in the declaration.
        /// </summary>
        [DispId(58)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispRecordFromRtp([MarshalAs(UnmanagedType.BStr), In] string sFullPath, [In] int bAppend, [In] int bAddLocalSounds);
        
        [DispId(59)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispStopRecordFromRtp();
        
        /// <summary>
        /// iHookDeviceId lacks the [In] attribute that bNewHookState has, but a by-value int is
        /// only ever marshalled inward, so both behave the same. PubExternalHookStateChanged
        /// further down marks both as [In].
        /// </summary>
        [DispId(60)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispExternalHookStateChanged([In] int bNewHookState, int iHookDeviceId);
        
        /// <summary>
        /// Both identifiers are unsigned 32-bit values. DispSkinGetActionAreaState takes the same
        /// pair and returns the state, which SkinSetActionAreaState sets further down.
        /// </summary>
        [DispId(61)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispSkinPhoneCommand([In] uint dwCommandId, [In] uint dwButtonId);
        
        /// <summary>
        /// Returns the state directly as a uint, while PubSkinGetActionAreaState further down hands
        /// the same kind of value back through an out parameter.
        /// </summary>
        [DispId(62)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern uint DispSkinGetActionAreaState([In] uint dwCommandId, [In] uint dwButtonId);
        
        /// <summary>
        /// Pairs with SkinSetInfoDetail further down, which writes a string under the same kind of
        /// uint index.
        /// </summary>
        [DispId(63)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string DispSkinGetInfoDetail([In] uint dwDetailIndex);
        
        /// <summary>
        /// The three values travel as unsigned 32-bit ints, so pointer-sized message parameters
        /// must be narrowed to 32 bits before the call.
        /// </summary>
        [DispId(64)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispPostMessage([In] uint message, [In] uint wParam, [In] uint lParam);
        
        /// <summary>
        /// Pairs with DispRejectCallbackOnBusyNotification, which takes no arguments, while this
        /// one needs the int line number.
        /// </summary>
        [DispId(67)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispPickupCallbackOnBusyNotification([In] int LineNumber);
        
        [DispId(68)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispRejectCallbackOnBusyNotification();
        
        /// <summary>
        /// Adds the int LineNumber to DispSimpleDialEx and still returns a uint.
        /// </summary>
        [DispId(69)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern uint DispSimpleDialEx2([MarshalAs(UnmanagedType.BStr), In] string dialstring, [In] int LineNumber);
        
        /// <summary>
        /// Both peer values go over as separate BSTRs, and null strings are passed as null BSTRs.
        /// </summary>
        [DispId(70)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispRequestCallbackOnBusy([MarshalAs(UnmanagedType.BStr), In] string PeerNumber, [MarshalAs(UnmanagedType.BStr), In] string PeerName);
        
        [DispId(71)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispVoicemailRemoteInquiry();
        
        /// <summary>
        /// Returns a uint reader id of the same type that DispReadChatMessage and
        /// DispUnRegisterChatMessageReader take as dwReaderID.
        /// </summary>
        [DispId(72)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern uint DispRegisterChatMessageReader();
        
        /// <summary>
        /// Takes the message as four loose fields, while SendChatMessage further down takes a
        /// single CLMgrChatMsg struct.
        /// </summary>
        [DispId(73)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispSendChatMessage([In] uint ulMessageId, [MarshalAs(UnmanagedType.BStr), In] string sMessageText, [MarshalAs(UnmanagedType.BStr), In] string sPeerName, [In] uint dwPeerIpAddress);
        
        /// <summary>
        /// Returns the message as an IDispatch object, whereas ReadChatMessage further down fills a
        /// CLMgrChatMsg struct through an out parameter.
        /// </summary>
        [DispId(74)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object DispReadChatMessage([In] uint dwReaderID);
        
        /// <summary>
        /// Loose-field form of AcknowledgeChatMessage further down, which takes a CLMgrChatMsgAck
        /// struct instead.
        /// </summary>
        [DispId(75)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispAcknowledgeChatMessage([In] uint ulMessageId, [MarshalAs(UnmanagedType.BStr), In] string sPeerName, [In] uint dwPeerIpAddress);
        
        /// <summary>
        /// Takes the uint reader id produced by DispRegisterChatMessageReader.
        /// </summary>
        [DispId(76)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispUnRegisterChatMessageReader([In] uint dwReaderID);
        
        /// <summary>
        /// Extends DispSimpleDialEx2 with an int processing flag and a BSTR name, and keeps the
        /// uint result.
        /// </summary>
        [DispId(77)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern uint DispSimpleDialEx3([MarshalAs(UnmanagedType.BStr), In] string dialstring, [In] int LineNumber, [In] int bProcessNumber, [MarshalAs(UnmanagedType.BStr), In] string Name);
        
        /// <summary>
        /// The first member with a DispId but no Disp prefix; ids 78 to 83 run in order through
        /// PlaySoundFileDxCDS. Scope and Category are plain ints here, whereas PlaySoundFile
        /// further down takes an SClDataLocations enum.
        /// </summary>
        [DispId(78)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PlaySoundFileCDS([MarshalAs(UnmanagedType.BStr), In] string FileName, [In] int Scope, [In] int Category, [In] int bPlayLoop, [In] int iLoopInterval, [In] uint dwVolume);
        
        /// <summary>
        /// IsPrivate and IsHidden are int flags passed by value, next to the same int Scope and
        /// Category pair as PlaySoundFileCDS.
        /// </summary>
        [DispId(79)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RecordSoundFileCDS([MarshalAs(UnmanagedType.BStr), In] string FileName, [In] int Scope, [In] int Category, [In] int IsPrivate, [In] int IsHidden);
        
        /// <summary>
        /// Same shape as DispPlayToRtp, with the int scope and category pair inserted after the
        /// file name.
        /// </summary>
        [DispId(80)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PlayToRtpCDS([MarshalAs(UnmanagedType.BStr), In] string sFileName, [In] int eScope, [In] int eCategory, [In] int bLoop, [In] uint dwPause);
        
        /// <summary>
        /// Same shape as DispRecordFromRtp, with the scope, category, private and hidden values
        /// inserted before the append and local-sound flags.
        /// </summary>
        [DispId(81)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RecordFromRtpCDS([MarshalAs(UnmanagedType.BStr), In] string sFullPath, [In] int eScope, [In] int eCategory, [In] int IsPrivate, [In] int IsHidden, [In] int bAppend, [In] int bAddLocalSounds);
        
        /// <summary>
        /// Carries all nine values that PlaySoundFileDxEx takes, plus the scope and category pair,
        /// so a position, a percent flag and a device index all travel as plain ints.
        /// </summary>
        [DispId(82)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PlaySoundFileDxExCDS([MarshalAs(UnmanagedType.BStr), In] string sFileName, [In] int eScope, [In] int eCategory, [In] int bPlayLoop, [In] int iLoopInterval, [In] int iPosition, [In] int bPercent, [In] int bPauseImmediately, [In] int iDevice);
        
        /// <summary>
        /// The shorter form of PlaySoundFileDxExCDS, without position, pause and device.
        /// </summary>
        [DispId(83)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PlaySoundFileDxCDS([MarshalAs(UnmanagedType.BStr), In] string sFileName, [In] int eScope, [In] int eCategory, [In] int bPlayLoop, [In] int iLoopInterval);
        
        /// <summary>
        /// Overloaded by the RegisterUserEx further down. C# chooses by argument list: this one
        /// carries DispId 84 and returns names through a BSTR out parameter, while the other
        /// returns an IClUser interface and a numeric user id.
        /// </summary>
        [DispId(84)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RegisterUserEx([MarshalAs(UnmanagedType.BStr), In] string ServerName, [MarshalAs(UnmanagedType.BStr), In] string BackupServerName, [MarshalAs(UnmanagedType.BStr), In] string PbxUserName, [MarshalAs(UnmanagedType.BStr), In] string Password, [In] int iAuthenticationMode, [In] int bCtiMaster, [MarshalAs(UnmanagedType.BStr)] out string Usernames);
        
        /// <summary>
        /// The parameterless counterpart of the RegisterUserEx above.
        /// </summary>
        [DispId(85)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ReleaseUserEx();
        
        /// <summary>
        /// Both strings are passed as separate BSTRs in the order old then new.
        /// </summary>
        [DispId(86)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ChangePbxPassword([MarshalAs(UnmanagedType.BStr), In] string OldPassword, [MarshalAs(UnmanagedType.BStr), In] string NewPassword);
        
        /// <summary>
        /// Returns the id as a string of the kind DispDeleteMediastreamingLink takes.
        /// PubCreateMediastreamingLink further down delivers the same through an out parameter.
        /// </summary>
        [DispId(87)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string DispCreateMediastreamingLink();
        
        [DispId(88)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispDeleteMediastreamingLink([MarshalAs(UnmanagedType.BStr), In] string MsLinkId);
        
        /// <summary>
        /// bEnable is an int flag, and the device URI is a separate BSTR passed alongside it.
        /// </summary>
        [DispId(89)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispSetDialerMode([In] int bEnable, [MarshalAs(UnmanagedType.BStr), In] string SLoggedInDeviceUri);
        
        /// <summary>
        /// The DateTime out parameters are marshalled as COM DATE values and converted by OLE
        /// Automation date rules, so a zero DATE arrives as the OLE Automation epoch rather than
        /// DateTime.MinValue. The int return is separate from the two int state values.
        /// </summary>
        [DispId(91)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int FreeBusy([MarshalAs(UnmanagedType.BStr), In] string Name, out int pCurrentState, out System.DateTime pCurrentStateTill, out int pNextState, out System.DateTime pNextStateTill);
        
        /// <summary>
        /// Four of the parameters are outputs and ShowDetails, the last one, is the only other
        /// input, so call sites must use out for the middle four.
        /// </summary>
        [DispId(92)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int ResolveRecipient([MarshalAs(UnmanagedType.BStr), In] string searchString, [MarshalAs(UnmanagedType.BStr)] out string resolvedName, [MarshalAs(UnmanagedType.BStr)] out string resolvedEMailAddress, out int IsResolved, out int IsExchangeUser, [In] int ShowDetails);
        
        /// <summary>
        /// Recipient, subject and body are independent BSTRs. CreateTaskRequest and CreateEMail
        /// take the identical three-string shape.
        /// </summary>
        [DispId(93)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int CreateMeetingRequest([MarshalAs(UnmanagedType.BStr), In] string recipient, [MarshalAs(UnmanagedType.BStr), In] string Subject, [MarshalAs(UnmanagedType.BStr), In] string Body);
        
        [DispId(94)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int OpenCalendar([MarshalAs(UnmanagedType.BStr), In] string recipient);
        
        [DispId(95)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int CreateTaskRequest([MarshalAs(UnmanagedType.BStr), In] string recipient, [MarshalAs(UnmanagedType.BStr), In] string Subject, [MarshalAs(UnmanagedType.BStr), In] string Body);
        
        [DispId(96)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int CreateEMail([MarshalAs(UnmanagedType.BStr), In] string recipient, [MarshalAs(UnmanagedType.BStr), In] string Subject, [MarshalAs(UnmanagedType.BStr), In] string Body);
        
        /// <summary>
        /// Reports through an out int rather than a return value, so a call reads
        /// CalendarAddInSupported(out int supported).
        /// </summary>
        [DispId(97)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CalendarAddInSupported(out int bSupported);
        
        [DispId(98)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void IsOfficeRunning(out int pbRunning);
        
        /// <summary>
        /// Combines a DATE-marshalled DateTime output with int and BSTR outputs. The int return is
        /// separate from pIsPrivate and pType.
        /// </summary>
        [DispId(99)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int HasAppointment([MarshalAs(UnmanagedType.BStr), In] string Name, out System.DateTime pEndTime, out int pIsPrivate, out int pType, [MarshalAs(UnmanagedType.BStr)] out string pSubject);
        
        /// <summary>
        /// Marked SpecialName and named like a property setter, with DispId 0x75, which is 117, and
        /// no matching getter in this class. C# still sees it as an ordinary method that takes two
        /// arguments.
        /// </summary>
        [DispId(0x75)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void set_DispStartRecording([MarshalAs(UnmanagedType.BStr), In] string sDev, [In] int p1);
        
        /// <summary>
        /// Shares DispId 0x79, which is 121, with set_DispVolume below. A COM property's get and
        /// put accessors use one id, and iMode acts as the index into that property.
        /// </summary>
        [DispId(0x79)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int get_DispVolume([In] int iMode);
        
        /// <summary>
        /// Same DispId as get_DispVolume. The trailing pVal is the value written, and iMode selects
        /// the same indexed slot the getter reads.
        /// </summary>
        [DispId(0x79)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void set_DispVolume([In] int iMode, [In] int pVal);
        
        /// <summary>
        /// DispId 0x7a, which is 122. This getter has no setter in the class.
        /// </summary>
        [DispId(0x7a)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int get_DispCaptureVolume([In] int iMode);
        
        /// <summary>
        /// UnmanagedType.Struct marshals the object as a VARIANT, so the runtime converts the
        /// result by its type: a SAFEARRAY becomes a managed array and an empty VARIANT becomes
        /// null.
        /// </summary>
        [DispId(0x87)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetContactDataPlugIns([MarshalAs(UnmanagedType.Struct)] out object pVal);
        
        /// <summary>
        /// The contact comes back as a VARIANT-converted object, and the two BSTR ids select it.
        /// </summary>
        [DispId(0x88)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetContactByID([MarshalAs(UnmanagedType.BStr), In] string bstrPluginID, [MarshalAs(UnmanagedType.BStr), In] string bstrPluginContactID, [MarshalAs(UnmanagedType.Struct)] out object pVal);
        
        /// <summary>
        /// Returns the count through an out uint, while SearchContacts below takes the same two
        /// inputs and returns the results as a VARIANT object.
        /// </summary>
        [DispId(0x89)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetSearchResultCount([MarshalAs(UnmanagedType.BStr), In] string bstrContactPluginID, [MarshalAs(UnmanagedType.BStr), In] string bstrSearchString, out uint pVal);
        
        [DispId(0x8a)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SearchContacts([MarshalAs(UnmanagedType.BStr), In] string bstrContactPluginID, [MarshalAs(UnmanagedType.BStr), In] string bstrSearchString, [MarshalAs(UnmanagedType.Struct)] out object pVal);
        
        /// <summary>
        /// uiIndex is unsigned and bUseCache is an int flag. SetNameKey further down writes a
        /// VARIANT under the same kind of uint index.
        /// </summary>
        [DispId(0x8c)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetNameKey([In] uint uiIndex, [In] int bUseCache, [MarshalAs(UnmanagedType.Struct)] out object pVal);
        
        /// <summary>
        /// Named like a getter but not marked SpecialName, and its DispId 0x8d, which is 141,
        /// differs from put_DispCtiSettings' 0x8e, which is 142, unlike the shared id of the
        /// DispVolume pair. It returns eight values, all through out parameters.
        /// </summary>
        [DispId(0x8d)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void get_DispCtiSettings([MarshalAs(UnmanagedType.BStr)] out string szControlledNumber, out int bEnableDeliveryTo3pcc, out int bUseAsSystemPhone, out int bUse3pccAllowed, out int bUseAutopairing, out int ePubCLMgrCtiSlaveTypes, out int bHasFeatureVelvodexCTIPlus, out int bHasFeatureVelvodexCTI);
        
        /// <summary>
        /// Takes only three of the eight values that get_DispCtiSettings returns: the controlled
        /// number, the 3pcc delivery flag and the autopairing flag.
        /// </summary>
        [DispId(0x8e)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void put_DispCtiSettings([MarshalAs(UnmanagedType.BStr), In] string szControlledNumber, [In] int bEnableDeliveryTo3pcc, [In] int bUseAutopairing);
        
        [DispId(0x8f)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SaveCtiSettings();
        
        /// <summary>
        /// val is marshalled inward as a VARIANT, so any managed value convertible to a VARIANT is
        /// accepted and converted before the call.
        /// </summary>
        [DispId(0x95)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetNameKey([In] uint uiIndex, [In] int bApplyChanges, [MarshalAs(UnmanagedType.Struct), In] object val);
        
        /// <summary>
        /// DispId 150 is written in decimal between hex ids 0x95, which is 149, and 0x97, which is
        /// 151. The five numbers come back as separate BSTR outputs.
        /// </summary>
        [DispId(150)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void get_DispNumberHistory([MarshalAs(UnmanagedType.BStr), In] string Name, [MarshalAs(UnmanagedType.BStr)] out string szFirstNumber, [MarshalAs(UnmanagedType.BStr)] out string szSecondNumber, [MarshalAs(UnmanagedType.BStr)] out string szThirdNumber, [MarshalAs(UnmanagedType.BStr)] out string szFourthNumber, [MarshalAs(UnmanagedType.BStr)] out string szFifthNumber);
        
        /// <summary>
        /// Takes a name and a new value as two BSTRs. get_DispNumberHistory above reads back five
        /// numbers for a name.
        /// </summary>
        [DispId(0x97)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void AddNumberToHistory([MarshalAs(UnmanagedType.BStr), In] string Name, [MarshalAs(UnmanagedType.BStr), In] string newVal);
        
        /// <summary>
        /// Extends FreeBusy with a contact id and a plugin id, and keeps the same four outputs and
        /// the same DATE-to-DateTime conversion.
        /// </summary>
        [DispId(0x98)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetFreeBusyInfo([MarshalAs(UnmanagedType.BStr), In] string bstrName, [MarshalAs(UnmanagedType.BStr), In] string bstrContactId, [MarshalAs(UnmanagedType.BStr), In] string bstrPluginID, out int pCurrentState, out System.DateTime pCurrentStateTill, out int pNextState, out System.DateTime pNextStateTill);
        
        /// <summary>
        /// The by-id variant of ResolveRecipient. It drops the ShowDetails input, and its last flag
        /// is pIsRealUser.
        /// </summary>
        [DispId(0x99)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int ResolveRecipientById([MarshalAs(UnmanagedType.BStr), In] string bstrContactId, [MarshalAs(UnmanagedType.BStr), In] string bstrPluginID, [MarshalAs(UnmanagedType.BStr)] out string pResolvedName, [MarshalAs(UnmanagedType.BStr)] out string pResolvedEMailAddress, out int pIsResolved, out int pIsRealUser);
        
        /// <summary>
        /// Three separate int flags choose where to search, and the collection comes back as an
        /// IDispatch object. FulltextSearchInContacts further down takes a single number flag.
        /// </summary>
        [DispId(0x9a)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int FulltextSearchInContactsEx([MarshalAs(UnmanagedType.BStr), In] string bstrSearchText, [In] int bSearchInPhonebook, [In] int bSearchInPlugins, [In] int bSearchInNumbers, [MarshalAs(UnmanagedType.IDispatch)] out object ppSearchResultCollection);
        
        /// <summary>
        /// ComAliasName records the type-library alias of the output type. The validation result
        /// comes back only through the out parameter.
        /// </summary>
        [DispId(0x9b)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ValidateCtiSettings([MarshalAs(UnmanagedType.BStr), In] string controlledNumber, [ComAliasName("VelbeNo.CLMgrLib.PubCLMgrCtiValidation")] out PubCLMgrCtiValidation ctiValidation);
        
        /// <summary>
        /// The by-id counterpart of ShowContact further down, adding a contact id and a plugin id
        /// and returning an int.
        /// </summary>
        [DispId(0x9c)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int ShowContactEx([MarshalAs(UnmanagedType.BStr), In] string bstrContactId, [MarshalAs(UnmanagedType.BStr), In] string bstrPluginID, [MarshalAs(UnmanagedType.BStr), In] string bstrName, [MarshalAs(UnmanagedType.BStr), In] string bstrNumber, [In] int bCreateIfNotExists);
        
        /// <summary>
        /// Same inputs and outputs as the RegisterUserEx with DispId 84, plus a trailing VARIANT of
        /// status names.
        /// </summary>
        [DispId(0x9d)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RegisterUserEx4UC([MarshalAs(UnmanagedType.BStr), In] string ServerName, [MarshalAs(UnmanagedType.BStr), In] string BackupServerName, [MarshalAs(UnmanagedType.BStr), In] string PbxUserName, [MarshalAs(UnmanagedType.BStr), In] string Password, [In] int iAuthenticationMode, [In] int bCtiMaster, [MarshalAs(UnmanagedType.BStr)] out string Usernames, [MarshalAs(UnmanagedType.Struct), In] object vStatusNames);
        
        /// <summary>
        /// pvThumbprint is a VARIANT passed by reference with In and Out, so the caller's value is
        /// sent and whatever the server stores there is copied back into the same variable. The
        /// other twelve parameters match RegisterUserEx4UC after the leading configuration values
        /// and public server names.
        /// </summary>
        [DispId(160)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RegisterUserConnector4UC([In] int iConnectorConfig, [In] int iCertificateConfig, [MarshalAs(UnmanagedType.BStr), In] string PublicServerName, [MarshalAs(UnmanagedType.BStr), In] string PublicBackupServerName, [MarshalAs(UnmanagedType.Struct), In, Out] ref object pvThumbprint, [MarshalAs(UnmanagedType.BStr), In] string ServerName, [MarshalAs(UnmanagedType.BStr), In] string BackupServerName, [MarshalAs(UnmanagedType.BStr), In] string PbxUserName, [MarshalAs(UnmanagedType.BStr), In] string Password, [In] int iAuthenticationMode, [In] int bCtiMaster, [MarshalAs(UnmanagedType.BStr)] out string Usernames, [MarshalAs(UnmanagedType.Struct), In] object vStatusNames);
        
        /// <summary>
        /// Returns a thumbprint VARIANT of the same shape as the ref pvThumbprint in
        /// RegisterUserConnector4UC.
        /// </summary>
        [DispId(0xa1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetCertificateThumbprint([MarshalAs(UnmanagedType.Struct)] out object pvThumbprint);
        
        [DispId(0xa3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SendClientRegisterRequest([In] int iRegisteringEntity);
        
        /// <summary>
        /// Both lists come back as VARIANT-converted objects, typically arrays when the server
        /// returns SAFEARRAYs.
        /// </summary>
        [DispId(0xa6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CstaPhonePairingList([MarshalAs(UnmanagedType.Struct)] out object pListName, [MarshalAs(UnmanagedType.Struct)] out object pValListId);
        
        [DispId(0xa7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void StopCstaSession();
        
        [DispId(0xa8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SaveCstaPairing([MarshalAs(UnmanagedType.BStr), In] string deviceId);
        
        [DispId(0xa9)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void StopCstaMonitor();
        
        /// <summary>
        /// Returns an int rather than a bool, so callers compare the result against zero.
        /// </summary>
        [DispId(170)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int IsCstaMonitorStarted();
        
        [DispId(0xab)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void StartCstaMonitor([MarshalAs(UnmanagedType.BStr), In] string deviceId);
        
        /// <summary>
        /// Returns an int, whereas StopCstaSession takes no arguments and returns nothing.
        /// </summary>
        [DispId(0xad)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int StartCstaSession();
        
        /// <summary>
        /// The BSTR returned here is the same kind of string that SaveCstaPairing and
        /// StartCstaMonitor take as deviceId.
        /// </summary>
        [DispId(0xae)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetCstaPairing();
        
        [DispId(0xb1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SaveCtiPairing([MarshalAs(UnmanagedType.BStr), In] string deviceId);
        
        /// <summary>
        /// From this member on, none of the declarations carries a DispId. The PBX comes back as an
        /// interface reference through an out parameter, so each Init call yields a fresh wrapper
        /// variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Init([MarshalAs(UnmanagedType.BStr), In] string ServerName, [MarshalAs(UnmanagedType.Interface)] out IClPBX ppIClPbx);
        
        /// <summary>
        /// Returns two separate interface references through out parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ReInit([MarshalAs(UnmanagedType.Interface)] out IClPBX ppIClPbx, [MarshalAs(UnmanagedType.Interface)] out IClUser ppIClUser);
        
        /// <summary>
        /// The line manager type comes back only through an out enum parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetLineManagerType([ComAliasName("VelbeNo.CLMgrLib.SClLineManagerType")] out SClLineManagerType pLineManagerType);
        
        /// <summary>
        /// Reports an int count that bounds the iTapiLine index GetTapiLineInfo takes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetTapiLineCount(out int piTapiLineCount);
        
        /// <summary>
        /// Returns the name as a BSTR and the id as a uint, both through out parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetTapiLineInfo([In] int iTapiLine, [MarshalAs(UnmanagedType.BStr)] out string psTapiLineName, out uint pTapiLineId);
        
        /// <summary>
        /// timeout is unsigned, so a negative int needs an unchecked cast: -1 becomes 4294967295.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RegisterServiceWatchdog([In] uint timeout);
        
        /// <summary>
        /// The count for the iMsnNo index used by GetTapiMSN.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetTapiMSNCount(out int piTapiMsnCount);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetTapiMSN([In] int iMsnNo, [MarshalAs(UnmanagedType.BStr)] out string psTapiMsn);
        
        /// <summary>
        /// pMaxUsers is In and Out, so the caller's value is sent and replaced by the server's
        /// value on return. pNumReturned is a separate output, and the user id comes back as a uint
        /// rather than an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RegisterUser([MarshalAs(UnmanagedType.BStr), In] string PbxUserName, [MarshalAs(UnmanagedType.Interface)] out IClUser ppIClUser, out uint pulUserId, [In, Out] ref uint pMaxUsers, [MarshalAs(UnmanagedType.BStr)] out string pszPBXUser, out uint pNumReturned);
        
        /// <summary>
        /// Like RegisterUser, but takes two extra BSTRs and has no in/out count.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RegisterSecondaryUser([MarshalAs(UnmanagedType.BStr), In] string PbxUserName, [MarshalAs(UnmanagedType.BStr), In] string NtUserName, [MarshalAs(UnmanagedType.BStr), In] string NtPassword, [MarshalAs(UnmanagedType.Interface)] out IClUser ppIClUser, out uint pulUserId);
        
        /// <summary>
        /// Takes the uint id that RegisterUser and RegisterSecondaryUser return as pulUserId.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ReleaseUser([In] uint ulUserId);
        
        /// <summary>
        /// The count is delivered through an out int, unlike PubGetNumberOfLines, which uses the
        /// same shape under another name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetLineCount(out int piLineCount);
        
        /// <summary>
        /// The line comes back as an IClientLine2 interface reference. PubGetLine further down
        /// returns an IClientLinePub instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetLine([In] int iLineNumber, [MarshalAs(UnmanagedType.Interface)] out IClientLine2 ppIClientLine);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetAllLines([In] int iSizeOfArray, [MarshalAs(UnmanagedType.Interface)] out IClientLine2 ppIClientLines);
        
        /// <summary>
        /// bAutoHookOff has no [In] attribute, but as a by-value int it is only marshalled inward.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SelectLine([MarshalAs(UnmanagedType.Interface), In] IClientLine2 pIClientLine, int bAutoHookOff);
        
        /// <summary>
        /// Selects by number and takes the same bAutoHookOff int as SelectLine.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SelectLineByNumber([In] int LineNumber, int bAutoHookOff);
        
        /// <summary>
        /// Returns both the line interface and its number through out parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetSelectedLine([MarshalAs(UnmanagedType.Interface)] out IClientLine2 ppIClientLine, out int piLineNumber);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetStates([In] int iSizeOfArray, [ComAliasName("VelbeNo.CLMgrLib.CLMgrLineStates")] out CLMgrLineStates piStates);
        
        /// <summary>
        /// Unsigned form of DispRegisterMessageTarget; callers holding the int form must cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RegisterMessageTarget([In] uint hWnd, [In] uint dwThreadId);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void UnRegisterMessageTarget([In] uint hWnd, [In] uint dwThreadId);
        
        /// <summary>
        /// The capabilities come back only through the out struct parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetCapabilites([ComAliasName("VelbeNo.CLMgrLib.CLMgrCapabilities")] out CLMgrCapabilities pCapabilities);
        
        /// <summary>
        /// Unlike DispPlaySoundFile, takes an SClDataLocations enum plus a uint volume.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PlaySoundFile([ComAliasName("VelbeNo.CLMgrLib.SClDataLocations"), In] SClDataLocations Location, [MarshalAs(UnmanagedType.BStr), In] string sFileName, [In] int bPlayLoop, [In] int iLoopInterval, [In] uint dwVolume);
        
        /// <summary>
        /// dwVolume is unsigned, and bSaveToConfiguration is an int flag.
        /// SetWaveEndpointRingingLevel below has the same two-value shape.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetWaveEndpointLevel([In] uint dwVolume, [In] int bSaveToConfiguration);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetWaveEndpointRingingLevel([In] uint dwVolume, [In] int bSaveToConfiguration);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void StopPlaySoundFile();
        
        /// <summary>
        /// Takes the same SClDataLocations enum as PlaySoundFile, with no loop or volume values.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RecordSoundFile([ComAliasName("VelbeNo.CLMgrLib.SClDataLocations"), In] SClDataLocations Location, [MarshalAs(UnmanagedType.BStr), In] string sFileName);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void StopRecordSoundFile();

        /// <summary>
        /// The version comes back through an out struct, so no return value is involved.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetVersion([ComAliasName("VelbeNo.CLMgrLib.CLMGRVERSIONINFO")] out CLMGRVERSIONINFO pdvi);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ReloadLocalSettings();
        
        /// <summary>
        /// Both values are int flags. GetWaveDevicesStates below reports the same pair through out
        /// parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SwitchWaveDevices([In] int EnableMicro, [In] int EnableSpeaker);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetWaveDevicesStates(out int MicroEnabled, out int SpeakerEnabled);
        
        /// <summary>
        /// Returns nothing and has no out parameter, so the only observable outcome is whether the
        /// call completes or throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void IsServerUp();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void EnableNotificationSounds([In] int bEnable);
        
        /// <summary>
        /// bEnable is an int flag rather than a bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetHandleHookEvents([In] int bEnable);
        
        /// <summary>
        /// Details come back through an out struct. GetGroupNotificationDetailsEx further down uses
        /// an extended struct type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetGroupNotificationDetails([ComAliasName("VelbeNo.CLMgrLib.CLMgrGroupNotificationDetails")] out CLMgrGroupNotificationDetails pDetails);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PickupGroupNotificationCall([In] int LineNumber);
        
        /// <summary>
        /// iSizeOfArray is passed by value next to a single out struct. GetNamekeyState below reads
        /// one entry by its int index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetNamekeyStates([In] int iSizeOfArray, [ComAliasName("VelbeNo.CLMgrLib.CLMgrNameKeyStates")] out CLMgrNameKeyStates piStates);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetNamekeyState([In] int iNameKey, [ComAliasName("VelbeNo.CLMgrLib.CLMgrNameKeyStates")] out CLMgrNameKeyStates piState);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SendClientShutDownRequest();
        
        /// <summary>
        /// pMaxDevices is sent in and overwritten on return, and pNumReturned is reported
        /// separately from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetAvailableWaveDevices([In, Out] ref uint pMaxDevices, [ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescription")] out CLMgrSoundDeviceDescription pSoundDevices, out uint pNumReturned);
        
        /// <summary>
        /// Both devices come back as separate out structs of the same type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetDefaultWaveDevices([ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescription")] out CLMgrSoundDeviceDescription pPlayerDevice, [ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescription")] out CLMgrSoundDeviceDescription pRecorderDevice);
        
        /// <summary>
        /// Two int flags. GetSelectedSpeakers below reads back the same pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SelectSpeakers([In] int OpenListening, [In] int Handsfree);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetSelectedSpeakers(out int OpenListening, out int Handsfree);
        
        /// <summary>
        /// A void form of the line count setter, with no return value to check.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetLineCount([In] int iLineCount);
        
        /// <summary>
        /// Takes an int named reserved, as does RestoreMixerSettings below.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SaveMixerSettings([In] int iReserved);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RestoreMixerSettings([In] int iReserved);
        
        /// <summary>
        /// Same data as DispResolveNumber, but the name comes back through a BSTR out parameter
        /// instead of a return value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ResolveNumber([MarshalAs(UnmanagedType.BStr), In] string Number, [MarshalAs(UnmanagedType.BStr)] out string pName);
        
        /// <summary>
        /// The out-parameter form of DispConvertNumber, with the same uint Style.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ConvertNumber([In] uint Style, [MarshalAs(UnmanagedType.BStr), In] string NumberFrom, [MarshalAs(UnmanagedType.BStr)] out string pNumberTo);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ReloadPersonalPhonebook();
        
        /// <summary>
        /// Combines InitEx-style server names with an out IClPBX like Init.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void InitEx([MarshalAs(UnmanagedType.BStr), In] string ServerName, [MarshalAs(UnmanagedType.BStr), In] string BackupServerName, [MarshalAs(UnmanagedType.Interface)] out IClPBX ppIClPbx);
        
        /// <summary>
        /// Four outputs: two BSTR server names and two int flags.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetServerFromAutoDetection([MarshalAs(UnmanagedType.BStr)] out string psServer, [MarshalAs(UnmanagedType.BStr)] out string psBackupServer, out int pbAutoDetectionEnabled, out int pbServerAvailable);
        
        /// <summary>
        /// Both values come back as BSTR out parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetLogonInfo([MarshalAs(UnmanagedType.BStr)] out string psServer, [MarshalAs(UnmanagedType.BStr)] out string psUser);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CreateConference([In] int iConferenceLine);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void JoinAllToConference([In] int bCreateConference);
        
        /// <summary>
        /// Reports through an out int, so callers compare it against zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ConferenceRunning(out int pbConferenceRunning);
        
        /// <summary>
        /// Returns both the line interface and its number, like GetSelectedLine.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetConferenceLine([MarshalAs(UnmanagedType.Interface)] out IClientLine2 ppIClientLine, out int piLineNumber);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void JoinLineToConference([In] int iLine);
        
        /// <summary>
        /// The setter for the values DispSkinGetActionAreaState reads, with the new state as a
        /// third uint.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SkinSetActionAreaState([In] uint dwCommandId, [In] uint dwButtonId, [In] uint dwActionAreaState);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SkinSetInfoDetail([In] uint dwDetailIndex, [MarshalAs(UnmanagedType.BStr), In] string InfoDetail);
        
        /// <summary>
        /// pMaxCallbackListItems travels in and out like pMaxDevices in GetAvailableWaveDevices,
        /// with pNumReturned reported separately.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetCallbackList([In, Out] ref uint pMaxCallbackListItems, [ComAliasName("VelbeNo.CLMgrLib.CLMgrCallbackListItem")] out CLMgrCallbackListItem pCallbackList, out uint pNumReturned);
        
        /// <summary>
        /// Takes two uint ids, while DeleteCallbackList below takes none.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeleteCallbackListItem([In] uint CallbackRequestId, [In] uint CallbackOnBusyId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeleteCallbackList();
        /// <summary>
        /// The details come back through an out struct. PubGetCallbackOnBusyNotifyDetails further
        /// down uses a Pub struct type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetCallbackOnBusyNotifyDetails([ComAliasName("VelbeNo.CLMgrLib.CLMgrCallbackOnBusyNotifyDetails")] out CLMgrCallbackOnBusyNotifyDetails pDetails);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PickupCallbackOnBusyNotification([In] int LineNumber);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RejectCallbackOnBusyNotification();
        /// <summary>
        /// Unlike DispSimpleDial, takes a line number and returns nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SimpleDial([MarshalAs(UnmanagedType.BStr), In] string dialstring, [In] int LineNumber);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RequestCallbackOnBusy([MarshalAs(UnmanagedType.BStr), In] string PeerNumber, [MarshalAs(UnmanagedType.BStr), In] string PeerName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void VoicemailRemoteInquiry();
        /// <summary>
        /// Starts with a uint peer value. Cancel, Accept, Reject and Release take no arguments, and
        /// GetCtiPairingState reports a uint state.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void StartCtiPairing([In] uint dwPeerIP);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CancelCtiPairing();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void AcceptCtiPairing();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RejectCtiPairing();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ReleaseCtiPairing();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetCtiPairingState(out uint pulState);
        /// <summary>
        /// Returns two uint values and a BSTR name, all through out parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetCtiPairing(out uint pdwOwnIP, out uint pdwPeerIP, [MarshalAs(UnmanagedType.BStr)] out string pPeerName);
        /// <summary>
        /// Overload of the DispId 84 RegisterUserEx: this one adds the bCtiMaster flag to
        /// RegisterUser's parameters, and C# picks it when an out IClUser argument is supplied.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RegisterUserEx([MarshalAs(UnmanagedType.BStr), In] string PbxUserName, [In] int bCtiMaster, [MarshalAs(UnmanagedType.Interface)] out IClUser ppIClUser, out uint pulUserId, [In, Out] ref uint pMaxUsers, [MarshalAs(UnmanagedType.BStr)] out string pszPBXUser, out uint pNumReturned);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void UnInit();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void WantSkinActionAreaStates(out int pbWantsActionAreaStates);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void WantSkinInfoDetails(out int pbWantsInfoDetails);
        /// <summary>
        /// The out-parameter form of DispRegisterChatMessageReader.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RegisterChatMessageReader(out uint dwReaderID);
        /// <summary>
        /// Takes the message as one struct, which the marshaller copies into native layout for the
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SendChatMessage([ComAliasName("VelbeNo.CLMgrLib.CLMgrChatMsg"), In] CLMgrChatMsg ChatMessage);
        /// <summary>
        /// Fills the struct through an out parameter, unlike DispReadChatMessage, which returns
        /// IDispatch.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ReadChatMessage([In] uint dwReaderID, [ComAliasName("VelbeNo.CLMgrLib.CLMgrChatMsg")] out CLMgrChatMsg pChatMessage);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void AcknowledgeChatMessage([ComAliasName("VelbeNo.CLMgrLib.CLMgrChatMsgAck"), In] CLMgrChatMsgAck ChatMessageAcknowledge);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void UnRegisterChatMessageReader([In] uint dwReaderID);
        /// <summary>
        /// Extended form of GetGroupNotificationDetails. GetNotificationCallOnNamekey below returns
        /// the same struct type for a given name key.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetGroupNotificationDetailsEx([ComAliasName("VelbeNo.CLMgrLib.CLMgrGroupNotificationDetailsEx")] out CLMgrGroupNotificationDetailsEx pDetails);
        /// <summary>
        /// Adds a uint call reference to PickupGroupNotificationCall's line number.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PickupGroupNotificationCallEx([In] int LineNumber, [In] uint CallRefNum);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetNotificationCallOnNamekey([In] int iNameKey, [ComAliasName("VelbeNo.CLMgrLib.CLMgrGroupNotificationDetailsEx")] out CLMgrGroupNotificationDetailsEx pDetails);
        /// <summary>
        /// Takes a name key index and a line number, both as ints.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PickupNotificationCallFromNamekey([In] int iNameKey, [In] int LineNumber);
        /// <summary>
        /// Absolute int setter. IncrementVolume and DecrementVolume below step without arguments,
        /// and GetVolume reads the value back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetVolume([In] int iVolume);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetVolume(out int piVolume);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void IncrementVolume();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DecrementVolume();
        /// <summary>
        /// Same int shape as SetVolume. GetMicLevel below reads it back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetMicLevel([In] int iVolume);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetMicLevel(out int piVolume);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetAudioMode(out int piAudioMode);
        /// <summary>
        /// Same in/out count pattern as GetAvailableWaveDevices, but fills the Ex description
        /// struct.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetAvailableWaveDevicesEx([In, Out] ref uint pMaxDevices, [ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescriptionEx")] out CLMgrSoundDeviceDescriptionEx pSoundDevices, out uint pNumReturned);
        /// <summary>
        /// The three structs are passed by reference with [In] only, so no copy-back to the caller
        /// is requested. The trailing two ints are flags.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void UseWaveDevices([ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescriptionEx"), In] ref CLMgrSoundDeviceDescriptionEx pVoiceDevice, [ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescriptionEx"), In] ref CLMgrSoundDeviceDescriptionEx pHandsFreeDevice, [ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescriptionEx"), In] ref CLMgrSoundDeviceDescriptionEx pRingingDevice, [In] int bConfigure, [In] int bPnPEnable);
        /// <summary>
        /// Returns the three Ex structs that UseWaveDevices takes, in the same voice, hands-free
        /// and ringing order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetUsedWaveDevices([ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescriptionEx")] out CLMgrSoundDeviceDescriptionEx pVoiceDevice, [ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescriptionEx")] out CLMgrSoundDeviceDescriptionEx pHandsFreeDevice, [ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescriptionEx")] out CLMgrSoundDeviceDescriptionEx pRingingDevice);
        /// <summary>
        /// Reports three int flags through out parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void IsAudioConfigured(out int pbConfigured, out int pbIsPnPDevice, out int pbPnPDevicePresent);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void StartAudioPnP([In] int bForcePnPDevice);
        /// <summary>
        /// Setter matching GetAudioMode above, taking an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetAudioMode([In] int iAudioMode);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetMicAdjustMode([In] int bEnable);
        /// <summary>
        /// Same three values as DispPlaySoundFile, without a DispId.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PlaySoundFileDx([MarshalAs(UnmanagedType.BStr), In] string sFileName, [In] int bPlayLoop, [In] int iLoopInterval);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void StopPlaySoundFileDx();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CheckSoundFileDx([MarshalAs(UnmanagedType.BStr), In] string sFileName);
        /// <summary>
        /// Returns an int module id through an out parameter, the same int type that TraceLine
        /// takes as iTraceModule.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void AddTraceModule([MarshalAs(UnmanagedType.BStr), In] string sTraceModule, out int piTraceModule);
        /// <summary>
        /// ulThisPointer and ulConnectionId are signed ints despite their names, so larger values
        /// must be narrowed to 32 bits.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void TraceLine([In] int iTraceModule, [In] int iTraceLevel, [In] int ulThisPointer, [In] int ulConnectionId, [MarshalAs(UnmanagedType.BStr), In] string sTraceLine);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetConfigBuffer([In] uint Maxlen, out byte pBuf, out uint pLenNeeded);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void JournalAddInSupported(out int bSupported);
        /// <summary>
        /// StartDate goes in as a DateTime and is converted to an OLE Automation DATE for the call.
        /// lDuration is a plain int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CreateJournalEntry([MarshalAs(UnmanagedType.BStr), In] string Subject, [MarshalAs(UnmanagedType.BStr), In] string Body, [In] int lDuration, [MarshalAs(UnmanagedType.BStr), In] string sCharging, [In] System.DateTime StartDate, [In] int bPopUp);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ContactAddInSupported(out int bSupported);
        /// <summary>
        /// The name-and-number form. ShowContactEx above uses a contact id and a plugin id and
        /// returns an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ShowContact([MarshalAs(UnmanagedType.BStr), In] string Number, [MarshalAs(UnmanagedType.BStr), In] string Name, [In] int bCreateIfNotExists, [In] int bPopUp);
        /// <summary>
        /// Seven ints follow the file name. PausePlaySoundFileDxEx through
        /// SkipPositionPlaySoundFileDxEx below then act on the playback without naming the file
        /// again.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PlaySoundFileDxEx([MarshalAs(UnmanagedType.BStr), In] string sFileName, [In] int bPlayLoop, [In] int iLoopInterval, [In] int iPosition, [In] int bPercent, [In] int bPauseImmediately, [In] int iDevice);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PausePlaySoundFileDxEx();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ContinuePlaySoundFileDxEx();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void StopPlaySoundFileDxEx();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RewindPlaySoundFileDxEx();
        /// <summary>
        /// Duration, position and percent come back as three ints through out parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetPositionPlaySoundFileDxEx(out int piDuration, out int piPosition, out int piPercent);
        /// <summary>
        /// bPercent selects whether iPosition is read as a percent, matching the same pair in
        /// PlaySoundFileDxEx.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetPositionPlaySoundFileDxEx([In] int iPosition, [In] int bPercent);
        /// <summary>
        /// iDelta is signed, so it can carry a skip in either direction.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SkipPositionPlaySoundFileDxEx([In] int iDelta);
        /// <summary>
        /// Two int outputs: a mode and a day count.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetTrialMode(out int pTrialMode, out int pDaysLeft);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FulltextSearchAddInSupported(out int bSupported);
        /// <summary>
        /// Returns the collection as IDispatch, like FulltextSearchInContactsEx, but takes a single
        /// number flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FulltextSearchInContacts([MarshalAs(UnmanagedType.BStr), In] string bstrSearchText, [In] int bEnableSearchInNumbers, [MarshalAs(UnmanagedType.IDispatch)] out object ppSearchResultCollection);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void NeedsCoreAudioApiConfig(out int bNeedsConfig);
        /// <summary>
        /// Two size values are each passed by value next to a single out struct.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetNamekeyStatesEx([In] int iSizeOfArray, [ComAliasName("VelbeNo.CLMgrLib.CLMgrNameKeyStates")] out CLMgrNameKeyStates piStates, [In] int iSizeOfIdArray, [ComAliasName("VelbeNo.CLMgrLib.CLMgrQualifiedEntityID")] out CLMgrQualifiedEntityID pEntityIDs);
        /// <summary>
        /// Extends GetNamekeyState with an out entity id struct.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetNamekeyStateEx([In] int iNameKey, [ComAliasName("VelbeNo.CLMgrLib.CLMgrNameKeyStates")] out CLMgrNameKeyStates piState, [ComAliasName("VelbeNo.CLMgrLib.CLMgrQualifiedEntityID")] out CLMgrQualifiedEntityID pEntityID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void StopRingingSound();
        /// <summary>
        /// Begins the Pub family, which reports results through out parameters and returns void,
        /// unlike the int-returning Disp forms.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubInit([MarshalAs(UnmanagedType.BStr), In] string ServerName);
        /// <summary>
        /// Delivers the id through an out int, where DispRegisterUser returns it. PubReleaseUser
        /// takes the same int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubRegisterUser([MarshalAs(UnmanagedType.BStr), In] string UserName, out int pUserId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubReleaseUser([In] int userId);
        /// <summary>
        /// Getter matching PubSetNumberOfLines below.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetNumberOfLines(out int pNumberOfLines);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSetNumberOfLines([In] int NumberOfLines);
        /// <summary>
        /// Returns an IClientLinePub, which PubSelectLine and PubSwitchToLine below take as input.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetLine([In] int iLineNumber, [MarshalAs(UnmanagedType.Interface)] out IClientLinePub ppIClientLinePub);
        /// <summary>
        /// Reports the selected index through an out int, which PubSelectLineNumber below can take
        /// back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetSelectedLineNumber(out int piLineNumber);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSelectLineNumber([In] int iLineNumber);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetSelectedLine([MarshalAs(UnmanagedType.Interface)] out IClientLinePub ppIClientLine);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSelectLine([MarshalAs(UnmanagedType.Interface), In] IClientLinePub pIClientLine);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSwitchToLineNumber([In] int iLineNumber);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSwitchToLine([MarshalAs(UnmanagedType.Interface), In] IClientLinePub pIClientLine);
        /// <summary>
        /// Int flag getter matching PubSetMicroEnabled. The speaker pair below has the same shape.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetMicroEnabled(out int pbEnabled);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSetMicroEnabled([In] int bEnabled);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetSpeakerEnabled(out int pbEnabled);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSetSpeakerEnabled([In] int bEnabled);
        /// <summary>
        /// Uses signed ints like DispRegisterMessageTarget, not the uint form.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubRegisterMessageTarget([In] int hWnd, [In] int dwThreadId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubUnRegisterMessageTarget([In] int hWnd, [In] int dwThreadId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubPickupGroupNotificationCall([In] int LineNumber);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetGroupNotificationDetails([ComAliasName("VelbeNo.CLMgrLib.PubCLMgrGroupNotificationDetails")] out PubCLMgrGroupNotificationDetails pDetails);
        /// <summary>
        /// Unlike IsServerUp, reports the result through an out int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubIsServerUp(out int pIsServerUp);
        /// <summary>
        /// Count for the iIndex value PubGetExtension takes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetNumberOfExtensions(out int pNumberOfExtensions);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetExtension([In] int iIndex, [MarshalAs(UnmanagedType.BStr)] out string pExtension);
        /// <summary>
        /// Count for the iIndex value the PubGetSpeedDial methods take.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetNumberOfSpeedDials(out int pNumberOfSpeedDials);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetSpeedDialName([In] int iIndex, [MarshalAs(UnmanagedType.BStr)] out string pName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetSpeedDialNumber([In] int iIndex, [MarshalAs(UnmanagedType.BStr)] out string pNumber);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetSpeedDialState([In] int iIndex, out int pState);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSimpleDial([MarshalAs(UnmanagedType.BStr), In] string dialstring);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubResolveNumber([MarshalAs(UnmanagedType.BStr), In] string Number, [MarshalAs(UnmanagedType.BStr)] out string pName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubConvertNumber([In] uint Style, [MarshalAs(UnmanagedType.BStr), In] string NumberFrom, [MarshalAs(UnmanagedType.BStr)] out string pNumberTo);
        /// <summary>
        /// Five BSTR outputs, all returned together in one call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetDialParams([MarshalAs(UnmanagedType.BStr)] out string pCountryCode, [MarshalAs(UnmanagedType.BStr)] out string pAreaCode, [MarshalAs(UnmanagedType.BStr)] out string pPublicAccessPrefix, [MarshalAs(UnmanagedType.BStr)] out string pLongDistanceCallPrefix, [MarshalAs(UnmanagedType.BStr)] out string pInternationCallPrefix);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubInitEx([MarshalAs(UnmanagedType.BStr), In] string ServerName, [MarshalAs(UnmanagedType.BStr), In] string BackupServerName);
        /// <summary>
        /// Same four outputs as GetServerFromAutoDetection.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetServerFromAutoDetection([MarshalAs(UnmanagedType.BStr)] out string psServer, [MarshalAs(UnmanagedType.BStr)] out string psBackupServer, out int pbAutoDetectionEnabled, out int pbServerAvailable);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetLogonInfo([MarshalAs(UnmanagedType.BStr)] out string psServer, [MarshalAs(UnmanagedType.BStr)] out string psUser);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubCreateConference([In] int iConferenceLine);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubJoinAllToConference([In] int bCreateConference);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubConferenceRunning(out int pbConferenceRunning);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetConferenceLine([MarshalAs(UnmanagedType.Interface)] out IClientLinePub ppIClientLine, out int piLineNumber);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubJoinLineToConference([In] int iLine);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubPlaySoundFile([MarshalAs(UnmanagedType.BStr), In] string sFileName, [In] int bPlayLoop, [In] int iLoopInterval);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubStopPlaySoundFile();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubPlayToRtp([MarshalAs(UnmanagedType.BStr), In] string sFullPath, [In] int bLoop, [In] uint dwPause);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubStopPlayToRtp();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubRecordFromRtp([MarshalAs(UnmanagedType.BStr), In] string sFullPath, [In] int bAppend, [In] int bAddLocalSounds);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubStopRecordFromRtp();
        /// <summary>
        /// Both parameters carry [In], unlike DispExternalHookStateChanged, which omits it on the
        /// second. The marshalling is the same.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubExternalHookStateChanged([In] int bNewHookState, [In] int iHookDeviceId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSkinPhoneCommand([In] uint dwCommandId, [In] uint dwButtonId);
        /// <summary>
        /// Returns the state through an out uint instead of DispSkinGetActionAreaState's return
        /// value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSkinGetActionAreaState([In] uint dwCommandId, [In] uint dwButtonId, out uint pdwActionAreaState);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSkinGetInfoDetail([In] uint dwDetailIndex, [MarshalAs(UnmanagedType.BStr)] out string pInfoDetail);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubPostMessage([In] uint message, [In] uint wParam, [In] uint lParam);
        /// <summary>
        /// Details come back through the Pub struct type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetCallbackOnBusyNotifyDetails([ComAliasName("VelbeNo.CLMgrLib.PubCLMgrCallbackOnBusyNotifyDetails")] out PubCLMgrCallbackOnBusyNotifyDetails pDetails);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubPickupCallbackOnBusyNotification([In] int LineNumber);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubRejectCallbackOnBusyNotification();
        /// <summary>
        /// The void Pub form of a dial with a line number.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSimpleDialEx([MarshalAs(UnmanagedType.BStr), In] string dialstring, [In] int LineNumber);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubRequestCallbackOnBusy([MarshalAs(UnmanagedType.BStr), In] string PeerNumber, [MarshalAs(UnmanagedType.BStr), In] string PeerName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubVoicemailRemoteInquiry();
        /// <summary>
        /// Produces the uint reader id that PubReadChatMessage and PubUnRegisterChatMessageReader
        /// take.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubRegisterChatMessageReader(out uint dwReaderID);
        /// <summary>
        /// Takes the Pub chat struct by value, copied to native layout for the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSendChatMessage([ComAliasName("VelbeNo.CLMgrLib.PubCLMgrChatMsg"), In] PubCLMgrChatMsg ChatMessage);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubReadChatMessage([In] uint dwReaderID, [ComAliasName("VelbeNo.CLMgrLib.PubCLMgrChatMsg")] out PubCLMgrChatMsg pChatMessage);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubAcknowledgeChatMessage([ComAliasName("VelbeNo.CLMgrLib.PubCLMgrChatMsgAck"), In] PubCLMgrChatMsgAck ChatMessageAcknowledge);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubUnRegisterChatMessageReader([In] uint dwReaderID);
        /// <summary>
        /// The Pub counterpart of DispSimpleDialEx3, but with no return value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSimpleDialEx2([MarshalAs(UnmanagedType.BStr), In] string dialstring, [In] int LineNumber, [In] int bProcessNumber, [MarshalAs(UnmanagedType.BStr), In] string Name);
        /// <summary>
        /// Same seven ints as PlaySoundFileDxEx. The Pub player controls below mirror that family
        /// one to one.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubPlaySoundFileDxEx([MarshalAs(UnmanagedType.BStr), In] string sFileName, [In] int bPlayLoop, [In] int iLoopInterval, [In] int iPosition, [In] int bPercent, [In] int bPauseImmediately, [In] int iDevice);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubPausePlaySoundFileDxEx();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubContinuePlaySoundFileDxEx();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubStopPlaySoundFileDxEx();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubRewindPlaySoundFileDxEx();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetPositionPlaySoundFileDxEx(out int piDuration, out int piPosition, out int piPercent);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSetPositionPlaySoundFileDxEx([In] int iPosition, [In] int bPercent);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSkipPositionPlaySoundFileDxEx([In] int iDelta);
        /// <summary>
        /// Same out int module id pattern as AddTraceModule.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubAddTraceModule([MarshalAs(UnmanagedType.BStr), In] string sTraceModule, out int piTraceModule);
        /// <summary>
        /// Same signed int parameters as TraceLine.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubTraceLine([In] int iTraceModule, [In] int iTraceLevel, [In] int ulThisPointer, [In] int ulConnectionId, [MarshalAs(UnmanagedType.BStr), In] string sTraceLine);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSetVolume([In] int iVolume);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetVolume(out int piVolume);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubIncrementVolume();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubDecrementVolume();
        /// <summary>
        /// Returns the playing file's name through a BSTR out parameter; a null BSTR arrives as
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetPlayingSoundFileDxEx([MarshalAs(UnmanagedType.BStr)] out string pVal);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubRepeatVoicemailPlayerAudioMode([In] int iAudioMode);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubRepeatVoicemailPlayerProceedMeter([In] int iPercent);
        /// <summary>
        /// Out-parameter form of DispCreateMediastreamingLink. PubDeleteMediastreamingLink takes
        /// the same string back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubCreateMediastreamingLink([MarshalAs(UnmanagedType.BStr)] out string pMsLinkId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubDeleteMediastreamingLink([MarshalAs(UnmanagedType.BStr), In] string MsLinkId);
        /// <summary>
        /// Reads a per-line BSTR. PubSetServerCallContext below writes one under the same int line
        /// number.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetServerCallContext([In] int LineNumber, [MarshalAs(UnmanagedType.BStr)] out string pSrvCallCtx);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSetServerCallContext([In] int LineNumber, [MarshalAs(UnmanagedType.BStr), In] string pSrvCallCtx);
        /// <summary>
        /// The int user id and site id returned here have the same types as those
        /// SubscribeUserPresence and UnsubscribeUserPresence take.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetUserPresenceInfo([MarshalAs(UnmanagedType.BStr), In] string bstrId, out int iUserId, out int iSiteId, [MarshalAs(UnmanagedType.BStr)] out string bstrUsername, out int iStatus, [MarshalAs(UnmanagedType.BStr)] out string bstrStatusText);
        /// <summary>
        /// The uint cookie is passed alongside the ids. UnsubscribeAll below takes a single uint
        /// cookie of the same width.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SubscribeUserPresence([In] uint uiCookie, [In] int iUserId, [In] int iSiteId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void UnsubscribeUserPresence([In] uint uiCookie, [In] int iUserId, [In] int iSiteId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetOwnEmailAddress([MarshalAs(UnmanagedType.BStr)] out string bstrEmailAddress);
        /// <summary>
        /// Status names come back as a VARIANT-converted object together with an int locale id, the
        /// same VARIANT shape RegisterUserEx4UC accepts as vStatusNames.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetStatusNames([MarshalAs(UnmanagedType.Struct)] out object pvStatusNames, out int piLocaleId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void UnsubscribeAll([In] uint dwCookie);
        /// <summary>
        /// Takes a BSTR id and returns nothing, so no result is visible through this declaration;
        /// only an exception from a failing HRESULT shows failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void LookupUserEmailAddress([MarshalAs(UnmanagedType.BStr), In] string bstrId);
    }
}
