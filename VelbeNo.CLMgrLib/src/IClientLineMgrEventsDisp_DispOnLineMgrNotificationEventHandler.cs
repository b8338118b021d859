/*
 * Managed delegate with the same two-integer signature as the dispatch notification, kept hidden
 * from COM.
 */
using System.Runtime.InteropServices;

namespace VelbeNo.CLMgrLib
{
	[ComVisible(false)]
	public delegate void IClientLineMgrEventsDisp_DispOnLineMgrNotificationEventHandler([In] int msg, [In] int param);
}
