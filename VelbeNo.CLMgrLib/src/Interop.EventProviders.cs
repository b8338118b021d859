/*
 * The second halves of the event providers in Interop.cs: each joins its add_/remove_ methods to
 * the event of its _Event interface, and holds the Finalize that its Dispose calls, which
 * unadvises every sink helper still connected and releases the connection point.
 */
#pragma warning disable 465

namespace VelbeNo.CLMgrLib
{
	using System;
	using System.Collections;
	using System.Runtime.InteropServices;
	using ComTypes = System.Runtime.InteropServices.ComTypes;

	internal static class EventProviderRelease
	{
		/// <summary>
		/// Unadvises the cookie of every sink helper, releases the connection point and clears both
		/// fields; errors of a container that is already gone are ignored, as there is nothing left
		/// to disconnect.
		/// </summary>
		internal static void Release(ref ComTypes.IConnectionPoint connectionPoint, ref ArrayList helpers, Func<object, int> cookieOf)
		{
			try
			{
				// A null connection point means the provider was never connected or was already
				// released. The early return still runs the finally block, which clears the
				// helpers.
				if (connectionPoint == null)
					return;
				// A null helper list is iterated as an empty one. Each cookie identifies one
				// Advise that is undone.
				foreach (object helper in helpers ?? new ArrayList())
					connectionPoint.Unadvise(cookieOf(helper));
				// ReleaseComObject applies only to runtime callable wrappers, so it is skipped for
				// a managed object.
				if (Marshal.IsComObject(connectionPoint))
					Marshal.ReleaseComObject(connectionPoint);
			}
			catch (Exception)
			{
			}
			finally
			{
				// Both fields are cleared through ref, so a second call sees a null connection
				// point and returns at once.
				connectionPoint = null;
				helpers = null;
			}
		}
	}

	internal sealed partial class IClientLineMgrEventsDisp_EventProvider
	{
		/// <summary>
		/// Explicit interface event whose accessors forward to the add_ and remove_ methods of the
		/// provider's other half.
		/// </summary>
		event IClientLineMgrEventsDisp_DispOnLineMgrNotificationEventHandler IClientLineMgrEventsDisp_Event.DispOnLineMgrNotification
		{
			add { add_DispOnLineMgrNotification(value); }
			remove { remove_DispOnLineMgrNotification(value); }
		}

		/// <summary>
		/// An ordinary private method, not a destructor; lock (this) keeps two release calls on the
		/// same provider from overlapping.
		/// </summary>
		private void Finalize()
		{
			// Each helper is cast to this provider's own sink helper type to read its m_dwCookie.
			lock (this)
				EventProviderRelease.Release(ref m_ConnectionPoint, ref m_aEventSinkHelpers, helper => ((IClientLineMgrEventsDisp_SinkHelper) helper).m_dwCookie);
		}
	}

	internal sealed partial class IClientPresenceInformationEvents_EventProvider
	{
		event IClientPresenceInformationEvents_OnSubscribedUserPresenceStateChangedEventHandler IClientPresenceInformationEvents_Event.OnSubscribedUserPresenceStateChanged
		{
			add { add_OnSubscribedUserPresenceStateChanged(value); }
			remove { remove_OnSubscribedUserPresenceStateChanged(value); }
		}

		private void Finalize()
		{
			// Same release as the line manager provider; only the sink helper type used for the
			// cast differs.
			lock (this)
				EventProviderRelease.Release(ref m_ConnectionPoint, ref m_aEventSinkHelpers, helper => ((IClientPresenceInformationEvents_SinkHelper) helper).m_dwCookie);
		}
	}

	internal sealed partial class IClientLineMgrEventsPub_EventProvider
	{
		event IClientLineMgrEventsPub_PubOnLineMgrNotificationEventHandler IClientLineMgrEventsPub_Event.PubOnLineMgrNotification
		{
			add { add_PubOnLineMgrNotification(value); }
			remove { remove_PubOnLineMgrNotification(value); }
		}

		private void Finalize()
		{
			lock (this)
				EventProviderRelease.Release(ref m_ConnectionPoint, ref m_aEventSinkHelpers, helper => ((IClientLineMgrEventsPub_SinkHelper) helper).m_dwCookie);
		}
	}

	internal sealed partial class IChatClientEvents_EventProvider
	{
		event IChatClientEvents_MsgEventEventHandler IChatClientEvents_Event.MsgEvent
		{
			add { add_MsgEvent(value); }
			remove { remove_MsgEvent(value); }
		}

		private void Finalize()
		{
			// The chat client and chat client list providers both expose a MsgEvent, each through
			// its own interface and sink helper type.
			lock (this)
				EventProviderRelease.Release(ref m_ConnectionPoint, ref m_aEventSinkHelpers, helper => ((IChatClientEvents_SinkHelper) helper).m_dwCookie);
		}
	}

	internal sealed partial class IChatClientListEvents_EventProvider
	{
		event IChatClientListEvents_MsgEventEventHandler IChatClientListEvents_Event.MsgEvent
		{
			add { add_MsgEvent(value); }
			remove { remove_MsgEvent(value); }
		}

		private void Finalize()
		{
			lock (this)
				EventProviderRelease.Release(ref m_ConnectionPoint, ref m_aEventSinkHelpers, helper => ((IChatClientListEvents_SinkHelper) helper).m_dwCookie);
		}
	}

	internal sealed partial class ICollaborationLinkEvents_EventProvider
	{
		/// <summary>
		/// Both invitation and acknowledgement events go through this provider's single connection
		/// point, so one release unadvises the helpers of both.
		/// </summary>
		event ICollaborationLinkEvents_OnInvitationEventHandler ICollaborationLinkEvents_Event.OnInvitation
		{
			add { add_OnInvitation(value); }
			remove { remove_OnInvitation(value); }
		}

		event ICollaborationLinkEvents_OnACKEventHandler ICollaborationLinkEvents_Event.OnACK
		{
			add { add_OnACK(value); }
			remove { remove_OnACK(value); }
		}

		private void Finalize()
		{
			// Helpers of either event are read with the same cast, since they share one helper
			// list.
			lock (this)
				EventProviderRelease.Release(ref m_ConnectionPoint, ref m_aEventSinkHelpers, helper => ((ICollaborationLinkEvents_SinkHelper) helper).m_dwCookie);
		}
	}

}
