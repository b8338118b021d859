/*
 * Declares managed views of COM interfaces so .NET code can drive telephone lines and client
 * settings held by a native component. IClientLineDisp and IClientConfig are dual interfaces.
 * Callers can bind to them through the vtable or late through IDispatch using the DispIds.
 * IClientLine2 and IClientLineEx to IClientLineEx4 derive from IUnknown only, so they bind by
 * vtable slot alone. Nothing is stored here: each call is marshalled straight to the COM object,
 * and a failing HRESULT comes back as a .NET exception.
 */
using System;
using System.Runtime.InteropServices;

namespace VelbeNo
{
	namespace CLMgrLib
	{
		/// <summary>
		/// No InterfaceType is given, so the runtime treats this as dual: the declaration order
		/// must match the native vtable, and the DispIds matter only for late-bound calls. Gaps in
		/// the numbering, such as 10 jumping to 42, are harmless because each method names its own
		/// id.
		/// </summary>
		[ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual), Guid("F8E5536C-4C00-11D3-80BC-00105A653379")]
		public interface IClientLineDisp
		{
			[DispId(1)]
			void DispHookOff();
			[DispId(2)]
			void DispHookOn();
			[DispId(3)]
			void DispPressHook();
			/// <summary>
			/// The managed string is converted to a BSTR for the duration of the call.
			/// </summary>
			[DispId(4)]
			void DispDial([In, MarshalAs(UnmanagedType.BStr)] string dialstring);
			[DispId(5)]
			void DispHold();
			[DispId(6)]
			void DispActivate();
			[DispId(7)]
			void DispDirectCall();
			/// <summary>
			/// Marshalled as a plain IDispatch pointer, so any object exposing IDispatch is
			/// accepted here. IClientLine2.JoinConference instead requires the typed interface.
			/// </summary>
			[DispId(8)]
			void DispJoinConference([In, MarshalAs(UnmanagedType.IDispatch)] object pIConferenceLine);
			[DispId(9)]
			void DispTransferCall([In, MarshalAs(UnmanagedType.IDispatch)] object pITargetLine);
			[DispId(10)]
			void DispForwardCall([In, MarshalAs(UnmanagedType.BStr)] string dialstring);
			/// <summary>
			/// Flags are passed as 32-bit ints, so no boolean conversion happens and the caller
			/// picks the numeric value.
			/// </summary>
			[DispId(42)]
			void DispEnable([In] int bEnable);
			[DispId(46)]
			void DispRequestCallbackAuto();
			[DispId(47)]
			void DispStartRecording();
			[DispId(48)]
			void DispStopRecording();
			[DispId(49)]
			void DispSetMediastreamingLink([In, MarshalAs(UnmanagedType.BStr)] string MsLinkId);
			[DispId(50)]
			void DispHookOffEx([In, MarshalAs(UnmanagedType.BStr)] string CallerId, [In] int SuppressRedialListEntry, [In, MarshalAs(UnmanagedType.BStr)] string CallerIdOverride);
			[DispId(51)]
			void DispPlaySoundFile([In, MarshalAs(UnmanagedType.BStr)] string sFileName, [In] int bPlayLoop, [In] int iLoopInterval);
			[DispId(52)]
			void DispStopPlaySoundFile();
			[DispId(53)]
			void DispRecordSoundFile([In, MarshalAs(UnmanagedType.BStr)] string sFileName, [In] int bAppend);
			[DispId(54)]
			void DispStopRecordSoundFile();
			[DispId(58)]
			void DispSendDtmf([In, MarshalAs(UnmanagedType.BStr)] string dialstring, [In] int bInband);
			[DispId(59)]
			void DispSetDtmfDetectionMode([In] int iDtmfMode);
			[DispId(61)]
			void DispHookOffEx2([In, MarshalAs(UnmanagedType.BStr)] string CallerId, [In] int SuppressRedialListEntry, [In, MarshalAs(UnmanagedType.BStr)] string CallerIdOverride, [In, MarshalAs(UnmanagedType.BStr)] string CallerNameOverride);
			[DispId(62)]
			void DispHookOnEx([In] int iReason);
		}

		/// <summary>
		/// IUnknown-based, so each method is reached by its slot after QueryInterface, AddRef and
		/// Release in declaration order. Reordering or inserting a member would call the wrong
		/// native function.
		/// </summary>
		[ComImport, Guid("F8E552F5-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		public interface IClientLine2
		{
			void HookOff();
			void HookOn();
			void PressHook();
			void Dial([In, MarshalAs(UnmanagedType.BStr)] string dialstring);
			void Hold([In] int HoldMusic);
			void Activate();
			void DirectCall();
			/// <summary>
			/// The argument must be an object that implements IClientLine2, because it is
			/// marshalled as that exact interface pointer.
			/// </summary>
			void JoinConference([In, MarshalAs(UnmanagedType.Interface)] IClientLine2 pIConferenceLine);
			void TransferCall([In, MarshalAs(UnmanagedType.Interface)] IClientLine2 pITargetLine);
			void ForwardCall([In, MarshalAs(UnmanagedType.BStr)] string dialstring);
			/// <summary>
			/// With PreserveSig left off, the native HRESULT is checked and turned into an
			/// exception, and the out value is filled only on success.
			/// </summary>
			void GetState([ComAliasName("VelbeNo.CLMgrLib.CLMgrLineStates")] out CLMgrLineStates piState);
			void GetDetails([ComAliasName("VelbeNo.CLMgrLib.CLMgrLineDetails")] out CLMgrLineDetails pDetails);
			void GetLastCallDetails([ComAliasName("VelbeNo.CLMgrLib.CLMgrCallDetails")] out CLMgrCallDetails pDetails);
		}

		/// <summary>
		/// To use these members, a caller casts a line object to this interface, which triggers
		/// QueryInterface. The cast throws InvalidCastException if the object lacks it.
		/// </summary>
		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("F8E55342-4C00-11D3-80BC-00105A653379")]
		public interface IClientLineEx
		{
			void HookOffSilent();
			void RequestCallback();
			void RequestCallbackOnBusy();
			void StartRecording();
			void StopRecording();
			void GetDetailsEx([ComAliasName("VelbeNo.CLMgrLib.CLMgrLineDetailsEx")] out CLMgrLineDetailsEx pDetails);
		}

		[ComImport, Guid("F8E55369-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		public interface IClientLineEx2
		{
			void GetDetailsEx2([ComAliasName("VelbeNo.CLMgrLib.CLMgrLineDetailsEx2")] out CLMgrLineDetailsEx2 pDetails);
			void GetLastCallDetailsEx([ComAliasName("VelbeNo.CLMgrLib.CLMgrCallDetailsEx")] out CLMgrCallDetailsEx pDetails);
		}

		[ComImport, Guid("F8E553E0-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		public interface IClientLineEx3
		{
			void Enable([In] int bEnable);
			/// <summary>
			/// Unlike the out getters above, the struct is marshalled both ways, so whatever the
			/// caller sets is seen by the native method before the results are copied back.
			/// </summary>
			void GetDetailsEx3([In, Out, ComAliasName("VelbeNo.CLMgrLib.CLMgrLineDetailsEx3")] ref CLMgrLineDetailsEx3 pDetails);
			void GetLastCallDetailsEx3([In, Out, ComAliasName("VelbeNo.CLMgrLib.CLMgrCallDetailsEx3")] ref CLMgrCallDetailsEx3 pDetails);
		}

		[ComImport, Guid("F8E55408-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		public interface IClientLineEx4
		{
			void RequestCallbackAuto();
			void GetDetailsEx4([In, Out, ComAliasName("VelbeNo.CLMgrLib.CLMgrLineDetailsEx4")] ref CLMgrLineDetailsEx4 pDetails);
		}

		/// <summary>
		/// Dual like IClientLineDisp, so vtable order and the DispIds must both match the native
		/// type.
		/// </summary>
		[ComImport, Guid("F8E554CD-4C00-11D3-80BC-00105A653379"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
		public interface IClientConfig
		{
			[DispId(47)]
			void BeginUpdate();
			[DispId(48)]
			void EndUpdate();
			/// <summary>
			/// DateTime is marshalled as an OLE Automation DATE by default.
			/// </summary>
			[DispId(52)]
			void DeleteRedialEntry([In] int Idx, [In] DateTime Time);
			[DispId(53)]
			void DeleteCallerEntry([In] int Idx, [In] DateTime Time);
			[DispId(54)]
			void DeleteRedialList();
			[DispId(55)]
			void DeleteCallerList();
			/// <summary>
			/// The native retval surfaces as this int return because PreserveSig is off.
			/// </summary>
			[DispId(57)]
			int IsFeatureInstalled([In, MarshalAs(UnmanagedType.BStr)] string Guid);
			[DispId(58)]
			void AddFile([In, MarshalAs(UnmanagedType.BStr)] string SrcFilePath, [In, MarshalAs(UnmanagedType.BStr)] string FileName, [In] int Scope, [In] int Category, [In] int IsPrivate, [In] int IsHidden);
			[DispId(59)]
			void DeleteFile([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In] int Scope, [In] int Category);
			/// <summary>
			/// Written as a get_ method because the native property takes parameters. The result
			/// comes back as an untyped IDispatch object.
			/// </summary>
			[DispId(61)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			object get_FileList([In, MarshalAs(UnmanagedType.BStr)] string FileExt, [In] int Scope, [In] int Category);
			[DispId(62)]
			int get_FileExists([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In] int Scope, [In] int Category);
			[DispId(63)]
			int get_IsReadOnly([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In] int Scope, [In] int Category);
			[DispId(65)]
            void SetPhoneCallBackState([In] int Idx, [In] DateTime Time, [In] int CBState);
			[DispId(66)]
            void SetPhoneCallListViewed([In] int Viewed);
			[DispId(69)]
            int HasRole([In] int roleId);
			[DispId(78)]
            void ReloadPresenceData();
			[DispId(79)]
            void PublicateDetectedAwayState([In] int newVal);
			[DispId(80)]
            int GetLocalSiteID();
			[DispId(81)]
            [return: MarshalAs(UnmanagedType.BStr)]
            string GetAvatarBitmap([In] int iSiteId, [In] int iUserId, [In] int bForceReload, out int pbModified, [MarshalAs(UnmanagedType.BStr)] out string pbstrFileNameVal);
			[DispId(82)]
            void SetAvatarBitmap([In, MarshalAs(UnmanagedType.BStr)] string bstrFileName, [In, MarshalAs(UnmanagedType.BStr)] string bstrFilePath);
			[DispId(83)]
            void DeleteAvatarBitmap();
			[DispId(84)]
            void SetRichPresenceStatus([In] int bAway, [In] int bDoNotDisturb, [In] DateTime dExpirationDate);
			[DispId(87)]
            void SetAppointmentText([In, MarshalAs(UnmanagedType.BStr)] string bstrAppointmentText, [In] DateTime dExpirationDate);
			[DispId(102)]
            int get_HandsetVolume([In, MarshalAs(UnmanagedType.BStr)] string pDev);
			/// <summary>
			/// The getter and setter share DispId 103, which IDispatch allows for a property get
			/// and put told apart by invoke flags. They still occupy separate vtable slots in this
			/// order.
			/// </summary>
			[DispId(103)]
			int get_HandsetCaptureVolume([In, MarshalAs(UnmanagedType.BStr)] string pDev);
			[DispId(103)]
            void set_HandsetCaptureVolume([In, MarshalAs(UnmanagedType.BStr)] string pDev, [In] int pVal);
			[DispId(104)]
			int get_HeadsetVolume([In, MarshalAs(UnmanagedType.BStr)] string pDev);
			[DispId(105)]
			int get_HeadsetCaptureVolume([In, MarshalAs(UnmanagedType.BStr)] string pDev);
			/// <summary>
			/// Paired with the getter above under DispId 105; the same rule holds for 107 below.
			/// </summary>
			[DispId(105)]
            void set_HeadsetCaptureVolume([In, MarshalAs(UnmanagedType.BStr)] string pDev, [In] int pVal);
			[DispId(106)]
			int get_HandsfreeVolume([In, MarshalAs(UnmanagedType.BStr)] string pDev);
			[DispId(107)]
			int get_HandsfreeCaptureVolume([In, MarshalAs(UnmanagedType.BStr)] string pDev);
			[DispId(107)]
            void set_HandsfreeCaptureVolume([In, MarshalAs(UnmanagedType.BStr)] string pDev, [In] int pVal);
			[DispId(108)]
			int get_OpenListeningVolume([In, MarshalAs(UnmanagedType.BStr)] string pDev);
			[DispId(109)]
			int get_RingingVolume([In, MarshalAs(UnmanagedType.BStr)] string pDev);
			/// <summary>
			/// Answers through an int rather than a bool, like the other query methods here.
			/// </summary>
			[DispId(127)]
            int IsPluginLicensed([In, MarshalAs(UnmanagedType.BStr)] string bstrProgID);
			[DispId(130)]
            [return: MarshalAs(UnmanagedType.BStr)]
            string GetUniqueServerId();
        }
	}
}
