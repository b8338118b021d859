/*
 * Declares a managed view of a COM dual interface so .NET code can drive a client line manager
 * object that lives in another component. The areas it covers include server connection and user
 * registration, line selection, dialing, sound playback and recording, chat, calendar and contact
 * lookups, and CSTA/CTI pairing. Calls go through the runtime-callable wrapper to the COM object.
 * Strings cross as BSTRs, and objects cross as IDispatch pointers or VARIANTs. The declaration
 * order fixes the vtable slots, and each DispId must match the server's dispatch id, so members
 * must not be reordered, inserted in the middle or renumbered.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace VelbeNo.CLMgrLib
{
    /// <summary>
    /// ComImport means no instance is ever created here: the wrapper queries the COM object for
    /// this Guid, and a cast to this interface fails with InvalidCastException if the server does
    /// not expose it. No InterfaceType attribute is given, so the runtime defaults to a dual
    /// interface and binds early calls to the vtable slots that follow IDispatch's methods. The
    /// TypeLibType flags only describe the interface for type library metadata.
    /// </summary>
    [Guid("F8E5536B-4C00-11D3-80BC-00105A653379"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), ComImport]
    public interface IClientLineMgrDisp
    {
        /// <summary>
        /// None of the members use PreserveSig, so the runtime turns a failing HRESULT from the
        /// server into an exception. Any int or uint returned is therefore the method's retval
        /// value, not a status code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        int DispInit([In, MarshalAs(UnmanagedType.BStr)] string ServerName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        int DispRegisterUser([In, MarshalAs(UnmanagedType.BStr)] string UserName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void DispReleaseUser([In] int userId);
        /// <summary>
        /// The dispatch ids are not consecutive (3 is followed by 5). Late-bound callers locate
        /// members by these numbers, so each one must stay exactly as the server defines it and
        /// must not be renumbered to close gaps.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
        int DispSetNumberOfLines([In] int NumberOfLines);
        /// <summary>
        /// The line comes back as an IDispatch pointer typed as plain object. Callers must cast it
        /// or use late binding (dynamic) to reach its members, and a null pointer arrives as null.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object DispGetLine([In] int iLineNumber);
        /// <summary>
        /// A line can be addressed in two ways: by number, here and in DispSwitchToLineNumber, or
        /// by passing an IDispatch object to DispSelectLine and DispSwitchToLine.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
        int DispSelectLineNumber([In] int iLineNumber);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
        int DispSelectLine([In, MarshalAs(UnmanagedType.IDispatch)] object pIClientLine);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        int DispSwitchToLineNumber([In] int iLineNumber);
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall)]
        int DispSwitchToLine([In, MarshalAs(UnmanagedType.IDispatch)] object pIClientLine);
        /// <summary>
        /// hWnd and dwThreadId cross as 32-bit signed ints, so a window handle held in an IntPtr
        /// has to be converted to int before the call. DispUnRegisterMessageTarget takes the same
        /// pair of types.
        /// </summary>
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall)]
        void DispRegisterMessageTarget([In] int hWnd, [In] int dwThreadId);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x10)]
        void DispUnRegisterMessageTarget([In] int hWnd, [In] int dwThreadId);
        [DispId(0x11), MethodImpl(MethodImplOptions.InternalCall)]
        void DispPickupGroupNotificationCall([In] int LineNumber);
        /// <summary>
        /// The marshaller copies the returned BSTR into a managed string and frees the native one,
        /// and a null BSTR becomes a null string. Every BStr return in this interface behaves the
        /// same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1b)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DispGetExtension([In] int iIndex);
        [DispId(0x1d), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DispSpeedDialName([In] int iIndex);
        /// <summary>
        /// Attribute order varies from member to member (here the return attribute comes first).
        /// That has no effect, because only the presence of each attribute matters.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(30)]
        string DispSpeedDialNumber([In] int iIndex);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1f)]
        int DispSpeedDialState([In] int iIndex);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x20)]
        void DispSimpleDial([In, MarshalAs(UnmanagedType.BStr)] string dialstring);
        [DispId(0x21), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DispResolveNumber([In, MarshalAs(UnmanagedType.BStr)] string Number);
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x22)]
        string DispConvertNumber([In] uint Style, [In, MarshalAs(UnmanagedType.BStr)] string NumberFrom);
        /// <summary>
        /// DispIds are written sometimes as decimal and sometimes as hex literals. 40 equals 0x28,
        /// 30 equals 0x1e and 60 equals 0x3c, and both forms produce the same id.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(40)]
        uint DispSimpleDialEx([In, MarshalAs(UnmanagedType.BStr)] string dialstring);
        /// <summary>
        /// DispInitEx takes a backup server name beside the server name, whereas DispInit accepts
        /// only one.
        /// </summary>
        [DispId(0x29), MethodImpl(MethodImplOptions.InternalCall)]
        int DispInitEx([In, MarshalAs(UnmanagedType.BStr)] string ServerName, [In, MarshalAs(UnmanagedType.BStr)] string BackupServerName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x30)]
        void DispCreateConference([In] int iConferenceLine);
        /// <summary>
        /// Parameters prefixed b are declared as int, not bool, so no bool marshalling conversion
        /// applies and the exact int the caller passes reaches the server.
        /// </summary>
        [DispId(0x31), MethodImpl(MethodImplOptions.InternalCall)]
        void DispJoinAllToConference([In] int bCreateConference);
        [DispId(0x35), MethodImpl(MethodImplOptions.InternalCall)]
        void DispJoinLineToConference([In] int iLine);
        /// <summary>
        /// The sound and RTP calls come in start/stop pairs. The stop members take no arguments, so
        /// nothing identifies which playback or recording they end beyond the object they are
        /// called on.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x36)]
        void DispPlaySoundFile([In, MarshalAs(UnmanagedType.BStr)] string sFileName, [In] int bPlayLoop, [In] int iLoopInterval);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x37)]
        void DispStopPlaySoundFile();
        [DispId(0x38), MethodImpl(MethodImplOptions.InternalCall)]
        void DispPlayToRtp([In, MarshalAs(UnmanagedType.BStr)] string sFullPath, [In] int bLoop, [In] uint dwPause);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x39)]
        void DispStopPlayToRtp();
        [DispId(0x3a), MethodImpl(MethodImplOptions.InternalCall)]
        void DispRecordFromRtp([In, MarshalAs(UnmanagedType.BStr)] string sFullPath, [In] int bAppend, [In] int bAddLocalSounds);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3b)]
        void DispStopRecordFromRtp();
        /// <summary>
        /// iHookDeviceId has no [In] attribute, but a by-value int is an in parameter anyway, so
        /// the difference changes nothing at the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(60)]
        void DispExternalHookStateChanged([In] int bNewHookState, int iHookDeviceId);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3d)]
        void DispSkinPhoneCommand([In] uint dwCommandId, [In] uint dwButtonId);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3e)]
        uint DispSkinGetActionAreaState([In] uint dwCommandId, [In] uint dwButtonId);
        [DispId(0x3f), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DispSkinGetInfoDetail([In] uint dwDetailIndex);
        /// <summary>
        /// message, wParam and lParam are all passed as 32-bit uints by value, so wider values must
        /// be narrowed by the caller before the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x40)]
        void DispPostMessage([In] uint message, [In] uint wParam, [In] uint lParam);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x43)]
        void DispPickupCallbackOnBusyNotification([In] int LineNumber);
        [DispId(0x44), MethodImpl(MethodImplOptions.InternalCall)]
        void DispRejectCallbackOnBusyNotification();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x45)]
        uint DispSimpleDialEx2([In, MarshalAs(UnmanagedType.BStr)] string dialstring, [In] int LineNumber);
        [DispId(70), MethodImpl(MethodImplOptions.InternalCall)]
        void DispRequestCallbackOnBusy([In, MarshalAs(UnmanagedType.BStr)] string PeerNumber, [In, MarshalAs(UnmanagedType.BStr)] string PeerName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x47)]
        void DispVoicemailRemoteInquiry();
        /// <summary>
        /// The chat reader id types line up: DispRegisterChatMessageReader returns a uint, and
        /// DispReadChatMessage and DispUnRegisterChatMessageReader each take a uint dwReaderID.
        /// </summary>
        [DispId(0x48), MethodImpl(MethodImplOptions.InternalCall)]
        uint DispRegisterChatMessageReader();
        /// <summary>
        /// dwPeerIpAddress is a bare uint; the interface does not say how an address is packed into
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x49)]
        void DispSendChatMessage([In] uint ulMessageId, [In, MarshalAs(UnmanagedType.BStr)] string sMessageText, [In, MarshalAs(UnmanagedType.BStr)] string sPeerName, [In] uint dwPeerIpAddress);
        /// <summary>
        /// The chat message arrives as an IDispatch object typed as object, which may be null, and
        /// its members are reached by casting or late binding.
        /// </summary>
        [DispId(0x4a), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object DispReadChatMessage([In] uint dwReaderID);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4b)]
        void DispAcknowledgeChatMessage([In] uint ulMessageId, [In, MarshalAs(UnmanagedType.BStr)] string sPeerName, [In] uint dwPeerIpAddress);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4c)]
        void DispUnRegisterChatMessageReader([In] uint dwReaderID);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4d)]
        uint DispSimpleDialEx3([In, MarshalAs(UnmanagedType.BStr)] string dialstring, [In] int LineNumber, [In] int bProcessNumber, [In, MarshalAs(UnmanagedType.BStr)] string Name);
        /// <summary>
        /// Members without the Disp prefix are bound by DispId and vtable slot rather than by name,
        /// so their managed names need not match the server's names.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4e)]
        void PlaySoundFileCDS([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In] int Scope, [In] int Category, [In] int bPlayLoop, [In] int iLoopInterval, [In] uint dwVolume);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4f)]
        void RecordSoundFileCDS([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In] int Scope, [In] int Category, [In] int IsPrivate, [In] int IsHidden);
        [DispId(80), MethodImpl(MethodImplOptions.InternalCall)]
        void PlayToRtpCDS([In, MarshalAs(UnmanagedType.BStr)] string sFileName, [In] int eScope, [In] int eCategory, [In] int bLoop, [In] uint dwPause);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x51)]
        void RecordFromRtpCDS([In, MarshalAs(UnmanagedType.BStr)] string sFullPath, [In] int eScope, [In] int eCategory, [In] int IsPrivate, [In] int IsHidden, [In] int bAppend, [In] int bAddLocalSounds);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x52)]
        void PlaySoundFileDxExCDS([In, MarshalAs(UnmanagedType.BStr)] string sFileName, [In] int eScope, [In] int eCategory, [In] int bPlayLoop, [In] int iLoopInterval, [In] int iPosition, [In] int bPercent, [In] int bPauseImmediately, [In] int iDevice);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x53)]
        void PlaySoundFileDxCDS([In, MarshalAs(UnmanagedType.BStr)] string sFileName, [In] int eScope, [In] int eCategory, [In] int bPlayLoop, [In] int iLoopInterval);
        /// <summary>
        /// Usernames is an out BSTR that the server fills and the marshaller copies back after the
        /// call. If the call throws because of a failing HRESULT, no value is returned. The
        /// password crosses as an ordinary BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x54)]
        void RegisterUserEx([In, MarshalAs(UnmanagedType.BStr)] string ServerName, [In, MarshalAs(UnmanagedType.BStr)] string BackupServerName, [In, MarshalAs(UnmanagedType.BStr)] string PbxUserName, [In, MarshalAs(UnmanagedType.BStr)] string Password, [In] int iAuthenticationMode, [In] int bCtiMaster, [MarshalAs(UnmanagedType.BStr), Out] out string Usernames);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x55)]
        void ReleaseUserEx();
        [DispId(0x56), MethodImpl(MethodImplOptions.InternalCall)]
        void ChangePbxPassword([In, MarshalAs(UnmanagedType.BStr)] string OldPassword, [In, MarshalAs(UnmanagedType.BStr)] string NewPassword);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x57)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DispCreateMediastreamingLink();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x58)]
        void DispDeleteMediastreamingLink([In, MarshalAs(UnmanagedType.BStr)] string MsLinkId);
        [DispId(0x59), MethodImpl(MethodImplOptions.InternalCall)]
        void DispSetDialerMode([In] int bEnable, [In, MarshalAs(UnmanagedType.BStr)] string SLoggedInDeviceUri);
        /// <summary>
        /// The DateTime out parameters are marshalled from OLE Automation DATE values, and the int
        /// return is the method's retval.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x5b)]
        int FreeBusy([In, MarshalAs(UnmanagedType.BStr)] string Name, out int pCurrentState, out DateTime pCurrentStateTill, out int pNextState, out DateTime pNextStateTill);
        /// <summary>
        /// IsResolved and IsExchangeUser come back as int out values, alongside two out BSTRs.
        /// ShowDetails is passed in as an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x5c)]
        int ResolveRecipient([In, MarshalAs(UnmanagedType.BStr)] string searchString, [MarshalAs(UnmanagedType.BStr), Out] out string resolvedName, [Out, MarshalAs(UnmanagedType.BStr)] out string resolvedEMailAddress, out int IsResolved, out int IsExchangeUser, [In] int ShowDetails);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x5d)]
        int CreateMeetingRequest([In, MarshalAs(UnmanagedType.BStr)] string recipient, [In, MarshalAs(UnmanagedType.BStr)] string Subject, [In, MarshalAs(UnmanagedType.BStr)] string Body);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x5e)]
        int OpenCalendar([In, MarshalAs(UnmanagedType.BStr)] string recipient);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x5f)]
        int CreateTaskRequest([In, MarshalAs(UnmanagedType.BStr)] string recipient, [In, MarshalAs(UnmanagedType.BStr)] string Subject, [In, MarshalAs(UnmanagedType.BStr)] string Body);
        [DispId(0x60), MethodImpl(MethodImplOptions.InternalCall)]
        int CreateEMail([In, MarshalAs(UnmanagedType.BStr)] string recipient, [In, MarshalAs(UnmanagedType.BStr)] string Subject, [In, MarshalAs(UnmanagedType.BStr)] string Body);
        /// <summary>
        /// CalendarAddInSupported and IsOfficeRunning return void and deliver their answer only
        /// through an int out parameter, unlike the neighbouring methods that return int directly.
        /// </summary>
        [DispId(0x61), MethodImpl(MethodImplOptions.InternalCall)]
        void CalendarAddInSupported(out int bSupported);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x62)]
        void IsOfficeRunning(out int pbRunning);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x63)]
        int HasAppointment([In, MarshalAs(UnmanagedType.BStr)] string Name, out DateTime pEndTime, out int pIsPrivate, out int pType, [MarshalAs(UnmanagedType.BStr), Out] out string pSubject);
        /// <summary>
        /// SpecialName marks accessor-style names, but the interface declares no C# property. C#
        /// callers therefore invoke set_DispStartRecording and the volume accessors as ordinary
        /// methods.
        /// </summary>
        [DispId(0x75), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        void set_DispStartRecording([In, MarshalAs(UnmanagedType.BStr)] string sDev, [In] int p1);
        /// <summary>
        /// get_DispVolume and set_DispVolume share DispId 0x79 and take iMode as an extra argument,
        /// forming one indexed getter/setter pair on the dispatch side. Each still has its own
        /// vtable slot, in this order.
        /// </summary>
        [DispId(0x79), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        int get_DispVolume([In] int iMode);
        [DispId(0x79), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        void set_DispVolume([In] int iMode, [In] int pVal);
        /// <summary>
        /// get_DispCaptureVolume has DispId 0x7a and no matching setter is declared in the
        /// interface.
        /// </summary>
        [DispId(0x7a), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        int get_DispCaptureVolume([In] int iMode);
        /// <summary>
        /// MarshalAs Struct means a VARIANT. The out object holds whatever the VARIANT carries: a
        /// SAFEARRAY becomes a managed array, VT_EMPTY becomes null and a BSTR becomes a string, so
        /// callers must check the runtime type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x87)]
        void GetContactDataPlugIns([MarshalAs(UnmanagedType.Struct), Out] out object pVal);
        [DispId(0x88), MethodImpl(MethodImplOptions.InternalCall)]
        void GetContactByID([In, MarshalAs(UnmanagedType.BStr)] string bstrPluginID, [In, MarshalAs(UnmanagedType.BStr)] string bstrPluginContactID, [MarshalAs(UnmanagedType.Struct), Out] out object pVal);
        [DispId(0x89), MethodImpl(MethodImplOptions.InternalCall)]
        void GetSearchResultCount([In, MarshalAs(UnmanagedType.BStr)] string bstrContactPluginID, [In, MarshalAs(UnmanagedType.BStr)] string bstrSearchString, out uint pVal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x8a)]
        void SearchContacts([In, MarshalAs(UnmanagedType.BStr)] string bstrContactPluginID, [In, MarshalAs(UnmanagedType.BStr)] string bstrSearchString, [MarshalAs(UnmanagedType.Struct), Out] out object pVal);
        /// <summary>
        /// GetNameKey returns its value as a VARIANT, and SetNameKey takes a VARIANT in through val
        /// with the same uint index type.
        /// </summary>
        [DispId(140), MethodImpl(MethodImplOptions.InternalCall)]
        void GetNameKey([In] uint uiIndex, [In] int bUseCache, [MarshalAs(UnmanagedType.Struct), Out] out object pVal);
        /// <summary>
        /// Despite their names, get_DispCtiSettings (0x8d) and put_DispCtiSettings (0x8e) have
        /// different DispIds and no SpecialName, so they are separate methods rather than a
        /// property pair. The getter returns eight values, while put_DispCtiSettings accepts only
        /// three, and SaveCtiSettings is a call of its own.
        /// </summary>
        [DispId(0x8d), MethodImpl(MethodImplOptions.InternalCall)]
        void get_DispCtiSettings([MarshalAs(UnmanagedType.BStr), Out] out string szControlledNumber, out int bEnableDeliveryTo3pcc, out int bUseAsSystemPhone, out int bUse3pccAllowed, out int bUseAutopairing, out int ePubCLMgrCtiSlaveTypes, out int bHasFeatureVelvodexCTIPlus, out int bHasFeatureVelvodexCTI);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x8e)]
        void put_DispCtiSettings([In, MarshalAs(UnmanagedType.BStr)] string szControlledNumber, [In] int bEnableDeliveryTo3pcc, [In] int bUseAutopairing);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x8f)]
        void SaveCtiSettings();
        [DispId(0x95), MethodImpl(MethodImplOptions.InternalCall)]
        void SetNameKey([In] uint uiIndex, [In] int bApplyChanges, [In, MarshalAs(UnmanagedType.Struct)] object val);
        /// <summary>
        /// The five numbers come back as five separate out BSTRs, each of which may arrive as null.
        /// </summary>
        [DispId(150), MethodImpl(MethodImplOptions.InternalCall)]
        void get_DispNumberHistory([In, MarshalAs(UnmanagedType.BStr)] string Name, [Out, MarshalAs(UnmanagedType.BStr)] out string szFirstNumber, [Out, MarshalAs(UnmanagedType.BStr)] out string szSecondNumber, [MarshalAs(UnmanagedType.BStr), Out] out string szThirdNumber, [Out, MarshalAs(UnmanagedType.BStr)] out string szFourthNumber, [MarshalAs(UnmanagedType.BStr), Out] out string szFifthNumber);
        [DispId(0x97), MethodImpl(MethodImplOptions.InternalCall)]
        void AddNumberToHistory([In, MarshalAs(UnmanagedType.BStr)] string Name, [In, MarshalAs(UnmanagedType.BStr)] string newVal);
        /// <summary>
        /// GetFreeBusyInfo mirrors FreeBusy but takes a contact id and plugin id. It returns the
        /// same current and next states with DATE-marshalled DateTime values.
        /// </summary>
        [DispId(0x98), MethodImpl(MethodImplOptions.InternalCall)]
        int GetFreeBusyInfo([In, MarshalAs(UnmanagedType.BStr)] string bstrName, [In, MarshalAs(UnmanagedType.BStr)] string bstrContactId, [In, MarshalAs(UnmanagedType.BStr)] string bstrPluginID, out int pCurrentState, out DateTime pCurrentStateTill, out int pNextState, out DateTime pNextStateTill);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x99)]
        int ResolveRecipientById([In, MarshalAs(UnmanagedType.BStr)] string bstrContactId, [In, MarshalAs(UnmanagedType.BStr)] string bstrPluginID, [MarshalAs(UnmanagedType.BStr), Out] out string pResolvedName, [MarshalAs(UnmanagedType.BStr), Out] out string pResolvedEMailAddress, out int pIsResolved, out int pIsRealUser);
        /// <summary>
        /// The result collection comes back through an IDispatch out parameter typed as object,
        /// while the int return is the retval.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x9a)]
        int FulltextSearchInContactsEx([In, MarshalAs(UnmanagedType.BStr)] string bstrSearchText, [In] int bSearchInPhonebook, [In] int bSearchInPlugins, [In] int bSearchInNumbers, [MarshalAs(UnmanagedType.IDispatch), Out] out object ppSearchResultCollection);
        /// <summary>
        /// ComAliasName only records the type library alias of the out value. The value itself
        /// arrives typed as PubCLMgrCtiValidation.
        /// </summary>
        [DispId(0x9b), MethodImpl(MethodImplOptions.InternalCall)]
        void ValidateCtiSettings([In, MarshalAs(UnmanagedType.BStr)] string controlledNumber, [ComAliasName("VelbeNo.CLMgrLib.PubCLMgrCtiValidation"), Out] out PubCLMgrCtiValidation ctiValidation);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x9c)]
        int ShowContactEx([In, MarshalAs(UnmanagedType.BStr)] string bstrContactId, [In, MarshalAs(UnmanagedType.BStr)] string bstrPluginID, [In, MarshalAs(UnmanagedType.BStr)] string bstrName, [In, MarshalAs(UnmanagedType.BStr)] string bstrNumber, [In] int bCreateIfNotExists);
        [DispId(0x9d), MethodImpl(MethodImplOptions.InternalCall)]
        void RegisterUserEx4UC([In, MarshalAs(UnmanagedType.BStr)] string ServerName, [In, MarshalAs(UnmanagedType.BStr)] string BackupServerName, [In, MarshalAs(UnmanagedType.BStr)] string PbxUserName, [In, MarshalAs(UnmanagedType.BStr)] string Password, [In] int iAuthenticationMode, [In] int bCtiMaster, [MarshalAs(UnmanagedType.BStr), Out] out string Usernames, [In, MarshalAs(UnmanagedType.Struct)] object vStatusNames);
        /// <summary>
        /// pvThumbprint is a ref VARIANT: the caller's object is marshalled in and the server's
        /// value is copied back, so the variable may hold a different object after the call.
        /// GetCertificateThumbprint returns a VARIANT of the same name.
        /// </summary>
        [DispId(160), MethodImpl(MethodImplOptions.InternalCall)]
        void RegisterUserConnector4UC([In] int iConnectorConfig, [In] int iCertificateConfig, [In, MarshalAs(UnmanagedType.BStr)] string PublicServerName, [In, MarshalAs(UnmanagedType.BStr)] string PublicBackupServerName, [MarshalAs(UnmanagedType.Struct), Out, In] ref object pvThumbprint, [In, MarshalAs(UnmanagedType.BStr)] string ServerName, [In, MarshalAs(UnmanagedType.BStr)] string BackupServerName, [In, MarshalAs(UnmanagedType.BStr)] string PbxUserName, [In, MarshalAs(UnmanagedType.BStr)] string Password, [In] int iAuthenticationMode, [In] int bCtiMaster, [Out, MarshalAs(UnmanagedType.BStr)] out string Usernames, [MarshalAs(UnmanagedType.Struct), In] object vStatusNames);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xa1)]
        void GetCertificateThumbprint([Out, MarshalAs(UnmanagedType.Struct)] out object pvThumbprint);
        [DispId(0xa3), MethodImpl(MethodImplOptions.InternalCall)]
        void SendClientRegisterRequest([In] int iRegisteringEntity);
        /// <summary>
        /// Both lists come back as separate VARIANT out parameters, so each must be type-checked on
        /// its own.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xa6)]
        void CstaPhonePairingList([MarshalAs(UnmanagedType.Struct), Out] out object pListName, [MarshalAs(UnmanagedType.Struct), Out] out object pValListId);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xa7)]
        void StopCstaSession();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xa8)]
        void SaveCstaPairing([In, MarshalAs(UnmanagedType.BStr)] string deviceId);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xa9)]
        void StopCstaMonitor();
        /// <summary>
        /// IsCstaMonitorStarted reports its state as an int retval. StartCstaMonitor and
        /// StopCstaMonitor return nothing.
        /// </summary>
        [DispId(170), MethodImpl(MethodImplOptions.InternalCall)]
        int IsCstaMonitorStarted();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xab)]
        void StartCstaMonitor([In, MarshalAs(UnmanagedType.BStr)] string deviceId);
        /// <summary>
        /// StartCstaSession returns an int, whereas StopCstaSession returns void.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xad)]
        int StartCstaSession();
        [DispId(0xae), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetCstaPairing();
        /// <summary>
        /// SaveCtiPairing holds the last vtable slot. Any member added to this interface must go
        /// after it so that every earlier slot keeps its position.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xb1)]
        void SaveCtiPairing([In, MarshalAs(UnmanagedType.BStr)] string deviceId);
    }
}
