/*
 * Bridges COM connection-point events from the telephony component to .NET delegates. Each sink
 * helper is a COM-visible object that implements one event interface. It holds a delegate for each
 * event method and the cookie it was advised with, and it forwards each incoming call to its
 * delegate. Each event provider keeps a weak reference to the COM object that owns the connection
 * points. It finds its connection point lazily on the first add and advises one new sink helper
 * per handler added. On remove, it unadvises the first helper whose delegate equals the handler.
 * When the last helper goes, it releases the connection point so that the next add starts over.
 * Add and remove calls lock the provider instance.
 */
#pragma warning disable 108

namespace VelbeNo.CLMgrLib
{
	using System;
	using System.Runtime.InteropServices;
	using System.Threading;
	using Collections = System.Collections;
	using ComTypes = System.Runtime.InteropServices.ComTypes;

	/// <summary>
	/// ClassInterfaceType.None stops a class interface from being generated, so COM reaches this
	/// object only through the event interface it implements; FHidden hides the type from
	/// type-library browsers.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class IClientLineMgrEventsDisp_SinkHelper : IClientLineMgrEventsDisp
	{
		/// <summary>
		/// Set by the provider right after Advise returns; stays null on a helper that was never
		/// handed to an add method.
		/// </summary>
		public IClientLineMgrEventsDisp_DispOnLineMgrNotificationEventHandler m_DispOnLineMgrNotificationDelegate;
		/// <summary>
		/// Cookie returned by IConnectionPoint.Advise for this helper; the provider passes it back
		/// to Unadvise to end exactly this helper's connection.
		/// </summary>
		public int m_dwCookie;

		/// <summary>
		/// Called by the COM component through the event interface; both arguments go to the
		/// delegate unchanged, and when no delegate is set the call is silently dropped.
		/// </summary>
		public void DispOnLineMgrNotification(int nEvent, int dwCallback)
		{
			if (m_DispOnLineMgrNotificationDelegate != null)
			{
				m_DispOnLineMgrNotificationDelegate(nEvent, dwCallback);
				return;
			}
		}

		/// <summary>
		/// Internal so that only the providers in this assembly create helpers; cookie and delegate
		/// start empty and are filled by the add method.
		/// </summary>
		internal IClientLineMgrEventsDisp_SinkHelper()
		{
			this.m_dwCookie = 0;
			this.m_DispOnLineMgrNotificationDelegate = null;
		}
	}

	internal sealed partial class IClientLineMgrEventsDisp_EventProvider : IClientLineMgrEventsDisp_Event, IDisposable
	{
		/// <summary>
		/// Weak so the provider does not keep the COM container alive by itself; Init reads Target
		/// each time it runs.
		/// </summary>
		private WeakReference m_wkConnectionPointContainer;
		/// <summary>
		/// One sink helper per successful add, in add order; null before the first add and again
		/// after the last helper is removed.
		/// </summary>
		private Collections.ArrayList m_aEventSinkHelpers;
		/// <summary>
		/// Set and cleared together with the helper list: both are null before the first add and
		/// after the last remove, and both are set from Init on.
		/// </summary>
		private ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Looks up the connection point for one event interface ID and starts an empty helper
		/// list; reached only from add methods while the provider lock is held.
		/// </summary>
		private void Init()
		{
			ComTypes.IConnectionPoint connectionPoint = null;
			// The Guid(byte[]) constructor requires exactly 16 bytes and throws ArgumentException
			// for any other length.
			Guid guid = new Guid(new byte[]
			{
				(byte) 101,
				(byte) 83,
				(byte) 229,
				(byte) 248,
				(byte) 0,
				(byte) 76,
				(byte) 211,
				(byte) 17,
				(byte) 128,
				(byte) 188,
				(byte) 0,
				(byte) 16,
				(byte) 90,
				(byte) 101,
				(byte) 51,
				(byte) 121
			});
			((ComTypes.IConnectionPointContainer) this.m_wkConnectionPointContainer.Target).FindConnectionPoint(ref guid, out connectionPoint);
			// FindConnectionPoint throws a COMException when the container fails the lookup, so in
			// that case neither field is assigned and the next add tries again.
			this.m_ConnectionPoint = connectionPoint;
			this.m_aEventSinkHelpers = new Collections.ArrayList();
		}

		/// <summary>
		/// Every call advises a brand-new helper, even for a delegate that is already registered;
		/// adding the same handler twice gives two connections, and the handler runs twice per
		/// event.
		/// </summary>
		public void add_DispOnLineMgrNotification(IClientLineMgrEventsDisp_DispOnLineMgrNotificationEventHandler value)
		{
			bool lockTaken = false;

			try
			{
				// The ref lockTaken overload lets the finally block exit the monitor only if it
				// was really entered, even when an exception interrupts Enter.
				Monitor.Enter(this, ref lockTaken);
				if (this.m_ConnectionPoint == null)
					Init();
				// Helpers are never reused across adds; each handler owns its own helper and
				// cookie.
				IClientLineMgrEventsDisp_SinkHelper eventSinkHelper = new IClientLineMgrEventsDisp_SinkHelper();
				int pdwCookie = 0;
				// Advise makes the component call this helper's interface methods; if Advise
				// throws, the helper is never added to the list.
				this.m_ConnectionPoint.Advise(eventSinkHelper, out pdwCookie);
				eventSinkHelper.m_dwCookie = pdwCookie;
				eventSinkHelper.m_DispOnLineMgrNotificationDelegate = value;
				// Kept in the list so that remove can find the cookie for this handler later.
				this.m_aEventSinkHelpers.Add(eventSinkHelper);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Removes at most one registration per call: the first helper, in add order, whose
		/// delegate equals value. With the same handler added twice (count 2), one remove drops
		/// index 0 and leaves the other connection active.
		/// </summary>
		public void remove_DispOnLineMgrNotification(IClientLineMgrEventsDisp_DispOnLineMgrNotificationEventHandler value)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(this, ref lockTaken);
				// Nothing was ever added, or everything has already been removed; an unknown
				// handler is ignored as well.
				if (this.m_aEventSinkHelpers == null)
					return;
				// The count is taken before the loop, and the loop breaks right after a removal,
				// so the shortened list is never indexed with the old count.
				int count = this.m_aEventSinkHelpers.Count;
				int index = 0;
				if (0 >= count)
					return;
				do
				{
					IClientLineMgrEventsDisp_SinkHelper eventSinkHelper = (IClientLineMgrEventsDisp_SinkHelper) this.m_aEventSinkHelpers[index];
					// Delegate.Equals compares target and method, so a newly created delegate for
					// the same method on the same object matches the registered one.
					if (eventSinkHelper.m_DispOnLineMgrNotificationDelegate != null && eventSinkHelper.m_DispOnLineMgrNotificationDelegate.Equals(value))
					{
						// The helper leaves the list before Unadvise; if Unadvise throws, the
						// helper is still gone from the list.
						this.m_aEventSinkHelpers.RemoveAt(index);
						this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
						// Count is the size before removal, so count <= 1 means the list is now
						// empty. With a single handler, count is 1, index 0 is removed, and the
						// connection point is released.
						if (count <= 1)
						{
							// ReleaseComObject drops the runtime callable wrapper's reference to
							// the connection point; the field is cleared next so it is not used
							// after release.
							Marshal.ReleaseComObject(m_ConnectionPoint);
							this.m_ConnectionPoint = null;
							// Nulling the list together with the connection point makes the next
							// add run Init again.
							this.m_aEventSinkHelpers = null;
							break;
						}
						else
							break;
					}
					else
						++index;
				}
				while (index < count);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this);
			}
		}

		/// <summary>
		/// The cast throws InvalidCastException when the object does not implement
		/// IConnectionPointContainer; no connection point is looked up until the first add.
		/// </summary>
		public IClientLineMgrEventsDisp_EventProvider(object containerObject)
		{
			this.m_wkConnectionPointContainer = new WeakReference((ComTypes.IConnectionPointContainer) containerObject, false);
		}

		/// <summary>
		/// Runs this provider's Finalize directly, then suppresses the finalizer so the garbage
		/// collector does not run it a second time.
		/// </summary>
		public void Dispose()
		{
			this.Finalize();
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Same COM visibility rules as the other sink helpers: the component reaches this object only
	/// through its presence event interface.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class IClientPresenceInformationEvents_SinkHelper : IClientPresenceInformationEvents
	{
		public IClientPresenceInformationEvents_OnSubscribedUserPresenceStateChangedEventHandler m_OnSubscribedUserPresenceStateChangedDelegate;
		public int m_dwCookie;

		/// <summary>
		/// All five values, including the HRESULT and the two strings, go to the delegate
		/// unchanged; a helper with no delegate ignores the call.
		/// </summary>
		public void OnSubscribedUserPresenceStateChanged(int hr, int ePresenceStateChangeType, string bstrResourceList, int lStateLength, string pszPresenceState)
		{
			if (m_OnSubscribedUserPresenceStateChangedDelegate != null)
			{
				m_OnSubscribedUserPresenceStateChangedDelegate(hr, ePresenceStateChangeType, bstrResourceList, lStateLength, pszPresenceState);
				return;
			}
		}

		/// <summary>
		/// Starts with no delegate and a zero cookie until the provider's add method fills them in.
		/// </summary>
		internal IClientPresenceInformationEvents_SinkHelper()
		{
			this.m_dwCookie = 0;
			this.m_OnSubscribedUserPresenceStateChangedDelegate = null;
		}
	}

	internal sealed partial class IClientPresenceInformationEvents_EventProvider : IClientPresenceInformationEvents_Event, IDisposable
	{
		/// <summary>
		/// Weak reference to the container; only Init dereferences it, on the first add after
		/// construction or after the last remove.
		/// </summary>
		private WeakReference m_wkConnectionPointContainer;
		private Collections.ArrayList m_aEventSinkHelpers;
		private ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Same lazy setup as the other providers, for the presence event interface ID.
		/// </summary>
		private void Init()
		{
			ComTypes.IConnectionPoint connectionPoint = null;
			Guid guid = new Guid(new byte[]
			{
				(byte) 34,
				(byte) 86,
				(byte) 229,
				(byte) 248,
				(byte) 0,
				(byte) 76,
				(byte) 211,
				(byte) 17,
				(byte) 128,
				(byte) 188,
				(byte) 0,
				(byte) 16,
				(byte) 90,
				(byte) 101,
				(byte) 51,
				(byte) 121
			});
			((ComTypes.IConnectionPointContainer) this.m_wkConnectionPointContainer.Target).FindConnectionPoint(ref guid, out connectionPoint);
			this.m_ConnectionPoint = connectionPoint;
			this.m_aEventSinkHelpers = new Collections.ArrayList();
		}

		/// <summary>
		/// One new advised helper per call; a repeated handler is called once per registration.
		/// </summary>
		public void add_OnSubscribedUserPresenceStateChanged(IClientPresenceInformationEvents_OnSubscribedUserPresenceStateChangedEventHandler value)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(this, ref lockTaken);
				if (this.m_ConnectionPoint == null)
					Init();
				IClientPresenceInformationEvents_SinkHelper eventSinkHelper = new IClientPresenceInformationEvents_SinkHelper();
				int pdwCookie = 0;
				this.m_ConnectionPoint.Advise(eventSinkHelper, out pdwCookie);
				eventSinkHelper.m_dwCookie = pdwCookie;
				eventSinkHelper.m_OnSubscribedUserPresenceStateChangedDelegate = value;
				this.m_aEventSinkHelpers.Add(eventSinkHelper);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Removes only the first matching registration; when it was the last one, the connection
		/// point is released and the list is cleared.
		/// </summary>
		public void remove_OnSubscribedUserPresenceStateChanged(IClientPresenceInformationEvents_OnSubscribedUserPresenceStateChangedEventHandler value)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(this, ref lockTaken);
				if (this.m_aEventSinkHelpers == null)
					return;
				int count = this.m_aEventSinkHelpers.Count;
				int index = 0;
				if (0 >= count)
					return;
				do
				{
					IClientPresenceInformationEvents_SinkHelper eventSinkHelper = (IClientPresenceInformationEvents_SinkHelper) this.m_aEventSinkHelpers[index];
					if (eventSinkHelper.m_OnSubscribedUserPresenceStateChangedDelegate != null && eventSinkHelper.m_OnSubscribedUserPresenceStateChangedDelegate.Equals(value))
					{
						this.m_aEventSinkHelpers.RemoveAt(index);
						this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
						// Pre-removal count of 1 means this removal emptied the list.
						if (count <= 1)
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							this.m_ConnectionPoint = null;
							this.m_aEventSinkHelpers = null;
							break;
						}
						else
							break;
					}
					else
						++index;
				}
				while (index < count);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Only stores the container; the cast fails here if the object is not a connection point
		/// container.
		/// </summary>
		public IClientPresenceInformationEvents_EventProvider(object containerObject)
		{
			this.m_wkConnectionPointContainer = new WeakReference((ComTypes.IConnectionPointContainer) containerObject, false);
		}

		/// <summary>
		/// Calls Finalize directly and then suppresses the finalizer, so it does not run again from
		/// the garbage collector.
		/// </summary>
		public void Dispose()
		{
			this.Finalize();
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Sink helper for the second line manager event interface; it has the same shape as the
	/// line-manager helper but is bound to its own interface.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class IClientLineMgrEventsPub_SinkHelper : IClientLineMgrEventsPub
	{
		public IClientLineMgrEventsPub_PubOnLineMgrNotificationEventHandler m_PubOnLineMgrNotificationDelegate;
		public int m_dwCookie;

		/// <summary>
		/// Both integers are forwarded unchanged; the call is dropped when no delegate was
		/// attached.
		/// </summary>
		public void PubOnLineMgrNotification(int pub_nEvent, int lParam)
		{
			if (m_PubOnLineMgrNotificationDelegate != null)
			{
				m_PubOnLineMgrNotificationDelegate(pub_nEvent, lParam);
				return;
			}
		}

		internal IClientLineMgrEventsPub_SinkHelper()
		{
			this.m_dwCookie = 0;
			this.m_PubOnLineMgrNotificationDelegate = null;
		}
	}

	internal sealed partial class IClientLineMgrEventsPub_EventProvider : IClientLineMgrEventsPub_Event, IDisposable
	{
		/// <summary>
		/// Same weak container reference as the other providers, so this provider does not keep the
		/// COM object alive.
		/// </summary>
		private WeakReference m_wkConnectionPointContainer;
		private Collections.ArrayList m_aEventSinkHelpers;
		private ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Uses a different interface ID from the line-manager provider, so it gets a separate
		/// connection point and a separate helper list.
		/// </summary>
		private void Init()
		{
			ComTypes.IConnectionPoint connectionPoint = null;
			Guid guid = new Guid(new byte[]
			{
				(byte) 102,
				(byte) 83,
				(byte) 229,
				(byte) 248,
				(byte) 0,
				(byte) 76,
				(byte) 211,
				(byte) 17,
				(byte) 128,
				(byte) 188,
				(byte) 0,
				(byte) 16,
				(byte) 90,
				(byte) 101,
				(byte) 51,
				(byte) 121
			});
			((ComTypes.IConnectionPointContainer) this.m_wkConnectionPointContainer.Target).FindConnectionPoint(ref guid, out connectionPoint);
			this.m_ConnectionPoint = connectionPoint;
			this.m_aEventSinkHelpers = new Collections.ArrayList();
		}

		/// <summary>
		/// Each add creates and advises its own helper and stores the cookie for removal.
		/// </summary>
		public void add_PubOnLineMgrNotification(IClientLineMgrEventsPub_PubOnLineMgrNotificationEventHandler value)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(this, ref lockTaken);
				if (this.m_ConnectionPoint == null)
					Init();
				IClientLineMgrEventsPub_SinkHelper eventSinkHelper = new IClientLineMgrEventsPub_SinkHelper();
				int pdwCookie = 0;
				this.m_ConnectionPoint.Advise(eventSinkHelper, out pdwCookie);
				eventSinkHelper.m_dwCookie = pdwCookie;
				eventSinkHelper.m_PubOnLineMgrNotificationDelegate = value;
				this.m_aEventSinkHelpers.Add(eventSinkHelper);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Searches in add order and unadvises the first helper holding an equal delegate.
		/// </summary>
		public void remove_PubOnLineMgrNotification(IClientLineMgrEventsPub_PubOnLineMgrNotificationEventHandler value)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(this, ref lockTaken);
				if (this.m_aEventSinkHelpers == null)
					return;
				int count = this.m_aEventSinkHelpers.Count;
				int index = 0;
				if (0 >= count)
					return;
				do
				{
					IClientLineMgrEventsPub_SinkHelper eventSinkHelper = (IClientLineMgrEventsPub_SinkHelper) this.m_aEventSinkHelpers[index];
					if (eventSinkHelper.m_PubOnLineMgrNotificationDelegate != null && eventSinkHelper.m_PubOnLineMgrNotificationDelegate.Equals(value))
					{
						this.m_aEventSinkHelpers.RemoveAt(index);
						this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
						// When the list held one helper before this removal, nothing is left to
						// receive events, so the connection point is released.
						if (count <= 1)
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							this.m_ConnectionPoint = null;
							this.m_aEventSinkHelpers = null;
							break;
						}
						else
							break;
					}
					else
						++index;
				}
				while (index < count);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Defers all COM work to the first add; construction only checks the container type.
		/// </summary>
		public IClientLineMgrEventsPub_EventProvider(object containerObject)
		{
			this.m_wkConnectionPointContainer = new WeakReference((ComTypes.IConnectionPointContainer) containerObject, false);
		}

		/// <summary>
		/// Calls Finalize directly and then suppresses the finalizer, which keeps it from running a
		/// second time.
		/// </summary>
		public void Dispose()
		{
			this.Finalize();
			GC.SuppressFinalize(this);
		}
	}

	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class IChatClientEvents_SinkHelper : IChatClientEvents
	{
		/// <summary>
		/// Delegate with no parameters; the chat event carries no data through this interface.
		/// </summary>
		public IChatClientEvents_MsgEventEventHandler m_MsgEventDelegate;
		public int m_dwCookie;

		/// <summary>
		/// Forwards the argument-less notification; handlers must query for any details themselves.
		/// </summary>
		public void MsgEvent()
		{
			if (m_MsgEventDelegate != null)
			{
				m_MsgEventDelegate();
				return;
			}
		}

		internal IChatClientEvents_SinkHelper()
		{
			this.m_dwCookie = 0;
			this.m_MsgEventDelegate = null;
		}
	}

	internal sealed partial class IChatClientEvents_EventProvider : IChatClientEvents_Event, IDisposable
	{
		/// <summary>
		/// Weak reference to the container that supplies the chat event connection point.
		/// </summary>
		private WeakReference m_wkConnectionPointContainer;
		private Collections.ArrayList m_aEventSinkHelpers;
		private ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Lazily finds the chat event connection point; called only under the provider lock.
		/// </summary>
		private void Init()
		{
			ComTypes.IConnectionPoint connectionPoint = null;
			Guid guid = new Guid(new byte[]
			{
				(byte) 137,
				(byte) 85,
				(byte) 229,
				(byte) 248,
				(byte) 0,
				(byte) 76,
				(byte) 211,
				(byte) 17,
				(byte) 128,
				(byte) 188,
				(byte) 0,
				(byte) 16,
				(byte) 90,
				(byte) 101,
				(byte) 51,
				(byte) 121
			});
			((ComTypes.IConnectionPointContainer) this.m_wkConnectionPointContainer.Target).FindConnectionPoint(ref guid, out connectionPoint);
			this.m_ConnectionPoint = connectionPoint;
			this.m_aEventSinkHelpers = new Collections.ArrayList();
		}

		/// <summary>
		/// Each call advises one more helper; the handler fires once per registration.
		/// </summary>
		public void add_MsgEvent(IChatClientEvents_MsgEventEventHandler value)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(this, ref lockTaken);
				if (this.m_ConnectionPoint == null)
					Init();
				IChatClientEvents_SinkHelper eventSinkHelper = new IChatClientEvents_SinkHelper();
				int pdwCookie = 0;
				this.m_ConnectionPoint.Advise(eventSinkHelper, out pdwCookie);
				eventSinkHelper.m_dwCookie = pdwCookie;
				eventSinkHelper.m_MsgEventDelegate = value;
				this.m_aEventSinkHelpers.Add(eventSinkHelper);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Removes one registration per call and releases the connection point once the list is
		/// empty.
		/// </summary>
		public void remove_MsgEvent(IChatClientEvents_MsgEventEventHandler value)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(this, ref lockTaken);
				if (this.m_aEventSinkHelpers == null)
					return;
				int count = this.m_aEventSinkHelpers.Count;
				int index = 0;
				if (0 >= count)
					return;
				do
				{
					IChatClientEvents_SinkHelper eventSinkHelper = (IChatClientEvents_SinkHelper) this.m_aEventSinkHelpers[index];
					if (eventSinkHelper.m_MsgEventDelegate != null && eventSinkHelper.m_MsgEventDelegate.Equals(value))
					{
						this.m_aEventSinkHelpers.RemoveAt(index);
						// The cookie stored at add time identifies which connection the component
						// must drop.
						this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
						if (count <= 1)
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							this.m_ConnectionPoint = null;
							this.m_aEventSinkHelpers = null;
							break;
						}
						else
							break;
					}
					else
						++index;
				}
				while (index < count);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this);
			}
		}

		/// <summary>
		/// No connection point is found until the first add.
		/// </summary>
		public IChatClientEvents_EventProvider(object containerObject)
		{
			this.m_wkConnectionPointContainer = new WeakReference((ComTypes.IConnectionPointContainer) containerObject, false);
		}

		/// <summary>
		/// Runs Finalize directly, then suppresses the finalizer.
		/// </summary>
		public void Dispose()
		{
			this.Finalize();
			GC.SuppressFinalize(this);
		}
	}

	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class IChatClientListEvents_SinkHelper : IChatClientListEvents
	{
		/// <summary>
		/// Takes a message type and a message object, unlike the argument-less chat event.
		/// </summary>
		public IChatClientListEvents_MsgEventEventHandler m_MsgEventDelegate;
		public int m_dwCookie;

		/// <summary>
		/// Msg arrives as a plain object from COM; it is passed on uncast, so the handler must
		/// check its runtime type.
		/// </summary>
		public void MsgEvent(MSGTYPE MsgType, object Msg)
		{
			if (m_MsgEventDelegate != null)
			{
				m_MsgEventDelegate(MsgType, Msg);
				return;
			}
		}

		internal IChatClientListEvents_SinkHelper()
		{
			this.m_dwCookie = 0;
			this.m_MsgEventDelegate = null;
		}
	}

	internal sealed partial class IChatClientListEvents_EventProvider : IChatClientListEvents_Event, IDisposable
	{
		/// <summary>
		/// Holds only a weak reference to the container, like the other providers.
		/// </summary>
		private WeakReference m_wkConnectionPointContainer;
		private Collections.ArrayList m_aEventSinkHelpers;
		private ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Same lazy lookup as the chat provider, but with the list-event interface ID, so the two
		/// providers keep separate connections.
		/// </summary>
		private void Init()
		{
			ComTypes.IConnectionPoint connectionPoint = null;
			Guid guid = new Guid(new byte[]
			{
				(byte) 135,
				(byte) 85,
				(byte) 229,
				(byte) 248,
				(byte) 0,
				(byte) 76,
				(byte) 211,
				(byte) 17,
				(byte) 128,
				(byte) 188,
				(byte) 0,
				(byte) 16,
				(byte) 90,
				(byte) 101,
				(byte) 51,
				(byte) 121
			});
			((ComTypes.IConnectionPointContainer) this.m_wkConnectionPointContainer.Target).FindConnectionPoint(ref guid, out connectionPoint);
			this.m_ConnectionPoint = connectionPoint;
			this.m_aEventSinkHelpers = new Collections.ArrayList();
		}

		/// <summary>
		/// A new helper is advised for every handler added, including duplicates.
		/// </summary>
		public void add_MsgEvent(IChatClientListEvents_MsgEventEventHandler value)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(this, ref lockTaken);
				if (this.m_ConnectionPoint == null)
					Init();
				IChatClientListEvents_SinkHelper eventSinkHelper = new IChatClientListEvents_SinkHelper();
				int pdwCookie = 0;
				this.m_ConnectionPoint.Advise(eventSinkHelper, out pdwCookie);
				eventSinkHelper.m_dwCookie = pdwCookie;
				eventSinkHelper.m_MsgEventDelegate = value;
				this.m_aEventSinkHelpers.Add(eventSinkHelper);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Unadvises the first helper with an equal delegate and stops searching after one removal.
		/// </summary>
		public void remove_MsgEvent(IChatClientListEvents_MsgEventEventHandler value)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(this, ref lockTaken);
				if (this.m_aEventSinkHelpers == null)
					return;
				int count = this.m_aEventSinkHelpers.Count;
				int index = 0;
				if (0 >= count)
					return;
				do
				{
					IChatClientListEvents_SinkHelper eventSinkHelper = (IChatClientListEvents_SinkHelper) this.m_aEventSinkHelpers[index];
					if (eventSinkHelper.m_MsgEventDelegate != null && eventSinkHelper.m_MsgEventDelegate.Equals(value))
					{
						this.m_aEventSinkHelpers.RemoveAt(index);
						this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
						// A pre-removal count of 1 means this was the last registration, so the
						// connection point is released.
						if (count <= 1)
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							this.m_ConnectionPoint = null;
							this.m_aEventSinkHelpers = null;
							break;
						}
						else
							break;
					}
					else
						++index;
				}
				while (index < count);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Only stores the container; the connection point is found on the first add.
		/// </summary>
		public IChatClientListEvents_EventProvider(object containerObject)
		{
			this.m_wkConnectionPointContainer = new WeakReference((ComTypes.IConnectionPointContainer) containerObject, false);
		}

		/// <summary>
		/// Runs Finalize directly and suppresses the finalizer afterward.
		/// </summary>
		public void Dispose()
		{
			this.Finalize();
			GC.SuppressFinalize(this);
		}
	}

	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class ICollaborationLinkEvents_SinkHelper : ICollaborationLinkEvents
	{
		/// <summary>
		/// Each helper created by the provider sets only one of these two delegates, depending on
		/// which add method created it.
		/// </summary>
		public ICollaborationLinkEvents_OnInvitationEventHandler m_OnInvitationDelegate;
		/// <summary>
		/// Null on helpers created by add_OnInvitation, so those helpers drop OnACK calls.
		/// </summary>
		public ICollaborationLinkEvents_OnACKEventHandler m_OnACKDelegate;
		public int m_dwCookie;

		/// <summary>
		/// The three strings are forwarded unchanged to the invitation handler, if one is set.
		/// </summary>
		public void OnInvitation(string bstrGUID, string bstrCallerAlias, string bstrCallerURI)
		{
			if (m_OnInvitationDelegate != null)
			{
				m_OnInvitationDelegate(bstrGUID, bstrCallerAlias, bstrCallerURI);
				return;
			}
		}

		/// <summary>
		/// Forwards the message type and the three strings unchanged; an invitation-only helper
		/// ignores the acknowledgement.
		/// </summary>
		public void OnACK(COLLABORATIONMSGTYPE collaborationType, string bstrGUID, string bstrURL, string bstrPageName)
		{
			if (m_OnACKDelegate != null)
			{
				m_OnACKDelegate(collaborationType, bstrGUID, bstrURL, bstrPageName);
				return;
			}
		}

		/// <summary>
		/// Both delegates start null; an add method sets exactly one of them.
		/// </summary>
		internal ICollaborationLinkEvents_SinkHelper()
		{
			this.m_dwCookie = 0;
			this.m_OnInvitationDelegate = null;
			this.m_OnACKDelegate = null;
		}
	}

	internal sealed partial class ICollaborationLinkEvents_EventProvider : ICollaborationLinkEvents_Event, IDisposable
	{
		/// <summary>
		/// Shared by both collaboration events: one container reference, one helper list and one
		/// connection point serve invitation and acknowledgement handlers alike.
		/// </summary>
		private WeakReference m_wkConnectionPointContainer;
		private Collections.ArrayList m_aEventSinkHelpers;
		private ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Either add method can trigger this lookup first; the other then reuses the same
		/// connection point.
		/// </summary>
		private void Init()
		{
			ComTypes.IConnectionPoint connectionPoint = null;
			Guid guid = new Guid(new byte[]
			{
				(byte) 240,
				(byte) 8,
				(byte) 66,
				(byte) 239,
				(byte) 143,
				(byte) 190,
				(byte) 90,
				(byte) 77,
				(byte) 140,
				(byte) 115,
				(byte) 48,
				(byte) 255,
				(byte) 67,
				(byte) 133,
				(byte) 209,
				(byte) 197
			});
			((ComTypes.IConnectionPointContainer) this.m_wkConnectionPointContainer.Target).FindConnectionPoint(ref guid, out connectionPoint);
			this.m_ConnectionPoint = connectionPoint;
			this.m_aEventSinkHelpers = new Collections.ArrayList();
		}

		/// <summary>
		/// Advises a helper that carries only an invitation delegate; it shares the list with
		/// acknowledgement helpers.
		/// </summary>
		public void add_OnInvitation(ICollaborationLinkEvents_OnInvitationEventHandler value)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(this, ref lockTaken);
				if (this.m_ConnectionPoint == null)
					Init();
				ICollaborationLinkEvents_SinkHelper eventSinkHelper = new ICollaborationLinkEvents_SinkHelper();
				int pdwCookie = 0;
				this.m_ConnectionPoint.Advise(eventSinkHelper, out pdwCookie);
				eventSinkHelper.m_dwCookie = pdwCookie;
				eventSinkHelper.m_OnInvitationDelegate = value;
				this.m_aEventSinkHelpers.Add(eventSinkHelper);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Looks only at invitation delegates, so acknowledgement helpers are skipped because that
		/// delegate is null on them.
		/// </summary>
		public void remove_OnInvitation(ICollaborationLinkEvents_OnInvitationEventHandler value)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(this, ref lockTaken);
				if (this.m_aEventSinkHelpers == null)
					return;
				int count = this.m_aEventSinkHelpers.Count;
				int index = 0;
				if (0 >= count)
					return;
				do
				{
					ICollaborationLinkEvents_SinkHelper eventSinkHelper = (ICollaborationLinkEvents_SinkHelper) this.m_aEventSinkHelpers[index];
					if (eventSinkHelper.m_OnInvitationDelegate != null && eventSinkHelper.m_OnInvitationDelegate.Equals(value))
					{
						this.m_aEventSinkHelpers.RemoveAt(index);
						this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
						// The count covers both kinds of helper. With one invitation handler and
						// one acknowledgement handler, count is 2 here, so the connection stays
						// open. Removing the acknowledgement handler later sees count 1 and
						// releases it.
						if (count <= 1)
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							this.m_ConnectionPoint = null;
							this.m_aEventSinkHelpers = null;
							break;
						}
						else
							break;
					}
					else
						++index;
				}
				while (index < count);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Advises a helper that carries only an acknowledgement delegate; it shares the list and
		/// connection point with invitation helpers.
		/// </summary>
		public void add_OnACK(ICollaborationLinkEvents_OnACKEventHandler value)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(this, ref lockTaken);
				if (this.m_ConnectionPoint == null)
					Init();
				ICollaborationLinkEvents_SinkHelper eventSinkHelper = new ICollaborationLinkEvents_SinkHelper();
				int pdwCookie = 0;
				this.m_ConnectionPoint.Advise(eventSinkHelper, out pdwCookie);
				eventSinkHelper.m_dwCookie = pdwCookie;
				eventSinkHelper.m_OnACKDelegate = value;
				this.m_aEventSinkHelpers.Add(eventSinkHelper);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Looks only at acknowledgement delegates; the release on an emptied list also covers any
		/// invitation helpers that were already removed.
		/// </summary>
		public void remove_OnACK(ICollaborationLinkEvents_OnACKEventHandler value)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(this, ref lockTaken);
				if (this.m_aEventSinkHelpers == null)
					return;
				int count = this.m_aEventSinkHelpers.Count;
				int index = 0;
				if (0 >= count)
					return;
				do
				{
					ICollaborationLinkEvents_SinkHelper eventSinkHelper = (ICollaborationLinkEvents_SinkHelper) this.m_aEventSinkHelpers[index];
					if (eventSinkHelper.m_OnACKDelegate != null && eventSinkHelper.m_OnACKDelegate.Equals(value))
					{
						this.m_aEventSinkHelpers.RemoveAt(index);
						this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
						// Count 1 before removal means no helper of either kind is left.
						if (count <= 1)
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							this.m_ConnectionPoint = null;
							this.m_aEventSinkHelpers = null;
							break;
						}
						else
							break;
					}
					else
						++index;
				}
				while (index < count);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this);
			}
		}

		/// <summary>
		/// The cast fails here if the object is not a connection point container; lookup is
		/// deferred to the first add of either event.
		/// </summary>
		public ICollaborationLinkEvents_EventProvider(object containerObject)
		{
			this.m_wkConnectionPointContainer = new WeakReference((ComTypes.IConnectionPointContainer) containerObject, false);
		}

		/// <summary>
		/// Runs Finalize directly, then suppresses the finalizer so it does not run a second time.
		/// </summary>
		public void Dispose()
		{
			this.Finalize();
			GC.SuppressFinalize(this);
		}
	}

	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class IVideoLinkEvents_SinkHelper : IVideoLinkEvents
	{
		/// <summary>
		/// One delegate per video notification; each one is invoked independently by its own
		/// interface method.
		/// </summary>
		public IVideoLinkEvents_OnIncomingVideoEventHandler m_OnIncomingVideoDelegate;
		public IVideoLinkEvents_OnReleaseIncomingVideoSessionEventHandler m_OnReleaseIncomingVideoSessionDelegate;
		public IVideoLinkEvents_OnReleaseOutgoingVideoSessionEventHandler m_OnReleaseOutgoingVideoSessionDelegate;
		public int m_dwCookie;

		/// <summary>
		/// Argument-less notification that is forwarded only when its delegate is set.
		/// </summary>
		public void OnIncomingVideo()
		{
			if (m_OnIncomingVideoDelegate != null)
			{
				m_OnIncomingVideoDelegate();
				return;
			}
		}

		/// <summary>
		/// Forwards the incoming-session release notice; it is dropped when no delegate is
		/// attached.
		/// </summary>
		public void OnReleaseIncomingVideoSession()
		{
			if (m_OnReleaseIncomingVideoSessionDelegate != null)
			{
				m_OnReleaseIncomingVideoSessionDelegate();
				return;
			}
		}

		/// <summary>
		/// Forwards the outgoing-session release notice; it is dropped when no delegate is
		/// attached.
		/// </summary>
		public void OnReleaseOutgoingVideoSession()
		{
			if (m_OnReleaseOutgoingVideoSessionDelegate != null)
			{
				m_OnReleaseOutgoingVideoSessionDelegate();
				return;
			}
		}


		/// <summary>
		/// All three delegates start null and the cookie starts at zero until the helper is advised
		/// and filled in.
		/// </summary>
		internal IVideoLinkEvents_SinkHelper()
		{
			this.m_dwCookie = 0;
			this.m_OnIncomingVideoDelegate = null;
			this.m_OnReleaseIncomingVideoSessionDelegate = null;
			this.m_OnReleaseOutgoingVideoSessionDelegate = null;
		}
	}
}
