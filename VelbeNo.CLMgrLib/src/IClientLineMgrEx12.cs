/*
 * Checks whether full-text contact search is supported and runs that search, returning the results
 * as a late-bound object.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace VelbeNo.CLMgrLib
{
	[ComImport, Guid("F8E55549-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IClientLineMgrEx12
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void FulltextSearchAddInSupported(out int bSupported);

		/// <summary>
		/// The result arrives as an IDispatch pointer held in a plain object, so callers reach its
		/// members by late binding or dynamic.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void FulltextSearchInContacts([In][MarshalAs(UnmanagedType.BStr)] string bstrSearchText, [In] int bEnableSearchInNumbers, [MarshalAs(UnmanagedType.IDispatch)] out object ppSearchResultCollection);
	}
}
