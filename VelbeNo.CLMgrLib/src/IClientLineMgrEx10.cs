/*
 * Gives start, pause, continue, stop and rewind controls for sound-file playback, plus reading,
 * setting and skipping the position. Flags such as bPlayLoop, bPercent and bPauseImmediately are
 * ints rather than bool, so they cross COM as 32-bit integers with no boolean conversion.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace VelbeNo.CLMgrLib
{
	[ComImport, Guid("F8E554BF-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IClientLineMgrEx10
	{
		/// <summary>
		/// sFileName is marshaled as a BSTR that the marshaler allocates for the call and frees
		/// afterwards.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void PlaySoundFileDxEx([In][MarshalAs(UnmanagedType.BStr)] string sFileName, [In] int bPlayLoop, [In] int iLoopInterval, [In] int iPosition, [In] int bPercent, [In] int bPauseImmediately, [In] int iDevice);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void PausePlaySoundFileDxEx();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void ContinuePlaySoundFileDxEx();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void StopPlaySoundFileDxEx();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void RewindPlaySoundFileDxEx();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetPositionPlaySoundFileDxEx(out int piDuration, out int piPosition, out int piPercent);

		/// <summary>
		/// The position and bPercent pair takes the same form as iPosition and bPercent in
		/// PlaySoundFileDxEx.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetPositionPlaySoundFileDxEx([In] int iPosition, [In] int bPercent);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SkipPositionPlaySoundFileDxEx([In] int iDelta);
	}
}
