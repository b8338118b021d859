/*
 * Pushes state values for skin action areas and text for info details to the native side.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace VelbeNo.CLMgrLib
{
	[ComImport, Guid("F8E553EE-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IClientLineMgrEx5
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SkinSetActionAreaState([In] uint dwCommandId, [In] uint dwButtonId, [In] uint dwActionAreaState);

		/// <summary>
		/// InfoDetail is converted to a BSTR for the duration of the call; dwDetailIndex is passed
		/// as a raw uint.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SkinSetInfoDetail([In] uint dwDetailIndex, [In][MarshalAs(UnmanagedType.BStr)] string InfoDetail);
	}
}
