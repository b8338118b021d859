/*
 * Exposes sound device queries, speaker selection, line count and mixer save and restore on a COM
 * interface derived from IUnknown. The runtime calls such members by vtable slot in declaration
 * order, so the members must keep this order to line up with the native vtable. No member here
 * uses PreserveSig, so a failing HRESULT from any call is raised as an exception rather than
 * returned.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace VelbeNo.CLMgrLib
{
	[ComImport, Guid("F8E55321-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IClientLineMgrEx
	{
		/// <summary>
		/// pMaxDevices is passed by reference, so the callee can both read it and overwrite it;
		/// pNumReturned comes back as a separate count.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetAvailableWaveDevices([In][Out] ref uint pMaxDevices, [ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescription")] out CLMgrSoundDeviceDescription pSoundDevices, out uint pNumReturned);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetDefaultWaveDevices([ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescription")] out CLMgrSoundDeviceDescription pPlayerDevice, [ComAliasName("VelbeNo.CLMgrLib.CLMgrSoundDeviceDescription")] out CLMgrSoundDeviceDescription pRecorderDevice);

		/// <summary>
		/// OpenListening and Handsfree are ints rather than bool, so they cross COM as plain 32-bit
		/// values; GetSelectedSpeakers returns the same pair.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SelectSpeakers([In] int OpenListening, [In] int Handsfree);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetSelectedSpeakers(out int OpenListening, out int Handsfree);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetLineCount([In] int iLineCount);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SaveMixerSettings([In] int iReserved);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void RestoreMixerSettings([In] int iReserved);
	}
}
