/*
 * Declares the managed binding for a native line-manager object that is reached through its
 * IUnknown vtable, so each call below goes straight to the native implementation. Init takes a
 * server name and returns the PBX interface, and ReInit returns both the PBX and user interfaces.
 * From the same object a caller can register users, enumerate and select lines, read states, and
 * drive sound playback, recording and device switching. Every method returns void, so a failing
 * HRESULT from the native side surfaces as an exception rather than as a return value.
 */
namespace VelbeNo.CLMgrLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The GUID must match the native interface identifier. Because the interface is IUnknown-based
    /// with no dispatch, the declaration order of the methods below fixes each one's vtable slot,
    /// so reordering, inserting or removing a member would send every later call to the wrong
    /// native function.
    /// </summary>
    [ComImport, Guid("F8E552F6-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientLineMgr2
    {
        /// <summary>
        /// InternalCall marks the method as having no managed body. The runtime routes the call
        /// through the COM object's vtable slot for this position.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Init([In, MarshalAs(UnmanagedType.BStr)] string ServerName, [MarshalAs(UnmanagedType.Interface)] out IClPBX ppIClPbx);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ReInit([MarshalAs(UnmanagedType.Interface)] out IClPBX ppIClPbx, [MarshalAs(UnmanagedType.Interface)] out IClUser ppIClUser);
        /// <summary>
        /// ComAliasName only records the native type name of the enum. It does not change how the
        /// out value is marshaled.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetLineManagerType([ComAliasName("VelbeNo.CLMgrLib.SClLineManagerType")] out SClLineManagerType pLineManagerType);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetTapiLineCount(out int piTapiLineCount);
        /// <summary>
        /// The line index goes in, and the line's name comes back as a BSTR marshaled to a managed
        /// string, together with its numeric id.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetTapiLineInfo([In] int iTapiLine, [MarshalAs(UnmanagedType.BStr)] out string psTapiLineName, out uint pTapiLineId);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RegisterServiceWatchdog([In] uint timeout);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetTapiMSNCount(out int piTapiMsnCount);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetTapiMSN([In] int iMsnNo, [MarshalAs(UnmanagedType.BStr)] out string psTapiMsn);
        /// <summary>
        /// pMaxUsers is read and written: the caller passes a value in and receives a possibly
        /// changed value back. The call also returns the user interface, its numeric id, a name
        /// string and a count.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RegisterUser([In, MarshalAs(UnmanagedType.BStr)] string PbxUserName, [MarshalAs(UnmanagedType.Interface)] out IClUser ppIClUser, out uint pulUserId, [In, Out] ref uint pMaxUsers, [MarshalAs(UnmanagedType.BStr)] out string pszPBXUser, out uint pNumReturned);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RegisterSecondaryUser([In, MarshalAs(UnmanagedType.BStr)] string PbxUserName, [In, MarshalAs(UnmanagedType.BStr)] string NtUserName, [In, MarshalAs(UnmanagedType.BStr)] string NtPassword, [MarshalAs(UnmanagedType.Interface)] out IClUser ppIClUser, out uint pulUserId);
        /// <summary>
        /// The id type matches the pulUserId returned by RegisterUser and RegisterSecondaryUser.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ReleaseUser([In] uint ulUserId);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetLineCount(out int piLineCount);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetLine([In] int iLineNumber, [MarshalAs(UnmanagedType.Interface)] out IClientLine2 ppIClientLine);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetAllLines([In] int iSizeOfArray, [MarshalAs(UnmanagedType.Interface)] out IClientLine2 ppIClientLines);
        /// <summary>
        /// bAutoHookOff is a plain 32-bit int rather than a marshaled bool, so the integer flag
        /// value is passed through unchanged. The same holds for every other b-prefixed int
        /// parameter in this interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SelectLine([In, MarshalAs(UnmanagedType.Interface)] IClientLine2 pIClientLine, int bAutoHookOff);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SelectLineByNumber([In] int LineNumber, int bAutoHookOff);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetSelectedLine([MarshalAs(UnmanagedType.Interface)] out IClientLine2 ppIClientLine, out int piLineNumber);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetStates([In] int iSizeOfArray, [ComAliasName("VelbeNo.CLMgrLib.CLMgrLineStates")] out CLMgrLineStates piStates);
        /// <summary>
        /// The window handle and thread id are both passed as 32-bit unsigned values.
        /// UnRegisterMessageTarget takes the same pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RegisterMessageTarget([In] uint hWnd, [In] uint dwThreadId);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void UnRegisterMessageTarget([In] uint hWnd, [In] uint dwThreadId);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCapabilites([ComAliasName("VelbeNo.CLMgrLib.CLMgrCapabilities")] out CLMgrCapabilities pCapabilities);
        /// <summary>
        /// Location is an enum value passed by value. bPlayLoop is an int flag, and dwVolume is
        /// unsigned, so negative volumes cannot be expressed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PlaySoundFile([In, ComAliasName("VelbeNo.CLMgrLib.SClDataLocations")] SClDataLocations Location, [In, MarshalAs(UnmanagedType.BStr)] string sFileName, [In] int bPlayLoop, [In] int iLoopInterval, [In] uint dwVolume);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetWaveEndpointLevel([In] uint dwVolume, [In] int bSaveToConfiguration);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetWaveEndpointRingingLevel([In] uint dwVolume, [In] int bSaveToConfiguration);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void StopPlaySoundFile();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RecordSoundFile([In, ComAliasName("VelbeNo.CLMgrLib.SClDataLocations")] SClDataLocations Location, [In, MarshalAs(UnmanagedType.BStr)] string sFileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void StopRecordSoundFile();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetVersion([ComAliasName("VelbeNo.CLMgrLib.CLMGRVERSIONINFO")] out CLMGRVERSIONINFO pdvi);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ReloadLocalSettings();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SwitchWaveDevices([In] int EnableMicro, [In] int EnableSpeaker);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetWaveDevicesStates(out int MicroEnabled, out int SpeakerEnabled);
        /// <summary>
        /// The method has no out value, so a caller can observe its result only through whether the
        /// call throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void IsServerUp();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void EnableNotificationSounds([In] int bEnable);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetHandleHookEvents([In] int bEnable);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetGroupNotificationDetails([ComAliasName("VelbeNo.CLMgrLib.CLMgrGroupNotificationDetails")] out CLMgrGroupNotificationDetails pDetails);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PickupGroupNotificationCall([In] int LineNumber);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetNamekeyStates([In] int iSizeOfArray, [ComAliasName("VelbeNo.CLMgrLib.CLMgrNameKeyStates")] out CLMgrNameKeyStates piStates);
        /// <summary>
        /// This method returns the state of a single name key chosen by index. It reports through
        /// the same enum type that GetNamekeyStates uses.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetNamekeyState([In] int iNameKey, [ComAliasName("VelbeNo.CLMgrLib.CLMgrNameKeyStates")] out CLMgrNameKeyStates piState);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SendClientShutDownRequest();
    }
}
