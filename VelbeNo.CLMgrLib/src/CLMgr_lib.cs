/*
 * Declares managed bindings to a COM telephony client library. The coclasses have extern methods
 * and events with no managed body, so the runtime forwards each call to the COM object identified
 * by the class Guid. TapiClientLineMgrClass is marked creatable, and its methods return further
 * interfaces such as IClPBX, IClUser and IClientLine2 through out parameters, so callers move from
 * the manager to per-user and per-line objects. No state lives on the managed side, and because
 * the methods return void, a failing HRESULT surfaces as an exception. The enums and sequential
 * structs carry data across that boundary and must match the native layout field for field, so
 * their order, types and Pack values cannot be changed on their own.
 */
namespace VelbeNo.CLMgrLib
{
    #region URT type definitions
    #region Classes

    /// <remarks>
    /// Coclass TapiClientLineMgrClass exposing interface _TapiClientLineMgr
    /// </remarks>
    [System.Runtime.InteropServices.Guid("F8E552B4-4C00-11D3-80BC-00105A653379")]
    [System.Runtime.InteropServices.TypeLibType((System.Int16)(
        System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate))]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class TapiClientLineMgrClass :
        IClientLineMgr2,
        TapiClientLineMgr
    {
        // _TapiClientLineMgr.Init method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Init(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)][System.Runtime.InteropServices.In()] System.String ServerName,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IClPBX ppIClPbx);

        // _TapiClientLineMgr.ReInit method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void ReInit(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IClPBX ppIClPbx,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IClUser ppIClUser);

        // _TapiClientLineMgr.GetLineManagerType method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetLineManagerType(
            [System.Runtime.InteropServices.ComAliasName("VelbeNo.CLMgrLib.SClLineManagerType")] out SClLineManagerType pLineManagerType);

        // _TapiClientLineMgr.GetTapiLineCount method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetTapiLineCount(out System.Int32 piTapiLineCount);

        // _TapiClientLineMgr.GetTapiLineInfo method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetTapiLineInfo(
            [System.Runtime.InteropServices.In()] System.Int32 iTapiLine,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out System.String psTapiLineName,
            out System.UInt32 pTapiLineId);

        // _TapiClientLineMgr.RegisterServiceWatchdog method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void RegisterServiceWatchdog(
            [System.Runtime.InteropServices.In()] System.UInt32 timeout);

        // _TapiClientLineMgr.GetTapiMSNCount method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetTapiMSNCount(out System.Int32 piTapiMsnCount);

        // _TapiClientLineMgr.GetTapiMSN method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetTapiMSN(
            [System.Runtime.InteropServices.In()] System.Int32 iMsnNo,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out System.String psTapiMsn);

        // _TapiClientLineMgr.RegisterUser method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void RegisterUser(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)][System.Runtime.InteropServices.In()] System.String PbxUserName,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IClUser ppIClUser,
            out System.UInt32 pulUserId,
            [System.Runtime.InteropServices.In()][System.Runtime.InteropServices.Out()] ref System.UInt32 pMaxUsers,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out System.String pszPBXUser,
            out System.UInt32 pNumReturned);

        // _TapiClientLineMgr.RegisterSecondaryUser method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void RegisterSecondaryUser(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)][System.Runtime.InteropServices.In()] System.String PbxUserName,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)][System.Runtime.InteropServices.In()] System.String NtUserName,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)][System.Runtime.InteropServices.In()] System.String NtPassword,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IClUser ppIClUser,
            out System.UInt32 pulUserId);

        // _TapiClientLineMgr.ReleaseUser method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void ReleaseUser(
            [System.Runtime.InteropServices.In()] System.UInt32 ulUserId);

        // _TapiClientLineMgr.GetLineCount method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetLineCount(out System.Int32 piLineCount);

        // _TapiClientLineMgr.GetLine method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetLine(
            [System.Runtime.InteropServices.In()] System.Int32 iLineNumber,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IClientLine2 ppIClientLine);

        // _TapiClientLineMgr.GetAllLines method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetAllLines(
            [System.Runtime.InteropServices.In()] System.Int32 iSizeOfArray,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IClientLine2 ppIClientLines);

        // _TapiClientLineMgr.SelectLine method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SelectLine(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)][System.Runtime.InteropServices.In()] IClientLine2 pIClientLine,
            System.Int32 bAutoHookOff);

        // _TapiClientLineMgr.SelectLineByNumber method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SelectLineByNumber(
            [System.Runtime.InteropServices.In()] System.Int32 LineNumber,
            System.Int32 bAutoHookOff);

        // _TapiClientLineMgr.GetSelectedLine method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetSelectedLine(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IClientLine2 ppIClientLine,
            out System.Int32 piLineNumber);

        // _TapiClientLineMgr.GetStates method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetStates(
            [System.Runtime.InteropServices.In()] System.Int32 iSizeOfArray,
            [System.Runtime.InteropServices.ComAliasName("VelbeNo.CLMgrLib.CLMgrLineStates")] out CLMgrLineStates piStates);

        // _TapiClientLineMgr.RegisterMessageTarget method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void RegisterMessageTarget(
            [System.Runtime.InteropServices.In()] System.UInt32 hWnd,
            [System.Runtime.InteropServices.In()] System.UInt32 dwThreadId);

        // _TapiClientLineMgr.UnRegisterMessageTarget method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void UnRegisterMessageTarget(
            [System.Runtime.InteropServices.In()] System.UInt32 hWnd,
            [System.Runtime.InteropServices.In()] System.UInt32 dwThreadId);

        // _TapiClientLineMgr.GetCapabilites method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetCapabilites(
            [System.Runtime.InteropServices.ComAliasName("VelbeNo.CLMgrLib.CLMgrCapabilities")] out CLMgrCapabilities pCapabilities);

        // _TapiClientLineMgr.PlaySoundFile method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void PlaySoundFile(
            [System.Runtime.InteropServices.ComAliasName("VelbeNo.CLMgrLib.SClDataLocations")][System.Runtime.InteropServices.In()] SClDataLocations Location,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)][System.Runtime.InteropServices.In()] System.String sFileName,
            [System.Runtime.InteropServices.In()] System.Int32 bPlayLoop,
            [System.Runtime.InteropServices.In()] System.Int32 iLoopInterval,
            [System.Runtime.InteropServices.In()] System.UInt32 dwVolume);
        
        // _TapiClientLineMgr.SetWaveEndpointLevel method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetWaveEndpointLevel(
            [System.Runtime.InteropServices.In()] System.UInt32 dwVolume,
            [System.Runtime.InteropServices.In()] System.Int32 bSaveToConfiguration);

        // _TapiClientLineMgr.SetWaveEndpointRingingLevel method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetWaveEndpointRingingLevel(
            [System.Runtime.InteropServices.In()] System.UInt32 dwVolume,
            [System.Runtime.InteropServices.In()] System.Int32 bSaveToConfiguration);

        // _TapiClientLineMgr.StopPlaySoundFile method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void StopPlaySoundFile();

        // _TapiClientLineMgr.RecordSoundFile method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void RecordSoundFile(
            [System.Runtime.InteropServices.ComAliasName("VelbeNo.CLMgrLib.SClDataLocations")][System.Runtime.InteropServices.In()] SClDataLocations Location,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)][System.Runtime.InteropServices.In()] System.String sFileName);

        // _TapiClientLineMgr.StopRecordSoundFile method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void StopRecordSoundFile();

        // _TapiClientLineMgr.GetVersion method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetVersion(
            [System.Runtime.InteropServices.ComAliasName("VelbeNo.CLMgrLib.CLMGRVERSIONINFO")] out CLMGRVERSIONINFO pdvi);

        // _TapiClientLineMgr.ReloadLocalSettings method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void ReloadLocalSettings();

        // _TapiClientLineMgr.SwitchWaveDevices method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SwitchWaveDevices(
            [System.Runtime.InteropServices.In()] System.Int32 EnableMicro,
            [System.Runtime.InteropServices.In()] System.Int32 EnableSpeaker);

        // _TapiClientLineMgr.GetWaveDevicesStates method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetWaveDevicesStates(out System.Int32 MicroEnabled, out System.Int32 SpeakerEnabled);

        // _TapiClientLineMgr.IsServerUp method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void IsServerUp();

        // _TapiClientLineMgr.EnableNotificationSounds method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void EnableNotificationSounds(
            [System.Runtime.InteropServices.In()] System.Int32 bEnable);

        // _TapiClientLineMgr.SetHandleHookEvents method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetHandleHookEvents(
            [System.Runtime.InteropServices.In()] System.Int32 bEnable);

        // _TapiClientLineMgr.GetGroupNotificationDetails method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetGroupNotificationDetails(
            [System.Runtime.InteropServices.ComAliasName("VelbeNo.CLMgrLib.CLMgrGroupNotificationDetails")] out CLMgrGroupNotificationDetails pDetails);

        // _TapiClientLineMgr.PickupGroupNotificationCall method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void PickupGroupNotificationCall(
            [System.Runtime.InteropServices.In()] System.Int32 LineNumber);

        // _TapiClientLineMgr.GetNamekeyStates method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetNamekeyStates(
            [System.Runtime.InteropServices.In()] System.Int32 iSizeOfArray,
            [System.Runtime.InteropServices.ComAliasName("VelbeNo.CLMgrLib.CLMgrNameKeyStates")] out CLMgrNameKeyStates piStates);

        // _TapiClientLineMgr.GetNamekeyState method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetNamekeyState(
            [System.Runtime.InteropServices.In()] System.Int32 iNameKey,
            [System.Runtime.InteropServices.ComAliasName("VelbeNo.CLMgrLib.CLMgrNameKeyStates")] out CLMgrNameKeyStates piState);

        // _TapiClientLineMgr.SendClientShutDownRequest method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SendClientShutDownRequest();
    }
    #endregion

    #region VideoResult
    /// <remarks>
    /// enum VideoResult
    /// </remarks>
    public enum VIDEORESULT
    {
        /// <summary>
        /// Unlike VIDEOSESSIONSTATES below, this enum starts at zero, so a default-initialized
        /// VIDEORESULT field or variable reads as VideoResultNone rather than as an unnamed number.
        /// </summary>
        VideoResultNone = 0,
        /// <summary>
        /// Every member has an explicit value and crosses the boundary as the enum's Int32
        /// underlying type, so the numbers, not the member names, are what must agree with the
        /// native side; renaming a member is harmless, renumbering is not.
        /// </summary>
        VideoResultOK = 1,
        VideoResultFailed = 2,
        VideoResultDeny = 3,
    }
    #endregion

    #region VideoSessionStates
    /// <remarks>
    /// enum VideoSessionStates
    /// </remarks>
    public enum VIDEOSESSIONSTATES
    {
        /// <summary>
        /// Numbering starts at 1, so default(VIDEOSESSIONSTATES), which is 0, matches no member: a
        /// switch over the named members falls through for it, and Enum.IsDefined returns false for
        /// it.
        /// </summary>
        VideoSessionNone = 1,
        VideoSessionPending = 2,
        VideoSessionRunning = 3,
        VideoSessionSuspended = 4,
        /// <summary>
        /// VideoSessionFailure is the highest value, 5, so any defined value lies in the range 1 to
        /// 5; a raw Int32 outside that range still casts to this enum without error.
        /// </summary>
        VideoSessionFailure = 5,
    }
    #endregion

    #region VideoLink
    /// <remarks>
    /// Coclass VideoLinkClass
    /// </remarks>
    [System.Runtime.InteropServices.Guid("F8E555F1-4C00-11D3-80BC-00105A653379")]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfaces("VelbeNo.CLMgrLib.IVideoLinkEvents\0\0")]
    public class VideoLinkClass :
        IVideoLink,
        VideoLink,
        IVideoLinkEvents_Event
    {
        /// <summary>
        /// The events are extern like the methods. Adding or removing a handler goes through
        /// IVideoLinkEvents_Event to the COM source interface named in ComSourceInterfaces, a
        /// null-delimited list of interface names. A handler therefore runs when the COM object
        /// raises the matching callback, not from any managed code in this namespace.
        /// </summary>
        public virtual extern event IVideoLinkEvents_OnIncomingVideoEventHandler OnIncomingVideo;
        public virtual extern event IVideoLinkEvents_OnReleaseIncomingVideoSessionEventHandler OnReleaseIncomingVideoSession;
        public virtual extern event IVideoLinkEvents_OnReleaseOutgoingVideoSessionEventHandler OnReleaseOutgoingVideoSession;
        // IVideoLink.DestroyOutgoingVideoSession method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId((System.Int32)(3))]
        public virtual extern void DestroyOutgoingVideoSession(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)][System.Runtime.InteropServices.In()] System.Object pVal);

        // IVideoLink.DestroyIncomingVideoSession method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId((System.Int32)(4))]
        public virtual extern void DestroyIncomingVideoSession(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)][System.Runtime.InteropServices.In()] System.Object pVal);
    }
    #endregion

    #region VideoSession
    /// <remarks>
    /// Coclass VideoSessionClass
    /// </remarks>
    [System.Runtime.InteropServices.Guid("F8E555EE-4C00-11D3-80BC-00105A653379")]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfaces("VelbeNo.CLMgrLib.IVideoSessionEvents\0\0")]
    public class VideoSessionClass :
        IVideoSession,
        VideoSession,
        IVideoSessionEvents_Event
    {
        /// <summary>
        /// Same extern event pattern as VideoLinkClass, bound to the IVideoSessionEvents source
        /// interface. Each of the three events has its own delegate type, so a handler attached to
        /// one receives none of the callbacks delivered to the other two.
        /// </summary>
        public virtual extern event IVideoSessionEvents_OnStartVideoAckEventHandler OnStartVideoAck;
        public virtual extern event IVideoSessionEvents_OnStopVideoAckEventHandler OnStopVideoAck;
        public virtual extern event IVideoSessionEvents_OnStoppedVideoEventHandler OnStoppedVideo;
        // IVideoSession.StartVideo method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId((System.Int32)(2))]
        public virtual extern void StartVideo();

        // IVideoSession.StopVideo method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId((System.Int32)(3))]
        public virtual extern void StopVideo();

        // IVideoSession.SuspendVideo method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId((System.Int32)(4))]
        public virtual extern void SuspendVideo();

        // IVideoSession.ResumeVideo method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId((System.Int32)(5))]
        public virtual extern void ResumeVideo();
    }
    #endregion

    #region ComIf.CLMGRSIMPLECALLINFOSTRUC
    /// <remarks>
    /// struct
    /// </remarks>
    [System.Runtime.InteropServices.StructLayout((System.Runtime.InteropServices.LayoutKind)(System.Runtime.InteropServices.LayoutKind.Sequential), Pack = 4)]
    public struct __MIDL___MIDL_itf_CLMgr_0000_0000_0001
    {
        /// <summary>
        /// Each BStr field is marshaled as a COM BSTR. Going to native code, a System.String is
        /// copied into a newly allocated BSTR and a null string becomes a null pointer; coming
        /// back, the BSTR contents are copied into a new managed string.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sPeerNumber;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sPeerName;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sCalledExtension;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sCalledName;
        /// <summary>
        /// Int32 fixes this field at four bytes in the sequential layout, independent of how a C#
        /// bool would be marshaled. Under Pack = 4 with 8-byte pointers, the four strings take
        /// offsets 0, 8, 16 and 24, this field takes 32, and the next string starts at 36 instead
        /// of 40, giving a 52-byte struct; with 4-byte pointers the same fields give 28 bytes.
        /// </summary>
        public System.Int32 m_bCallWasRedirected;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sRedirectedFromNumber;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sRedirectedFromName;
    }
    #endregion

    #region ComIf.SCLMGR_DATETIME
    /// <remarks>
    /// struct
    /// </remarks>
    [System.Runtime.InteropServices.StructLayout((System.Runtime.InteropServices.LayoutKind)(System.Runtime.InteropServices.LayoutKind.Sequential), Pack = 2)]
    public struct __MIDL___MIDL_itf_CLMgr_0000_0000_0003
    {
        /// <summary>
        /// With Pack = 2, one UInt16 and five Byte fields sit at offsets 0, 2, 3, 4, 5 and 6. That
        /// is seven bytes of data plus one padding byte, so the struct is 8 bytes with 2-byte
        /// alignment, and every struct below that embeds it counts it as 8 bytes.
        /// </summary>
        public System.UInt16 year;
        /// <summary>
        /// Month, day, hour, minute and second are single bytes holding 0 to 255, and nothing here
        /// checks that they form a real date or time. Passing values such as month 0 or hour 25 to
        /// the DateTime constructor throws ArgumentOutOfRangeException, so conversion has to handle
        /// that case.
        /// </summary>
        public System.Byte month;
        public System.Byte day;
        public System.Byte hour;
        public System.Byte minute;
        public System.Byte second;
    }
    #endregion

    #region ComIf.CL_HISTORYITEM_TYPE
    /// <remarks>
    /// enum SCL_HISTORYITEM_TYPE
    /// </remarks>
    public enum __MIDL___MIDL_itf_CLMgr_0000_0000_0004
    {
        /// <summary>
        /// Members are numbered 0 through 9 with no gaps. A raw Int32 from native code can be
        /// range-checked against 0 and 9 before casting; a cast by itself accepts any number.
        /// </summary>
        PubHITIncomingCall = 0,
        PubHITOutgoingCall = 1,
        PubHITConnect = 2,
        PubHITHold = 3,
        PubHITConference = 4,
        PubHITTransferCall = 5,
        PubHITTransferFailed = 6,
        PubHITBlindTransferCall = 7,
        PubHITBlindTransferFailed = 8,
        /// <summary>
        /// PubHITDisconnect, at 9, is the highest defined value in this enum.
        /// </summary>
        PubHITDisconnect = 9,
    }
    #endregion

    #region ComIf.CLMGR_HISTORYITEM
    /// <remarks>
    /// struct
    /// </remarks>
    [System.Runtime.InteropServices.StructLayout((System.Runtime.InteropServices.LayoutKind)(System.Runtime.InteropServices.LayoutKind.Sequential), Pack = 4)]
    public struct __MIDL___MIDL_itf_CLMgr_0000_0000_0005
    {
        /// <summary>
        /// With Pack = 4, the enum occupies offsets 0 to 3, the embedded date-time struct 4 to 11,
        /// m_DiscReason 12 to 15, and the first string pointer starts at 16. With 4-byte pointers
        /// the struct is 24 bytes; with 8-byte pointers the second string starts at 24 and the
        /// struct is 32 bytes.
        /// </summary>
        public VelbeNo.CLMgrLib.__MIDL___MIDL_itf_CLMgr_0000_0000_0004 m_HistoryItemType;
        public VelbeNo.CLMgrLib.__MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_Timestamp;
        /// <summary>
        /// The disconnect reason is kept as a plain Int32, so no enum in this namespace limits or
        /// names its values.
        /// </summary>
        public System.Int32 m_DiscReason;
        /// <summary>
        /// Both peer strings follow the same BSTR copying as every other string field here; a null
        /// string on either side becomes null on the other.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_PeersNumber;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_PeersName;
    }
    #endregion

    #region ComIf.CLMGRDETAILEDCALLINFOSTRUCT
    /// <remarks>
    /// struct
    /// </remarks>
    [System.Runtime.InteropServices.StructLayout((System.Runtime.InteropServices.LayoutKind)(System.Runtime.InteropServices.LayoutKind.Sequential), Pack = 4)]
    public struct __MIDL___MIDL_itf_CLMgr_0000_0000_0006
    {
        /// <summary>
        /// The order of fields from here through m_ConnectionFinishedTime is repeated in
        /// __MIDL___MIDL_itf_CLMgr_0000_0000_0007 and, with an extra m_sReceivedDtmfDigits in
        /// second place, in __MIDL___MIDL_itf_CLMgr_0000_0000_0008. Nothing in code ties the three
        /// together, so a change to a shared field must be made in each struct by hand.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sAcknowledgedDialstring;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sPeerNumber;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sPeerName;
        /// <summary>
        /// m_dwPeerIpAddress is a bare UInt32, and its byte order is not stated by this
        /// declaration; that order has to be settled before the value is turned into an IPAddress
        /// or printed as dotted octets.
        /// </summary>
        public System.UInt32 m_dwPeerIpAddress;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sCalledExtension;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sCalledName;
        /// <summary>
        /// The six Int32 fields from m_bIsDirectCall through m_bIsInternalCall lie back to back, 24
        /// bytes with no padding under Pack = 4. Inserting a field anywhere in this run moves every
        /// later offset.
        /// </summary>
        public System.Int32 m_bIsDirectCall;
        public System.Int32 m_bCallWasRedirected;
        public System.Int32 m_bIsGroupCall;
        public System.Int32 m_bIsRecording;
        public System.Int32 m_bIsOutgoing;
        public System.Int32 m_bIsInternalCall;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sRedirectedFromNumber;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sRedirectedFromName;
        /// <summary>
        /// This Int32 sits between two groups of strings; with 8-byte pointers, Pack = 4 lets the
        /// following string start at the next 4-byte boundary instead of padding to 8.
        /// </summary>
        public System.Int32 m_bIsBlindCallTransferDestination;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sBlindCallTransferSourceNumber;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sBlindCallTransferSourceName;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sChargingDetails;
        /// <summary>
        /// Sequential marshaling goes by field order and type, not by name, so renaming this or any
        /// field leaves the native layout unchanged, while reordering or retyping it does not.
        /// </summary>
        public System.Int32 m_iNuberOfConferenceParticipants;
        public System.Int32 m_DiscReason;
        /// <summary>
        /// After m_DiscReason the offset is already a multiple of 4, so the two embedded date-time
        /// structs add no padding and take 8 bytes each at the end of the struct.
        /// </summary>
        public VelbeNo.CLMgrLib.__MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_ConnectionStartTime;
        public VelbeNo.CLMgrLib.__MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_ConnectionFinishedTime;
    }
    #endregion

    #region ComIf.CLMGRREGISTEREDCALLINFOSTRUCT
    /// <remarks>
    /// struct
    /// </remarks>
    [System.Runtime.InteropServices.ComConversionLoss()]
    [System.Runtime.InteropServices.StructLayout((System.Runtime.InteropServices.LayoutKind)(System.Runtime.InteropServices.LayoutKind.Sequential), Pack = 4)]
    public struct __MIDL___MIDL_itf_CLMgr_0000_0000_0007
    {
        /// <summary>
        /// ComConversionLoss on this struct records that the type library import could not describe
        /// one member fully; here that member is m_CallHistoryItems, which was imported as a bare
        /// IntPtr.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sAcknowledgedDialstring;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sPeerNumber;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sPeerName;
        public System.UInt32 m_dwPeerIpAddress;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sCalledExtension;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sCalledName;
        public System.Int32 m_bIsDirectCall;
        public System.Int32 m_bCallWasRedirected;
        public System.Int32 m_bIsGroupCall;
        public System.Int32 m_bIsRecording;
        public System.Int32 m_bIsOutgoing;
        public System.Int32 m_bIsInternalCall;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sRedirectedFromNumber;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sRedirectedFromName;
        public System.Int32 m_bIsBlindCallTransferDestination;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sBlindCallTransferSourceNumber;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sBlindCallTransferSourceName;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sChargingDetails;
        public System.Int32 m_iNuberOfConferenceParticipants;
        public System.Int32 m_DiscReason;
        public VelbeNo.CLMgrLib.__MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_ConnectionStartTime;
        public VelbeNo.CLMgrLib.__MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_ConnectionFinishedTime;
        /// <summary>
        /// m_CallId and the fields after it are appended to the shape shared with
        /// __MIDL___MIDL_itf_CLMgr_0000_0000_0006, so all earlier fields keep the same offsets as
        /// in that struct.
        /// </summary>
        public System.UInt32 m_CallId;
        /// <summary>
        /// m_HistoryItemsArraySize, m_NumHistoryItems and m_NumHistoryItemsAvailable are plain
        /// counters. The marshaler does not use them to size anything, so any read through
        /// m_CallHistoryItems has to be bounded by hand.
        /// </summary>
        public System.Int32 m_HistoryItemsArraySize;
        public System.Int32 m_NumHistoryItems;
        public System.Int32 m_NumHistoryItemsAvailable;
        /// <summary>
        /// m_CallHistoryItems is copied as a raw pointer value. The marshaler neither follows nor
        /// frees it, and this declaration records neither the element type nor who owns the memory
        /// it points to.
        /// </summary>
        [System.Runtime.InteropServices.ComConversionLoss()]
        public System.IntPtr m_CallHistoryItems;
    }
    #endregion

    #region ComIf.CLMGRUNREGISTEREDCALLINFOSTRUCT
    /// <remarks>
    /// struct
    /// </remarks>
    [System.Runtime.InteropServices.ComConversionLoss()]
    [System.Runtime.InteropServices.StructLayout((System.Runtime.InteropServices.LayoutKind)(System.Runtime.InteropServices.LayoutKind.Sequential), Pack = 4)]
    public struct __MIDL___MIDL_itf_CLMgr_0000_0000_0008
    {
        /// <summary>
        /// This struct has the same shape as __MIDL___MIDL_itf_CLMgr_0000_0000_0007 except for
        /// m_sReceivedDtmfDigits in second place, which shifts every later field by one pointer (4
        /// or 8 bytes). Code that reads it from raw memory must use this type's own offsets, for
        /// example through Marshal.OffsetOf, and not those of the other struct.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sAcknowledgedDialstring;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sReceivedDtmfDigits;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sPeerNumber;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sPeerName;
        public System.UInt32 m_dwPeerIpAddress;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sCalledExtension;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sCalledName;
        public System.Int32 m_bIsDirectCall;
        public System.Int32 m_bCallWasRedirected;
        public System.Int32 m_bIsGroupCall;
        public System.Int32 m_bIsRecording;
        public System.Int32 m_bIsOutgoing;
        public System.Int32 m_bIsInternalCall;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sRedirectedFromNumber;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sRedirectedFromName;
        public System.Int32 m_bIsBlindCallTransferDestination;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sBlindCallTransferSourceNumber;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sBlindCallTransferSourceName;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sChargingDetails;
        public System.Int32 m_iNuberOfConferenceParticipants;
        public System.Int32 m_DiscReason;
        public VelbeNo.CLMgrLib.__MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_ConnectionStartTime;
        public VelbeNo.CLMgrLib.__MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_ConnectionFinishedTime;
        /// <summary>
        /// As in __MIDL___MIDL_itf_CLMgr_0000_0000_0007, the counters that follow are plain values
        /// and do not size anything.
        /// </summary>
        public System.UInt32 m_CallId;
        public System.Int32 m_HistoryItemsArraySize;
        public System.Int32 m_NumHistoryItems;
        public System.Int32 m_NumHistoryItemsAvailable;
        /// <summary>
        /// As in the registered-call struct, the pointer below is copied as a bare value: the
        /// marshaler does not follow or free it, and any items must be read from native memory by
        /// hand.
        /// </summary>
        [System.Runtime.InteropServices.ComConversionLoss()]
        public System.IntPtr m_CallHistoryItems;
    }
    #endregion

    #region ComIf.CLMGRCALLHISTORYINFOSTRUCT
    /// <remarks>
    /// struct
    /// </remarks>
    [System.Runtime.InteropServices.StructLayout((System.Runtime.InteropServices.LayoutKind)(System.Runtime.InteropServices.LayoutKind.Sequential), Pack = 4)]
    public struct __MIDL___MIDL_itf_CLMgr_0000_0000_0009
    {
        /// <summary>
        /// Unlike __MIDL___MIDL_itf_CLMgr_0000_0000_0010, this struct has no raw pointer field, so
        /// marshaling copies every field and leaves nothing to read from native memory afterward.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sLastCallLcrPrefix;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sLastCallOriginatingExtension;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sLastCallChargingDetails;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sLastCallPeersPbxUserName;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sLastCallPeersNumber;
        /// <summary>
        /// The five strings before this field end at offset 20 with 4-byte pointers or 40 with
        /// 8-byte pointers; the two date-time structs then take 8 bytes each.
        /// </summary>
        public VelbeNo.CLMgrLib.__MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_LastCallStartTime;
        public VelbeNo.CLMgrLib.__MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_LastCallFinishedTime;
        /// <summary>
        /// The three Int32 values close the struct. That gives 20 + 16 + 12 = 48 bytes with 4-byte
        /// pointers and 40 + 16 + 12 = 68 bytes with 8-byte pointers, since Pack = 4 allows a size
        /// that is a multiple of 4.
        /// </summary>
        public System.Int32 m_LastCallIsOutgoing;
        public System.Int32 m_LastCallWasConnected;
        public System.Int32 m_LastCallDiscReason;
    }
    #endregion

    #region ComIf.CLMGRCALLHISTORYINFOSTRUCTEX
    /// <remarks>
    /// struct
    /// </remarks>
    [System.Runtime.InteropServices.ComConversionLoss()]
    [System.Runtime.InteropServices.StructLayout((System.Runtime.InteropServices.LayoutKind)(System.Runtime.InteropServices.LayoutKind.Sequential), Pack = 4)]
    public struct __MIDL___MIDL_itf_CLMgr_0000_0000_0010
    {
        /// <summary>
        /// The first ten fields repeat __MIDL___MIDL_itf_CLMgr_0000_0000_0009 exactly and so sit at
        /// the same offsets. m_LastCallId, three counters and a pointer are then appended, which is
        /// why this struct carries ComConversionLoss and the other does not.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sLastCallLcrPrefix;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sLastCallOriginatingExtension;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sLastCallChargingDetails;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sLastCallPeersPbxUserName;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sLastCallPeersNumber;
        public VelbeNo.CLMgrLib.__MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_LastCallStartTime;
        public VelbeNo.CLMgrLib.__MIDL___MIDL_itf_CLMgr_0000_0000_0003 m_LastCallFinishedTime;
        public System.Int32 m_LastCallIsOutgoing;
        public System.Int32 m_LastCallWasConnected;
        public System.Int32 m_LastCallDiscReason;
        /// <summary>
        /// From m_LastCallId on, the layout matches the tail of the registered-call struct: a
        /// UInt32, three Int32 counters and then a pointer, all 4-byte aligned under Pack = 4.
        /// </summary>
        public System.UInt32 m_LastCallId;
        public System.Int32 m_LastCallHistoryItemsArraySize;
        public System.Int32 m_LastCallNumHistoryItems;
        public System.Int32 m_LastCallNumHistoryItemsAvailable;
        /// <summary>
        /// The pointer below gets the same handling as m_CallHistoryItems in the call-info structs:
        /// it is copied as a raw value, the counters above do not bound it, and reading the items
        /// means walking native memory by hand.
        /// </summary>
        [System.Runtime.InteropServices.ComConversionLoss()]
        public System.IntPtr m_LastCallCallHistoryItems;
    }
    #endregion

    #region ComIf.CLMGRGROUPNOTIFICATIONDETAILS
    /// <remarks>
    /// struct
    /// </remarks>
    [System.Runtime.InteropServices.StructLayout((System.Runtime.InteropServices.LayoutKind)(System.Runtime.InteropServices.LayoutKind.Sequential), Pack = 4)]
    public struct __MIDL___MIDL_itf_CLMgr_0000_0000_0015
    {
        /// <summary>
        /// Holds only two BSTR fields, so the struct is 8 bytes with 4-byte pointers or 16 with
        /// 8-byte pointers, and marshaling it is just two string copies.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sPeerNumber;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sPeerName;
    }
    #endregion

    #region ComIf.CLMGR_MESSAGEINFOSTRUCT
    /// <remarks>
    /// struct
    /// </remarks>
    [System.Runtime.InteropServices.StructLayout((System.Runtime.InteropServices.LayoutKind)(System.Runtime.InteropServices.LayoutKind.Sequential), Pack = 4)]
    public struct __MIDL___MIDL_itf_CLMgr_0000_0000_0016
    {
        /// <summary>
        /// m_ulMessageId sits at offset 0. With 8-byte pointers and Pack = 4, the two strings start
        /// at 4 and 12, not 8 and 16, and m_dwPeerIpAddress lands at 20, giving 24 bytes; with
        /// 4-byte pointers the offsets are 0, 4, 8 and 12, giving 16 bytes.
        /// </summary>
        public System.UInt32 m_ulMessageId;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sMessageText;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public System.String m_sPeerName;
        /// <summary>
        /// This is the same bare UInt32 address value as in the call-info structs, and its byte
        /// order is again not fixed by the declaration.
        /// </summary>
        public System.UInt32 m_dwPeerIpAddress;
    }
    #endregion

    #endregion
}
