/*
 * Reads group notification details and picks up notified calls, either by line and call reference
 * or from a name key.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace VelbeNo.CLMgrLib
{
	[ComImport, Guid("F8E55474-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IClientLineMgrEx7
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetGroupNotificationDetailsEx([ComAliasName("VelbeNo.CLMgrLib.CLMgrGroupNotificationDetailsEx")] out CLMgrGroupNotificationDetailsEx pDetails);

		/// <summary>
		/// CallRefNum is a uint passed beside the int LineNumber, both by value.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void PickupGroupNotificationCallEx([In] int LineNumber, [In] uint CallRefNum);

		/// <summary>
		/// Fills the same CLMgrGroupNotificationDetailsEx struct as GetGroupNotificationDetailsEx,
		/// but selects the notification by the iNameKey value passed in.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetNotificationCallOnNamekey([In] int iNameKey, [ComAliasName("VelbeNo.CLMgrLib.CLMgrGroupNotificationDetailsEx")] out CLMgrGroupNotificationDetailsEx pDetails);

		/// <summary>
		/// Name-key counterpart of PickupGroupNotificationCallEx: iNameKey takes the place of
		/// CallRefNum, and LineNumber comes second here rather than first.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void PickupNotificationCallFromNamekey([In] int iNameKey, [In] int LineNumber);
	}
}
