/*
 * Managed delegate with the same signature as the vtable-based notification, kept hidden from COM.
 */
using System.Runtime.InteropServices;

namespace VelbeNo.CLMgrLib
{
	[ComVisible(false)]
	public delegate void IClientLineMgrEventsPub_PubOnLineMgrNotificationEventHandler([In] int msg, [In] int param);
}
