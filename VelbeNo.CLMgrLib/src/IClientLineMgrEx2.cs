/*
 * Resolves a number to a name, converts a number under a style code and reloads a personal
 * phonebook, with every string passed as a BSTR.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace VelbeNo.CLMgrLib
{
	[ComImport, Guid("F8E55373-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IClientLineMgrEx2
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void ResolveNumber([In][MarshalAs(UnmanagedType.BStr)] string Number, [MarshalAs(UnmanagedType.BStr)] out string pName);

		/// <summary>
		/// Style is a uint code passed unchanged; the converted number comes back as a BSTR, which
		/// the marshaler turns into a managed string.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void ConvertNumber([In] uint Style, [In][MarshalAs(UnmanagedType.BStr)] string NumberFrom, [MarshalAs(UnmanagedType.BStr)] out string pNumberTo);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void ReloadPersonalPhonebook();
	}
}
