/*
 * Declares the late-bound event interface that the native side calls through IDispatch, delivering
 * each notification as two integers.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace VelbeNo.CLMgrLib
{
	[ComImport, Guid("F8E55365-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible)]
	public interface IClientLineMgrEventsDisp
	{
		/// <summary>
		/// DispId 1 is the member number that IDispatch::Invoke targets; PreserveSig keeps the void
		/// signature with no HRESULT-to-exception translation.
		/// </summary>
		[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)]
		void DispOnLineMgrNotification([In] int msg, [In] int param);
	}
}
