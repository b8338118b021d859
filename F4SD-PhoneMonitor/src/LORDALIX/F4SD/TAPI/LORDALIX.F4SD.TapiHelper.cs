/*
 * Wraps the TAPI 3 COM object so that calls on one chosen address become C4TapiLineInfo
 * notifications for a single handler. Initialize must run first: it creates and starts the TAPI
 * object, narrows the event filter and subscribes eventHandler. GetLines and ConnectLine then
 * enumerate addresses, and ConnectLine registers for call notifications on the matching address
 * from a worker thread with a ten-second limit. Each TAPI event passes through eventHandler, which
 * reads direction, number and name via getCallInfo and forwards signaling, connected and
 * disconnected events to the handler. Dispose shuts the TAPI object down and drops the handler,
 * while the static Instance, InstanceLock and Lines hold state shared beyond one object.
 */
using LORDALIX.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace LORDALIX.F4SD.TAPI
{
    public class C4TapiHelper : IDisposable
    {
        /// <summary>
        /// The handler receives one C4TapiLineInfo for each forwarded event, built fresh by
        /// getCallInfo.
        /// </summary>
        public delegate void TapiMessageHandler(C4TapiLineInfo lineInfo);
        /// <summary>
        /// eventHandler assigns unknown to every call state other than connected and disconnected,
        /// and it never forwards unknown events.
        /// </summary>
        public enum eTapiEventType
        {
            unknown,
            signaling,
            connected,
            disconnected,
            infoChanged
        }
        /// <summary>
        /// IsOutbound stays false unless the origin bit test succeeds; the number and name stay
        /// null when their read throws.
        /// </summary>
        public class C4TapiLineInfo
        {
            public bool IsOutbound;
            public eTapiEventType eventType;
            public string participantPhoneNumber;
            public string participantName;
        }
        /// <summary>
        /// GetLines copies its result into Lines only while Instance is non-null, and it holds
        /// InstanceLock while it replaces the list.
        /// </summary>
        static public C4TapiHelper Instance = null;
        static public readonly object InstanceLock = new object();
        static public readonly List<string> Lines = new List<string>();

        /// <summary>
        /// Set by Initialize and cleared by Dispose; every call goes through ?., so a null handler
        /// makes events drop silently.
        /// </summary>
        TapiMessageHandler eventDelegate = null;      
        /// <summary>
        /// Null until Initialize succeeds; GetLines, getLineAddress and DoRegistration dereference
        /// it, so calling them first throws, and the exception is caught and logged.
        /// </summary>
        TAPI3Lib.TAPIClass tobj = null;
        /// <summary>
        /// Written only for call notification events, with the info of the most recent one.
        /// </summary>
        C4TapiLineInfo lastLineInfo = null;

        [DllImport("kernel32.dll")]
        static extern bool TerminateThread(IntPtr hThread, uint dwExitCode);

        /// <summary>
        /// Creates and initializes the TAPI object, lets only call notification, call state and
        /// call info events through, and attaches eventHandler, which hands the line events to
        /// handler. Returns false (logged) when TAPI cannot be initialized.
        /// </summary>
        public bool Initialize(TapiMessageHandler handler)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(mb);
            try
            {
                // The handler is stored before the subscription below, so the first event that
                // arrives already has a target.
                eventDelegate = handler;
                tobj = new TAPI3Lib.TAPIClass();
                // TAPI must be initialized before its event filter is set or its addresses are
                // enumerated.
                tobj.Initialize();
                // The flags are combined bitwise; other event types are filtered out, so
                // eventHandler's default branch only logs anything that still arrives.
                tobj.EventFilter = (int)(TAPI3Lib.TAPI_EVENT.TE_CALLNOTIFICATION | TAPI3Lib.TAPI_EVENT.TE_CALLSTATE | TAPI3Lib.TAPI_EVENT.TE_CALLINFOCHANGE);
                tobj.ITTAPIEventNotification_Event_Event += new TAPI3Lib.ITTAPIEventNotification_EventEventHandler(eventHandler);
                return true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(mb);
            }
            return false;
        }

        public List<string> GetLines()
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(mb);
            try
            {
                TAPI3Lib.IEnumAddress sp = tobj.EnumerateAddresses();
                uint fetched = 0;
                List<string> newAddresses = new List<string>();
                // At most ten addresses are read, one per Next call, and a null address ends the
                // loop early; with twelve addresses, only the first ten are returned.
                for (int i = 0; i < 10; i++)
                {
                    TAPI3Lib.ITAddress addr = null;
                    sp.Next(1, out addr, ref fetched);
                    if (addr == null)
                        break;
                    newAddresses.Add(addr.AddressName);
                }
                // The shared Lines list is replaced only while Instance is set, but the new list
                // is returned either way.
                lock (InstanceLock)
                {
                    if (Instance != null) 
                    {
                        Lines.Clear();
                        Lines.AddRange(newAddresses);
                    }
                }
                return newAddresses;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(mb);
            }
            // Null signals a failure, unlike an empty list, which means no addresses were found.
            return null;
        }
        public void Dispose()
        {
            try
            {
                // Shutdown runs only if Initialize created the object; the tobj reference itself
                // is kept.
                if (tobj != null)
                {
                    tobj.Shutdown();
                }
                eventDelegate = null;              
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        TAPI3Lib.ITAddress getLineAddress(string Line)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(mb);
            try
            {
                TAPI3Lib.IEnumAddress sp = tobj.EnumerateAddresses();
                uint fetched = 0;
                for (int i = 0; i < 10; i++)
                {
                    TAPI3Lib.ITAddress addr = null;
                    sp.Next(1, out addr, ref fetched);
                    if (addr == null)
                        break;
                    // A null Line throws here; the exception is caught and logged, and null is
                    // returned.
                    if (addr.AddressName.ToLowerInvariant() == Line.ToLowerInvariant())
                    {
                        return addr;
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(mb);
            }
            return null;
        }
        void DoRegistration(object obj)
        {
            // Any argument that is not an address does nothing and leaves token unchanged.
            TAPI3Lib.ITAddress addr = obj as TAPI3Lib.ITAddress;
            if (addr != null)
            {
                // register as monitor for audio calls (media type 8), callback instance 2
                try
                {
                    // The token written here is read by ConnectLine after the thread is joined.
                    token = tobj.RegisterCallNotifications(addr, true, false, 8, 2);
                }
                catch (Exception ex)
                {
                    cLogManager.LogException(ex);
                }
            }

        }
        /// <summary>
        /// Returns true only when registration finishes within ten seconds and yields a positive
        /// token; the worker thread exists so that the wait can time out.
        /// </summary>
        public bool ConnectLine(string Line)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(mb);
            try
            {
                TAPI3Lib.ITAddress addr = getLineAddress(Line);
                if (addr == null)
                    return false;

                // register thread so we can cancel if needed for timeout
                Thread thread = new Thread(DoRegistration);                
                thread.Start(addr);
                // If the wait of 10000 ms (ten seconds) runs out, the thread is interrupted and
                // aborted, and false is returned.
                if(thread.Join(10000))
                {
                    // token starts at -1, so a first registration that throws leads to false.
                    if (token > 0)
                    {
                        return true;
                    }
                }
                else
                {
                    thread.Interrupt();
                    thread.Abort();
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(mb);
            }
            return false;
        }
        private void getNotificationInfo(TAPI3Lib.ITCallInfo call, string eventName)
        {
            // Returns at once unless debug logging is on, so none of the call info strings are
            // read otherwise.
            if (!cLogManager.DefaultLogger.IsDebug)
            {
                return;
            }
            List<TAPI3Lib.CALLINFO_STRING> keynames = new List<TAPI3Lib.CALLINFO_STRING>();
            keynames.AddRange(new TAPI3Lib.CALLINFO_STRING[] {
                TAPI3Lib.CALLINFO_STRING.CIS_CALLERIDNAME,
                TAPI3Lib.CALLINFO_STRING.CIS_CALLERIDNUMBER,
                TAPI3Lib.CALLINFO_STRING.CIS_CALLEDIDNAME,
                TAPI3Lib.CALLINFO_STRING.CIS_CALLEDIDNUMBER,
                TAPI3Lib.CALLINFO_STRING.CIS_CONNECTEDIDNAME,
                TAPI3Lib.CALLINFO_STRING.CIS_CONNECTEDIDNUMBER,
                TAPI3Lib.CALLINFO_STRING.CIS_REDIRECTINGIDNAME,
                TAPI3Lib.CALLINFO_STRING.CIS_REDIRECTINGIDNUMBER,
                TAPI3Lib.CALLINFO_STRING.CIS_REDIRECTIONIDNAME,
                TAPI3Lib.CALLINFO_STRING.CIS_REDIRECTIONIDNUMBER,
                TAPI3Lib.CALLINFO_STRING.CIS_CALLEDPARTYFRIENDLYNAME,
                TAPI3Lib.CALLINFO_STRING.CIS_COMMENT,
                TAPI3Lib.CALLINFO_STRING.CIS_DISPLAYABLEADDRESS,
                TAPI3Lib.CALLINFO_STRING.CIS_CALLINGPARTYID,
            });
            Dictionary<String, String> values = new Dictionary<String, String>();
            foreach (TAPI3Lib.CALLINFO_STRING key in keynames)
            {
                // Each key is read on its own; a key the call cannot supply throws and is skipped,
                // so values holds only the keys that could be read.
                try
                {
                    string callinfo = call.get_CallInfoString(key);
                    values[key.ToString()] = callinfo;
                }
                catch
                {
                }
            }
            List<String> output = new List<String>();
            // When no key could be read, an empty list is still passed to LogList.
            if (values.Count > 0)
            {
                output.Add($"TAPI: call info for event {eventName}");
                foreach (KeyValuePair<string, string> pair in values)
                {
                    output.Add($"  {pair.Key}: {pair.Value}");
                }
            }
            cLogManager.DefaultLogger.LogList(LogLevels.Debug, output);
        }

        /// <summary>
        /// Each of the three reads sits in its own try, so one failure leaves only that value at
        /// its default: IsOutbound false, number or name null.
        /// </summary>
        private C4TapiLineInfo getCallInfo(TAPI3Lib.ITCallInfo call, eTapiEventType eventType)
        {
            List<String> output = new List<String>();
            output.Add(String.Format("TAPI: call info for event '{0}':", eventType));
            C4TapiLineInfo li = new C4TapiLineInfo();
            li.eventType = eventType;

            try
            {
                // call origin flag 1 marks an outbound call
                int dir = call.get_CallInfoLong(TAPI3Lib.CALLINFO_LONG.CIL_ORIGIN);
                // The origin value is bit-tested: 3 has bit 1 set and counts as outbound, while 2
                // does not, so the peer data is read from the caller fields.
                if ((dir & 1) != 0)
                {
                    li.IsOutbound = true;
                }
            }
            catch
            {
            }
            try
            {
                // For an outbound call the called party is the peer; for an inbound call the
                // caller is.
                if (li.IsOutbound)
                {
                    li.participantPhoneNumber = call.get_CallInfoString(TAPI3Lib.CALLINFO_STRING.CIS_CALLEDIDNUMBER);
                }
                else
                {
                    li.participantPhoneNumber = call.get_CallInfoString(TAPI3Lib.CALLINFO_STRING.CIS_CALLERIDNUMBER);
                }
                output.Add($"  participant number: {li.participantPhoneNumber}");
            }
            catch
            {
            }
            try
            {
                if (li.IsOutbound)
                {
                    li.participantName = call.get_CallInfoString(TAPI3Lib.CALLINFO_STRING.CIS_CALLEDIDNAME);
                }
                else
                {
                    li.participantName = call.get_CallInfoString(TAPI3Lib.CALLINFO_STRING.CIS_CALLERIDNAME);
                }
                output.Add($"  participant name: {li.participantName}");
            }
            catch
            {
            }
            cLogManager.DefaultLogger.LogList(LogLevels.Debug, output);
            return li;
        }
        /// <summary>
        /// Dispatches TAPI events by type: notifications and connected or disconnected states are
        /// forwarded, while info changes and other states are only logged.
        /// </summary>
        void eventHandler(TAPI3Lib.TAPI_EVENT te, object eobj)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(mb);
            try
            {
                C4TapiLineInfo li = null;
                switch (te)
                {
                    // Every call notification is forwarded as signaling and is also kept in
                    // lastLineInfo.
                    case TAPI3Lib.TAPI_EVENT.TE_CALLNOTIFICATION:
                        {
                            TAPI3Lib.ITCallNotificationEvent call = (TAPI3Lib.ITCallNotificationEvent)eobj;
                            getNotificationInfo(call.Call, "TE_CALLNOTIFICATION");
                            li = getCallInfo(call.Call, eTapiEventType.signaling);
                            lastLineInfo = li;
                            eventDelegate?.Invoke(li);
                        }
                        break;
                    case TAPI3Lib.TAPI_EVENT.TE_CALLSTATE:
                        {
                            TAPI3Lib.ITCallInfo call = ((TAPI3Lib.ITCallStateEvent)eobj).Call;
                            getNotificationInfo(call, $"TE_CALLSTATE({call.CallState})");
                            eTapiEventType eventType = eTapiEventType.unknown;
                            // Only connected and disconnected map to an event type; every other
                            // state stays unknown. Its info is still read and logged, but it is
                            // not delivered.
                            switch (call.CallState)
                            {
                                case TAPI3Lib.CALL_STATE.CS_CONNECTED:
                                    eventType = eTapiEventType.connected;
                                    break;
                                case TAPI3Lib.CALL_STATE.CS_DISCONNECTED:
                                    eventType = eTapiEventType.disconnected;
                                    break;
                            }
                            li = getCallInfo(call, eventType);
                            if (eventType != eTapiEventType.unknown)
                            {
                                eventDelegate?.Invoke(li);
                            }
                        }
                        break;
                    // Info changes are only logged at debug level; no line info is built or
                    // forwarded.
                    case TAPI3Lib.TAPI_EVENT.TE_CALLINFOCHANGE:
                        {
                            var info = (TAPI3Lib.ITCallInfoChangeEvent)eobj;
                            getNotificationInfo(info.Call, $"TE_CALLINFOCHANGE");
                        }
                        break;
                    default:
                        cLogManager.LogEntry(String.Format("TAPI: unhandled TAPI event: {0}", te), LogLevels.Debug);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged together with the event type and is not passed back to
                // TAPI.
                cLogManager.LogEntry(String.Format("TAPI: error on processing tapi event {0}", te), LogLevels.Error);
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(mb);
            }
        }
        /// <summary>
        /// Holds the registration token from RegisterCallNotifications; it is -1 until a
        /// registration succeeds.
        /// </summary>
        int token = -1;
    }
}
