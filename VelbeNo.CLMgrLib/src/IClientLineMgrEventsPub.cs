/*
 * Declares a vtable-based form of the notification callback with the same two-integer shape,
 * called through IUnknown slots rather than IDispatch.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace VelbeNo.CLMgrLib
{
	[ComImport, Guid("F8E55366-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IClientLineMgrEventsPub
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void PubOnLineMgrNotification([In] int msg, [In] int param);
	}
}
