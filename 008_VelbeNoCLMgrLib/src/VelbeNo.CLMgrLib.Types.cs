/*
 * The types that the interop declarations of this folder use and no file of it defines: the coclass
 * interfaces, the interfaces whose member lists stand only in the coclass classes, the _Event
 * interfaces with their delegates, and the structs and enums named in signatures.
 * Layouts are taken from the matching structs in the files (the Pub* structs and the structs in
 * CLMgr_lib.cs). Where no file gives a layout, a type library GUID or the split of a coclass's
 * member list into interfaces, the type is declared in the plainest form that lets the
 * declarations compile: such interfaces carry no ComImport/Guid and the structs and enums stay
 * empty; the product calls none of them.
 */
namespace VelbeNo.CLMgrLib
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Reflection;
    using System.Runtime.InteropServices;

    // Coclass interfaces: each carries the GUID of its class's default interface.

    [ComImport, Guid("F8E5536B-4C00-11D3-80BC-00105A653379"), CoClass(typeof(ClientLineMgrClass))]
    public interface ClientLineMgr : IClientLineMgrDisp, IClientLineMgrEventsDisp_Event { }

    [ComImport, Guid("F8E5536C-4C00-11D3-80BC-00105A653379"), CoClass(typeof(ClientLineClass))]
    public interface ClientLine : IClientLineDisp { }

    [ComImport, Guid("F8E552F6-4C00-11D3-80BC-00105A653379"), CoClass(typeof(TapiClientLineMgrClass))]
    public interface TapiClientLineMgr : IClientLineMgr2 { }

    [ComImport, Guid("F8E555EF-4C00-11D3-80BC-00105A653379"), CoClass(typeof(VideoLinkClass))]
    public interface VideoLink : IVideoLink, IVideoLinkEvents_Event { }

    [ComImport, Guid("F8E555EC-4C00-11D3-80BC-00105A653379"), CoClass(typeof(VideoSessionClass))]
    public interface VideoSession : IVideoSession, IVideoSessionEvents_Event { }

    [ComImport, Guid("F8E554EA-4C00-11D3-80BC-00105A653379"), CoClass(typeof(CallerCollectionClass))]
    public interface CallerCollection : ICallerCollection { }

    [ComImport, Guid("F8E55586-4C00-11D3-80BC-00105A653379"), CoClass(typeof(ChatClientListClass))]
    public interface ChatClientList : IChatClientList, IChatClientListEvents_Event { }

    [ComImport, Guid("F8E55588-4C00-11D3-80BC-00105A653379"), CoClass(typeof(ChatClientClass))]
    public interface ChatClient : IChatClient, IChatClientEvents_Event { }

    [ComImport, Guid("F8E553E2-4C00-11D3-80BC-00105A653379"), CoClass(typeof(ClCallHistCollectionClass))]
    public interface ClCallHistCollection : IClCallHistCollectionDisp { }

    [ComImport, Guid("F8E55531-4C00-11D3-80BC-00105A653379"), CoClass(typeof(FileEntryCollectionClass))]
    public interface FileEntryCollection : IFileEntryCollection { }

    [ComImport, Guid("F8E55598-4C00-11D3-80BC-00105A653379"), CoClass(typeof(LoggedInDevicesCollectionClass))]
    public interface LoggedInDevicesCollection : ILoggedInDevicesCollection { }

    [ComImport, Guid("F8E55543-4C00-11D3-80BC-00105A653379"), CoClass(typeof(NameNumberSearchResultCollectionClass))]
    public interface NameNumberSearchResultCollection : INameNumberSearchResultCollection { }

    // No file gives the GUIDs of the default interfaces of these three classes.
    public interface ClientLineMgrQA : IClientLineMgrQA { }

    public interface ClientNumberCollection : IClientNumberCollection { }

    public interface CollaborationLink : ICollaborationLink, ICollaborationLinkEvents_Event { }

    // Interfaces whose member lists stand in the coclass classes.

    public interface IClientLineMgrQA
    {
        [DispId(1)]
        void PlayToRtp([In] [MarshalAs(UnmanagedType.BStr)] string sFullPath, [In] int bLoop, [In] uint dwPause);
        [DispId(2)]
        void StopPlayToRtp();
        [DispId(3)]
        void RecordFromRtp([In] [MarshalAs(UnmanagedType.BStr)] string sFullPath, [In] int bAppend, [In] int bAddLocalSounds);
        [DispId(4)]
        void StopRecordFromRtp();
        [DispId(6)]
        void GetMediaParams([In] int iLineNumber, [ComAliasName("VelbeNo.CLMgrLib.ELineCodec")] out ELineCodec peLineCodec, out int pbEncrypted);
    }

    [DefaultMember("Item")]
    public interface IClientNumberCollection : IEnumerable
    {
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Item([In] [MarshalAs(UnmanagedType.Struct)] object index);
    }

    public interface ICollaborationLink
    {
        [DispId(1)]
        void SendInvitation([In] [MarshalAs(UnmanagedType.BStr)] string bstrTool, [In] [MarshalAs(UnmanagedType.BStr)] string bstrVersion, [In] [MarshalAs(UnmanagedType.BStr)] string bstrInvitation);
        [DispId(2)]
        void SendACK([In] [ComAliasName("VelbeNo.CLMgrLib.COLLABORATIONMSGTYPE")] COLLABORATIONMSGTYPE cmt, [In] [MarshalAs(UnmanagedType.BStr)] string bstrTool, [In] [MarshalAs(UnmanagedType.BStr)] string bstrVersion, [In] [MarshalAs(UnmanagedType.BStr)] string bstrInvitation);
    }

    // Source (event) interfaces; the GUIDs are the ones their event providers in Interop.cs look up.

    [ComImport, Guid("F8E55622-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IClientPresenceInformationEvents
    {
        void OnSubscribedUserPresenceStateChanged([In] int hr, [In] int ePresenceStateChangeType, [In] [MarshalAs(UnmanagedType.BStr)] string bstrResourceList, [In] int lStateLength, [In] [MarshalAs(UnmanagedType.BStr)] string pszPresenceState);
    }

    [ComImport, Guid("EF4208F0-BE8F-4D5A-8C73-30FF4385D1C5"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ICollaborationLinkEvents
    {
        void OnInvitation([In] [MarshalAs(UnmanagedType.BStr)] string bstrGUID, [In] [MarshalAs(UnmanagedType.BStr)] string bstrCallerAlias, [In] [MarshalAs(UnmanagedType.BStr)] string bstrCallerURI);
        void OnACK([In] [ComAliasName("VelbeNo.CLMgrLib.COLLABORATIONMSGTYPE")] COLLABORATIONMSGTYPE collaborationType, [In] [MarshalAs(UnmanagedType.BStr)] string bstrGUID, [In] [MarshalAs(UnmanagedType.BStr)] string bstrURL, [In] [MarshalAs(UnmanagedType.BStr)] string bstrPageName);
    }

    [ComVisible(false)]
    public delegate void IClientPresenceInformationEvents_OnSubscribedUserPresenceStateChangedEventHandler([In] int hr, [In] int ePresenceStateChangeType, [In] [MarshalAs(UnmanagedType.BStr)] string bstrResourceList, [In] int lStateLength, [In] [MarshalAs(UnmanagedType.BStr)] string pszPresenceState);

    [ComVisible(false)]
    public delegate void ICollaborationLinkEvents_OnInvitationEventHandler([In] [MarshalAs(UnmanagedType.BStr)] string bstrGUID, [In] [MarshalAs(UnmanagedType.BStr)] string bstrCallerAlias, [In] [MarshalAs(UnmanagedType.BStr)] string bstrCallerURI);

    [ComVisible(false)]
    public delegate void ICollaborationLinkEvents_OnACKEventHandler([In] [ComAliasName("VelbeNo.CLMgrLib.COLLABORATIONMSGTYPE")] COLLABORATIONMSGTYPE collaborationType, [In] [MarshalAs(UnmanagedType.BStr)] string bstrGUID, [In] [MarshalAs(UnmanagedType.BStr)] string bstrURL, [In] [MarshalAs(UnmanagedType.BStr)] string bstrPageName);

    // _Event interfaces: managed code subscribes with +=, and the event provider named in
    // ComEventInterface connects each handler to the COM object's connection point.

    [ComEventInterface(typeof(IClientLineMgrEventsDisp), typeof(IClientLineMgrEventsDisp_EventProvider)), ComVisible(false)]
    public interface IClientLineMgrEventsDisp_Event
    {
        event IClientLineMgrEventsDisp_DispOnLineMgrNotificationEventHandler DispOnLineMgrNotification;
    }

    [ComEventInterface(typeof(IClientLineMgrEventsPub), typeof(IClientLineMgrEventsPub_EventProvider)), ComVisible(false)]
    public interface IClientLineMgrEventsPub_Event
    {
        event IClientLineMgrEventsPub_PubOnLineMgrNotificationEventHandler PubOnLineMgrNotification;
    }

    [ComEventInterface(typeof(IClientPresenceInformationEvents), typeof(IClientPresenceInformationEvents_EventProvider)), ComVisible(false)]
    public interface IClientPresenceInformationEvents_Event
    {
        event IClientPresenceInformationEvents_OnSubscribedUserPresenceStateChangedEventHandler OnSubscribedUserPresenceStateChanged;
    }

    [ComEventInterface(typeof(IChatClientEvents), typeof(IChatClientEvents_EventProvider)), ComVisible(false)]
    public interface IChatClientEvents_Event
    {
        event IChatClientEvents_MsgEventEventHandler MsgEvent;
    }

    [ComEventInterface(typeof(IChatClientListEvents), typeof(IChatClientListEvents_EventProvider)), ComVisible(false)]
    public interface IChatClientListEvents_Event
    {
        event IChatClientListEvents_MsgEventEventHandler MsgEvent;
    }

    [ComEventInterface(typeof(ICollaborationLinkEvents), typeof(ICollaborationLinkEvents_EventProvider)), ComVisible(false)]
    public interface ICollaborationLinkEvents_Event
    {
        event ICollaborationLinkEvents_OnInvitationEventHandler OnInvitation;
        event ICollaborationLinkEvents_OnACKEventHandler OnACK;
    }

    // The files hold no event provider for the two video source interfaces.
    [ComVisible(false)]
    public interface IVideoLinkEvents_Event
    {
        event IVideoLinkEvents_OnIncomingVideoEventHandler OnIncomingVideo;
        event IVideoLinkEvents_OnReleaseIncomingVideoSessionEventHandler OnReleaseIncomingVideoSession;
        event IVideoLinkEvents_OnReleaseOutgoingVideoSessionEventHandler OnReleaseOutgoingVideoSession;
    }

    [ComVisible(false)]
    public interface IVideoSessionEvents_Event
    {
        event IVideoSessionEvents_OnStartVideoAckEventHandler OnStartVideoAck;
        event IVideoSessionEvents_OnStopVideoAckEventHandler OnStopVideoAck;
        event IVideoSessionEvents_OnStoppedVideoEventHandler OnStoppedVideo;
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientLineMgrEx8
    {
        void SetVolume([In] int iVolume);
        void GetVolume(out int piVolume);
        void IncrementVolume();
        void DecrementVolume();
        void SetMicLevel([In] int iVolume);
        void GetMicLevel(out int piVolume);
        void GetAudioMode(out int piAudioMode);
        void GetAvailableWaveDevicesEx([In, Out] ref uint pMaxDevices, [ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescriptionEx")] out CLMgrSoundDeviceDescriptionEx pSoundDevices, out uint pNumReturned);
        void UseWaveDevices([ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescriptionEx"), In] ref CLMgrSoundDeviceDescriptionEx pVoiceDevice, [ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescriptionEx"), In] ref CLMgrSoundDeviceDescriptionEx pHandsFreeDevice, [ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescriptionEx"), In] ref CLMgrSoundDeviceDescriptionEx pRingingDevice, [In] int bConfigure, [In] int bPnPEnable);
        void GetUsedWaveDevices([ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescriptionEx")] out CLMgrSoundDeviceDescriptionEx pVoiceDevice, [ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescriptionEx")] out CLMgrSoundDeviceDescriptionEx pHandsFreeDevice, [ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescriptionEx")] out CLMgrSoundDeviceDescriptionEx pRingingDevice);
        void IsAudioConfigured(out int pbConfigured, out int pbIsPnPDevice, out int pbPnPDevicePresent);
        void StartAudioPnP([In] int bForcePnPDevice);
        void SetAudioMode([In] int iAudioMode);
        void SetMicAdjustMode([In] int bEnable);
        void PlaySoundFileDx([MarshalAs(UnmanagedType.BStr), In] string sFileName, [In] int bPlayLoop, [In] int iLoopInterval);
        void StopPlaySoundFileDx();
        void CheckSoundFileDx([MarshalAs(UnmanagedType.BStr), In] string sFileName);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientLineMgrEx9
    {
        void AddTraceModule([MarshalAs(UnmanagedType.BStr), In] string sTraceModule, out int piTraceModule);
        void TraceLine([In] int iTraceModule, [In] int iTraceLevel, [In] int ulThisPointer, [In] int ulConnectionId, [MarshalAs(UnmanagedType.BStr), In] string sTraceLine);
        void GetConfigBuffer([In] uint Maxlen, out byte pBuf, out uint pLenNeeded);
        void JournalAddInSupported(out int bSupported);
        void CreateJournalEntry([MarshalAs(UnmanagedType.BStr), In] string Subject, [MarshalAs(UnmanagedType.BStr), In] string Body, [In] int lDuration, [MarshalAs(UnmanagedType.BStr), In] string sCharging, [In] System.DateTime StartDate, [In] int bPopUp);
        void ContactAddInSupported(out int bSupported);
        void ShowContact([MarshalAs(UnmanagedType.BStr), In] string Number, [MarshalAs(UnmanagedType.BStr), In] string Name, [In] int bCreateIfNotExists, [In] int bPopUp);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientLineMgrPub
    {
        void PubInit([MarshalAs(UnmanagedType.BStr), In] string ServerName);
        void PubRegisterUser([MarshalAs(UnmanagedType.BStr), In] string UserName, out int pUserId);
        void PubReleaseUser([In] int userId);
        void PubGetNumberOfLines(out int pNumberOfLines);
        void PubSetNumberOfLines([In] int NumberOfLines);
        void PubGetLine([In] int iLineNumber, [MarshalAs(UnmanagedType.Interface)] out IClientLinePub ppIClientLinePub);
        void PubGetSelectedLineNumber(out int piLineNumber);
        void PubSelectLineNumber([In] int iLineNumber);
        void PubGetSelectedLine([MarshalAs(UnmanagedType.Interface)] out IClientLinePub ppIClientLine);
        void PubSelectLine([MarshalAs(UnmanagedType.Interface), In] IClientLinePub pIClientLine);
        void PubSwitchToLineNumber([In] int iLineNumber);
        void PubSwitchToLine([MarshalAs(UnmanagedType.Interface), In] IClientLinePub pIClientLine);
        void PubGetMicroEnabled(out int pbEnabled);
        void PubSetMicroEnabled([In] int bEnabled);
        void PubGetSpeakerEnabled(out int pbEnabled);
        void PubSetSpeakerEnabled([In] int bEnabled);
        void PubRegisterMessageTarget([In] int hWnd, [In] int dwThreadId);
        void PubUnRegisterMessageTarget([In] int hWnd, [In] int dwThreadId);
        void PubPickupGroupNotificationCall([In] int LineNumber);
        void PubGetGroupNotificationDetails([ComAliasName("VelbeNo.CLMgrLib.PubCLMgrGroupNotificationDetails")] out PubCLMgrGroupNotificationDetails pDetails);
        void PubIsServerUp(out int pIsServerUp);
        void PubGetNumberOfExtensions(out int pNumberOfExtensions);
        void PubGetExtension([In] int iIndex, [MarshalAs(UnmanagedType.BStr)] out string pExtension);
        void PubGetNumberOfSpeedDials(out int pNumberOfSpeedDials);
        void PubGetSpeedDialName([In] int iIndex, [MarshalAs(UnmanagedType.BStr)] out string pName);
        void PubGetSpeedDialNumber([In] int iIndex, [MarshalAs(UnmanagedType.BStr)] out string pNumber);
        void PubGetSpeedDialState([In] int iIndex, out int pState);
        void PubSimpleDial([MarshalAs(UnmanagedType.BStr), In] string dialstring);
        void PubResolveNumber([MarshalAs(UnmanagedType.BStr), In] string Number, [MarshalAs(UnmanagedType.BStr)] out string pName);
        void PubConvertNumber([In] uint Style, [MarshalAs(UnmanagedType.BStr), In] string NumberFrom, [MarshalAs(UnmanagedType.BStr)] out string pNumberTo);
        void PubGetDialParams([MarshalAs(UnmanagedType.BStr)] out string pCountryCode, [MarshalAs(UnmanagedType.BStr)] out string pAreaCode, [MarshalAs(UnmanagedType.BStr)] out string pPublicAccessPrefix, [MarshalAs(UnmanagedType.BStr)] out string pLongDistanceCallPrefix, [MarshalAs(UnmanagedType.BStr)] out string pInternationCallPrefix);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientLineMgrPub2
    {
        void PubInitEx([MarshalAs(UnmanagedType.BStr), In] string ServerName, [MarshalAs(UnmanagedType.BStr), In] string BackupServerName);
        void PubGetServerFromAutoDetection([MarshalAs(UnmanagedType.BStr)] out string psServer, [MarshalAs(UnmanagedType.BStr)] out string psBackupServer, out int pbAutoDetectionEnabled, out int pbServerAvailable);
        void PubGetLogonInfo([MarshalAs(UnmanagedType.BStr)] out string psServer, [MarshalAs(UnmanagedType.BStr)] out string psUser);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientLineMgrPub3
    {
        void PubCreateConference([In] int iConferenceLine);
        void PubJoinAllToConference([In] int bCreateConference);
        void PubConferenceRunning(out int pbConferenceRunning);
        void PubGetConferenceLine([MarshalAs(UnmanagedType.Interface)] out IClientLinePub ppIClientLine, out int piLineNumber);
        void PubJoinLineToConference([In] int iLine);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientLineMgrPub4
    {
        void PubPlaySoundFile([MarshalAs(UnmanagedType.BStr), In] string sFileName, [In] int bPlayLoop, [In] int iLoopInterval);
        void PubStopPlaySoundFile();
        void PubPlayToRtp([MarshalAs(UnmanagedType.BStr), In] string sFullPath, [In] int bLoop, [In] uint dwPause);
        void PubStopPlayToRtp();
        void PubRecordFromRtp([MarshalAs(UnmanagedType.BStr), In] string sFullPath, [In] int bAppend, [In] int bAddLocalSounds);
        void PubStopRecordFromRtp();
        void PubExternalHookStateChanged([In] int bNewHookState, [In] int iHookDeviceId);
        void PubSkinPhoneCommand([In] uint dwCommandId, [In] uint dwButtonId);
        void PubSkinGetActionAreaState([In] uint dwCommandId, [In] uint dwButtonId, out uint pdwActionAreaState);
        void PubSkinGetInfoDetail([In] uint dwDetailIndex, [MarshalAs(UnmanagedType.BStr)] out string pInfoDetail);
        void PubPostMessage([In] uint message, [In] uint wParam, [In] uint lParam);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientLineMgrPub5
    {
        void PubGetCallbackOnBusyNotifyDetails([ComAliasName("VelbeNo.CLMgrLib.PubCLMgrCallbackOnBusyNotifyDetails")] out PubCLMgrCallbackOnBusyNotifyDetails pDetails);
        void PubPickupCallbackOnBusyNotification([In] int LineNumber);
        void PubRejectCallbackOnBusyNotification();
        void PubSimpleDialEx([MarshalAs(UnmanagedType.BStr), In] string dialstring, [In] int LineNumber);
        void PubRequestCallbackOnBusy([MarshalAs(UnmanagedType.BStr), In] string PeerNumber, [MarshalAs(UnmanagedType.BStr), In] string PeerName);
        void PubVoicemailRemoteInquiry();
        void PubRegisterChatMessageReader(out uint dwReaderID);
        void PubSendChatMessage([ComAliasName("VelbeNo.CLMgrLib.PubCLMgrChatMsg"), In] PubCLMgrChatMsg ChatMessage);
        void PubReadChatMessage([In] uint dwReaderID, [ComAliasName("VelbeNo.CLMgrLib.PubCLMgrChatMsg")] out PubCLMgrChatMsg pChatMessage);
        void PubAcknowledgeChatMessage([ComAliasName("VelbeNo.CLMgrLib.PubCLMgrChatMsgAck"), In] PubCLMgrChatMsgAck ChatMessageAcknowledge);
        void PubUnRegisterChatMessageReader([In] uint dwReaderID);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientLineMgrPub6
    {
        void PubSimpleDialEx2([MarshalAs(UnmanagedType.BStr), In] string dialstring, [In] int LineNumber, [In] int bProcessNumber, [MarshalAs(UnmanagedType.BStr), In] string Name);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientLineMgrPub7
    {
        void PubPlaySoundFileDxEx([MarshalAs(UnmanagedType.BStr), In] string sFileName, [In] int bPlayLoop, [In] int iLoopInterval, [In] int iPosition, [In] int bPercent, [In] int bPauseImmediately, [In] int iDevice);
        void PubPausePlaySoundFileDxEx();
        void PubContinuePlaySoundFileDxEx();
        void PubStopPlaySoundFileDxEx();
        void PubRewindPlaySoundFileDxEx();
        void PubGetPositionPlaySoundFileDxEx(out int piDuration, out int piPosition, out int piPercent);
        void PubSetPositionPlaySoundFileDxEx([In] int iPosition, [In] int bPercent);
        void PubSkipPositionPlaySoundFileDxEx([In] int iDelta);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientLineMgrPub8
    {
        void PubAddTraceModule([MarshalAs(UnmanagedType.BStr), In] string sTraceModule, out int piTraceModule);
        void PubTraceLine([In] int iTraceModule, [In] int iTraceLevel, [In] int ulThisPointer, [In] int ulConnectionId, [MarshalAs(UnmanagedType.BStr), In] string sTraceLine);
        void PubSetVolume([In] int iVolume);
        void PubGetVolume(out int piVolume);
        void PubIncrementVolume();
        void PubDecrementVolume();
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientLineMgrPub9
    {
        void PubGetPlayingSoundFileDxEx([MarshalAs(UnmanagedType.BStr)] out string pVal);
        void PubRepeatVoicemailPlayerAudioMode([In] int iAudioMode);
        void PubRepeatVoicemailPlayerProceedMeter([In] int iPercent);
        void PubCreateMediastreamingLink([MarshalAs(UnmanagedType.BStr)] out string pMsLinkId);
        void PubDeleteMediastreamingLink([MarshalAs(UnmanagedType.BStr), In] string MsLinkId);
        void PubGetServerCallContext([In] int LineNumber, [MarshalAs(UnmanagedType.BStr)] out string pSrvCallCtx);
        void PubSetServerCallContext([In] int LineNumber, [MarshalAs(UnmanagedType.BStr), In] string pSrvCallCtx);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientPresenceInformation
    {
        void GetUserPresenceInfo([MarshalAs(UnmanagedType.BStr), In] string bstrId, out int iUserId, out int iSiteId, [MarshalAs(UnmanagedType.BStr)] out string bstrUsername, out int iStatus, [MarshalAs(UnmanagedType.BStr)] out string bstrStatusText);
        void SubscribeUserPresence([In] uint uiCookie, [In] int iUserId, [In] int iSiteId);
        void UnsubscribeUserPresence([In] uint uiCookie, [In] int iUserId, [In] int iSiteId);
        void GetOwnEmailAddress([MarshalAs(UnmanagedType.BStr)] out string bstrEmailAddress);
        void GetStatusNames([MarshalAs(UnmanagedType.Struct)] out object pvStatusNames, out int piLocaleId);
        void UnsubscribeAll([In] uint dwCookie);
        void LookupUserEmailAddress([MarshalAs(UnmanagedType.BStr), In] string bstrId);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientLinePub
    {
        void PubHookOff();
        void PubHookOn();
        void PubPressHook();
        void PubDial([In, MarshalAs(UnmanagedType.BStr)] string dialstring);
        void PubHold();
        void PubActivate();
        void PubDirectCall();
        void PubJoinConference([MarshalAs(UnmanagedType.Interface), In] IClientLinePub pIConferenceLine);
        void PubTransferCall([MarshalAs(UnmanagedType.Interface), In] IClientLinePub pITargetLine);
        void PubForwardCall([In, MarshalAs(UnmanagedType.BStr)] string dialstring);
        void PubGetState(out int piState);
        void PubGetDetails([ComAliasName("VelbeNo.CLMgrLib.PubCLMgrLineDetails")] out PubCLMgrLineDetails pDetails);
        void PubGetLastCallDetails([ComAliasName("VelbeNo.CLMgrLib.PubCLMgrCallDetails")] out PubCLMgrCallDetails pDetails);
        void PubGetIncomingExtension([MarshalAs(UnmanagedType.BStr)] out string pExtension);
        void PubGetOutgoingExtension([MarshalAs(UnmanagedType.BStr)] out string pExtension);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientLinePub2
    {
        void PubEnable([In] int bEnable);
        void PubGetDetailsEx([ComAliasName("VelbeNo.CLMgrLib.PubCLMgrLineDetailsEx"), In, Out] ref PubCLMgrLineDetailsEx pDetails);
        void PubGetLastCallDetailsEx([ComAliasName("VelbeNo.CLMgrLib.PubCLMgrCallDetailsEx"), In, Out] ref PubCLMgrCallDetailsEx pDetails);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientLinePub3
    {
        void PubRequestCallbackAuto();
        void PubGetDetailsEx2([In, Out, ComAliasName("VelbeNo.CLMgrLib.PubCLMgrLineDetailsEx2")] ref PubCLMgrLineDetailsEx2 pDetails);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientLinePub4
    {
        void PubStartRecording();
        void PubStopRecording();
        void PubSetMediastreamingLink([In, MarshalAs(UnmanagedType.BStr)] string MsLinkId);
        void PubHookOffEx([In, MarshalAs(UnmanagedType.BStr)] string CallerId, [In] int SuppressRedialListEntry, [In, MarshalAs(UnmanagedType.BStr)] string CallerIdOverride);
        void PubPlaySoundFile([In, MarshalAs(UnmanagedType.BStr)] string sFileName, [In] int bPlayLoop, [In] int iLoopInterval);
        void PubStopPlaySoundFile();
        void PubRecordSoundFile([In, MarshalAs(UnmanagedType.BStr)] string sFileName, [In] int bAppend);
        void PubStopRecordSoundFile();
    }

    // Structs and enums. Date/time: the layout of __MIDL___MIDL_itf_CLMgr_0000_0000_0003 (SCLMGR_DATETIME).

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct __MIDL___MIDL_itf_CLMgr_0002_0178_0012
    {
        public ushort year;
        public byte month;
        public byte day;
        public byte hour;
        public byte minute;
        public byte second;
    }

    /// <summary>Layout of CLMGRSIMPLECALLINFOSTRUC (__MIDL___MIDL_itf_CLMgr_0000_0000_0001).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CLMgrLineDetails
    {
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerName;
        [MarshalAs(UnmanagedType.BStr)] public string m_sCalledExtension;
        [MarshalAs(UnmanagedType.BStr)] public string m_sCalledName;
        public int m_bCallWasRedirected;
        [MarshalAs(UnmanagedType.BStr)] public string m_sRedirectedFromNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sRedirectedFromName;
    }

    /// <summary>Layout of CLMgrLineDetails, as PubGetDetails mirrors GetDetails.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PubCLMgrLineDetails
    {
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerName;
        [MarshalAs(UnmanagedType.BStr)] public string m_sCalledExtension;
        [MarshalAs(UnmanagedType.BStr)] public string m_sCalledName;
        public int m_bCallWasRedirected;
        [MarshalAs(UnmanagedType.BStr)] public string m_sRedirectedFromNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sRedirectedFromName;
    }

    /// <summary>Layout of CLMGRDETAILEDCALLINFOSTRUCT (__MIDL___MIDL_itf_CLMgr_0000_0000_0006).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CLMgrLineDetailsEx
    {
        [MarshalAs(UnmanagedType.BStr)] public string m_sAcknowledgedDialstring;
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerName;
        public uint m_dwPeerIpAddress;
        [MarshalAs(UnmanagedType.BStr)] public string m_sCalledExtension;
        [MarshalAs(UnmanagedType.BStr)] public string m_sCalledName;
        public int m_bIsDirectCall;
        public int m_bCallWasRedirected;
        public int m_bIsGroupCall;
        public int m_bIsRecording;
        public int m_bIsOutgoing;
        public int m_bIsInternalCall;
        [MarshalAs(UnmanagedType.BStr)] public string m_sRedirectedFromNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sRedirectedFromName;
        public int m_bIsBlindCallTransferDestination;
        [MarshalAs(UnmanagedType.BStr)] public string m_sBlindCallTransferSourceNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sBlindCallTransferSourceName;
        [MarshalAs(UnmanagedType.BStr)] public string m_sChargingDetails;
        public int m_iNuberOfConferenceParticipants;
        public int m_DiscReason;
        public __MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_ConnectionStartTime;
        public __MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_ConnectionFinishedTime;
    }

    /// <summary>Layout of CLMgrLineDetailsEx3, as PubGetDetailsEx (in/out) mirrors GetDetailsEx3.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4), ComConversionLoss]
    public struct PubCLMgrLineDetailsEx
    {
        [MarshalAs(UnmanagedType.BStr)] public string m_sAcknowledgedDialstring;
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerName;
        public uint m_dwPeerIpAddress;
        [MarshalAs(UnmanagedType.BStr)] public string m_sCalledExtension;
        [MarshalAs(UnmanagedType.BStr)] public string m_sCalledName;
        public int m_bIsDirectCall;
        public int m_bCallWasRedirected;
        public int m_bIsGroupCall;
        public int m_bIsRecording;
        public int m_bIsOutgoing;
        public int m_bIsInternalCall;
        [MarshalAs(UnmanagedType.BStr)] public string m_sRedirectedFromNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sRedirectedFromName;
        public int m_bIsBlindCallTransferDestination;
        [MarshalAs(UnmanagedType.BStr)] public string m_sBlindCallTransferSourceNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sBlindCallTransferSourceName;
        [MarshalAs(UnmanagedType.BStr)] public string m_sChargingDetails;
        public int m_iNuberOfConferenceParticipants;
        public int m_DiscReason;
        public __MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_ConnectionStartTime;
        public __MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_ConnectionFinishedTime;
        public uint m_CallId;
        public int m_HistoryItemsArraySize;
        public int m_NumHistoryItems;
        public int m_NumHistoryItemsAvailable;
        [ComConversionLoss] public IntPtr m_CallHistoryItems;
    }

    /// <summary>Layout of CLMgrLineDetailsEx4, as PubGetDetailsEx2 (in/out) mirrors GetDetailsEx4.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4), ComConversionLoss]
    public struct PubCLMgrLineDetailsEx2
    {
        [MarshalAs(UnmanagedType.BStr)] public string m_sAcknowledgedDialstring;
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerName;
        public uint m_dwPeerIpAddress;
        [MarshalAs(UnmanagedType.BStr)] public string m_sCalledExtension;
        [MarshalAs(UnmanagedType.BStr)] public string m_sCalledName;
        public int m_bIsDirectCall;
        public int m_bCallWasRedirected;
        public int m_bIsGroupCall;
        public int m_bIsRecording;
        public int m_bIsOutgoing;
        public int m_bIsInternalCall;
        public int m_bCallbackRequested;
        public int m_bCallbackOnBusyRequested;
        [MarshalAs(UnmanagedType.BStr)] public string m_sRedirectedFromNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sRedirectedFromName;
        public int m_bIsBlindCallTransferDestination;
        [MarshalAs(UnmanagedType.BStr)] public string m_sBlindCallTransferSourceNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sBlindCallTransferSourceName;
        [MarshalAs(UnmanagedType.BStr)] public string m_sChargingDetails;
        public int m_iNuberOfConferenceParticipants;
        public int m_DiscReason;
        public __MIDL___MIDL_itf_CLMgr_0002_0178_0012 m_ConnectionStartTime;
        public __MIDL___MIDL_itf_CLMgr_0002_0178_0012 m_ConnectionFinishedTime;
        public uint m_CallId;
        public int m_HistoryItemsArraySize;
        public int m_NumHistoryItems;
        public int m_NumHistoryItemsAvailable;
        [ComConversionLoss] public IntPtr m_CallHistoryItems;
    }

    /// <summary>Layout of PubCLMgrCallDetails (CLMGRCALLHISTORYINFOSTRUCT).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CLMgrCallDetails
    {
        [MarshalAs(UnmanagedType.BStr)] public string m_sLastCallLcrPrefix;
        [MarshalAs(UnmanagedType.BStr)] public string m_sLastCallOriginatingExtension;
        [MarshalAs(UnmanagedType.BStr)] public string m_sLastCallChargingDetails;
        [MarshalAs(UnmanagedType.BStr)] public string m_sLastCallPeersPbxUserName;
        [MarshalAs(UnmanagedType.BStr)] public string m_sLastCallPeersNumber;
        public __MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_LastCallStartTime;
        public __MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_LastCallFinishedTime;
        public int m_LastCallIsOutgoing;
        public int m_LastCallWasConnected;
        public int m_LastCallDiscReason;
    }

    /// <summary>Layout of PubCLMgrCallDetailsEx (CLMGRCALLHISTORYINFOSTRUCTEX).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4), ComConversionLoss]
    public struct CLMgrCallDetailsEx
    {
        [MarshalAs(UnmanagedType.BStr)] public string m_sLastCallLcrPrefix;
        [MarshalAs(UnmanagedType.BStr)] public string m_sLastCallOriginatingExtension;
        [MarshalAs(UnmanagedType.BStr)] public string m_sLastCallChargingDetails;
        [MarshalAs(UnmanagedType.BStr)] public string m_sLastCallPeersPbxUserName;
        [MarshalAs(UnmanagedType.BStr)] public string m_sLastCallPeersNumber;
        public __MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_LastCallStartTime;
        public __MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_LastCallFinishedTime;
        public int m_LastCallIsOutgoing;
        public int m_LastCallWasConnected;
        public int m_LastCallDiscReason;
        public uint m_LastCallId;
        public int m_LastCallHistoryItemsArraySize;
        public int m_LastCallNumHistoryItems;
        public int m_LastCallNumHistoryItemsAvailable;
        [ComConversionLoss] public IntPtr m_LastCallCallHistoryItems;
    }

    /// <summary>Layout of PubCLMgrCallDetailsEx (CLMGRCALLHISTORYINFOSTRUCTEX).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4), ComConversionLoss]
    public struct CLMgrCallDetailsEx3
    {
        [MarshalAs(UnmanagedType.BStr)] public string m_sLastCallLcrPrefix;
        [MarshalAs(UnmanagedType.BStr)] public string m_sLastCallOriginatingExtension;
        [MarshalAs(UnmanagedType.BStr)] public string m_sLastCallChargingDetails;
        [MarshalAs(UnmanagedType.BStr)] public string m_sLastCallPeersPbxUserName;
        [MarshalAs(UnmanagedType.BStr)] public string m_sLastCallPeersNumber;
        public __MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_LastCallStartTime;
        public __MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_LastCallFinishedTime;
        public int m_LastCallIsOutgoing;
        public int m_LastCallWasConnected;
        public int m_LastCallDiscReason;
        public uint m_LastCallId;
        public int m_LastCallHistoryItemsArraySize;
        public int m_LastCallNumHistoryItems;
        public int m_LastCallNumHistoryItemsAvailable;
        [ComConversionLoss] public IntPtr m_LastCallCallHistoryItems;
    }

    /// <summary>Layout of PubCLMgrGroupNotificationDetails.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CLMgrGroupNotificationDetails
    {
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerName;
        [MarshalAs(UnmanagedType.BStr)] public string m_sCalledExtension;
        [MarshalAs(UnmanagedType.BStr)] public string m_sCalledName;
        public int m_bCallWasRedirected;
        [MarshalAs(UnmanagedType.BStr)] public string m_sRedirectedFromNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sRedirectedFromName;
    }

    /// <summary>Layout of CLMgrGroupNotificationDetails; no file gives the extension's fields.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CLMgrGroupNotificationDetailsEx
    {
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerName;
        [MarshalAs(UnmanagedType.BStr)] public string m_sCalledExtension;
        [MarshalAs(UnmanagedType.BStr)] public string m_sCalledName;
        public int m_bCallWasRedirected;
        [MarshalAs(UnmanagedType.BStr)] public string m_sRedirectedFromNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sRedirectedFromName;
    }

    /// <summary>Layout of PubCLMgrCallbackOnBusyNotifyDetails.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CLMgrCallbackOnBusyNotifyDetails
    {
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerNumber;
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerName;
    }

    /// <summary>Layout of PubCLMgrChatMsg (CLMGR_MESSAGEINFOSTRUCT).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CLMgrChatMsg
    {
        public uint m_ulMessageId;
        [MarshalAs(UnmanagedType.BStr)] public string m_sMessageText;
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerName;
        public uint m_dwPeerIpAddress;
    }

    /// <summary>Layout of PubCLMgrChatMsgAck.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CLMgrChatMsgAck
    {
        public uint m_ulMessageId;
        [MarshalAs(UnmanagedType.BStr)] public string m_sPeerName;
        public uint m_dwPeerIpAddress;
    }

    /// <summary>Layout of CLMgrSoundDeviceDescription; no file gives the extension's fields.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CLMgrSoundDeviceDescriptionEx
    {
        [MarshalAs(UnmanagedType.BStr)] public string m_bstrVisibleDeviceName;
        public int m_bHasPlayer;
        public int m_bHasRecorder;
        public int m_bHasMixer;
        [MarshalAs(UnmanagedType.BStr)] public string m_bstrDeviceIdPlayer;
        [MarshalAs(UnmanagedType.BStr)] public string m_bstrDeviceIdRecorder;
        [MarshalAs(UnmanagedType.BStr)] public string m_bstrMixerName;
    }

    // No file gives the fields of these structs or the values of these enums.

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CLMgrCapabilities { }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CLMGRVERSIONINFO { }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CLMgrCallbackListItem { }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SClPBXAttributes { }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SClUserAttributes { }

    public enum SClLineManagerType { }

    public enum SClDataLocations { }

    /// <summary>Entity type of CLMgrQualifiedEntityID.</summary>
    public enum __MIDL___MIDL_itf_CLMgr_0000_0048_0035 { }

}
