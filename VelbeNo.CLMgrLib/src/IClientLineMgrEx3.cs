/*
 * Starts the line manager against a server and a backup server, and reads back auto-detected
 * servers and logon details.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace VelbeNo.CLMgrLib
{
	[ComImport, Guid("F8E553A8-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IClientLineMgrEx3
	{
		/// <summary>
		/// The server-side object comes back as an interface pointer, which the runtime wraps in a
		/// callable wrapper typed as IClPBX.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void InitEx([In][MarshalAs(UnmanagedType.BStr)] string ServerName, [In][MarshalAs(UnmanagedType.BStr)] string BackupServerName, [MarshalAs(UnmanagedType.Interface)] out IClPBX ppIClPbx);

		/// <summary>
		/// Two server names and two int flags come back together, so a caller reads the detection
		/// result and server availability from one call.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetServerFromAutoDetection([MarshalAs(UnmanagedType.BStr)] out string psServer, [MarshalAs(UnmanagedType.BStr)] out string psBackupServer, out int pbAutoDetectionEnabled, out int pbServerAvailable);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetLogonInfo([MarshalAs(UnmanagedType.BStr)] out string psServer, [MarshalAs(UnmanagedType.BStr)] out string psUser);
	}
}
