/*
 * Creates, joins and queries a conference across lines, with each line named by an int number.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace VelbeNo.CLMgrLib
{
	[ComImport, Guid("F8E553DC-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IClientLineMgrEx4
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void CreateConference([In] int iConferenceLine);

		/// <summary>
		/// bCreateConference is an int flag rather than bool, so it crosses COM as a 32-bit value.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void JoinAllToConference([In] int bCreateConference);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void ConferenceRunning(out int pbConferenceRunning);

		/// <summary>
		/// Returns both the conference line object, typed as IClientLine2, and its line number, so
		/// callers get either form from one call.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetConferenceLine([MarshalAs(UnmanagedType.Interface)] out IClientLine2 ppIClientLine, out int piLineNumber);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void JoinLineToConference([In] int iLine);
	}
}
