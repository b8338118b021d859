/*
 * Stand-in for the TAPI 3 interop assembly (namespace TAPI3Lib), with only the members that
 * C4TapiHelper calls. It simulates telephone lines and calls instead of talking to Windows TAPI:
 *  - TAPI3_STUB_LINES: the line (address) names, separated by ';' (default "TAPI Stub Line").
 *  - TAPI3_STUB_CALLS: path of a text file the stand-in polls (every 200 ms) once a line is
 *    registered for call notifications. Each line of the file is one call, played once:
 *        <line name>|in|<number>|<name>     incoming call
 *        <line name>|out|<number>|<name>    outgoing call
 *    A call on a registered line raises TE_CALLNOTIFICATION (call offering), then TE_CALLSTATE
 *    connected, then TE_CALLSTATE disconnected, as far as EventFilter lets them through. Calls on
 *    lines that are not registered are skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace TAPI3Lib
{
    [Flags]
    public enum TAPI_EVENT
    {
        TE_CALLNOTIFICATION = 0x4,
        TE_CALLSTATE = 0x8,
        TE_CALLINFOCHANGE = 0x40
    }

    public enum CALL_STATE
    {
        CS_CONNECTED = 2,
        CS_DISCONNECTED = 3,
        CS_OFFERING = 4
    }

    public enum CALLINFO_LONG
    {
        CIL_ORIGIN = 5
    }

    public enum CALLINFO_STRING
    {
        CIS_CALLERIDNAME,
        CIS_CALLERIDNUMBER,
        CIS_CALLEDIDNAME,
        CIS_CALLEDIDNUMBER,
        CIS_CONNECTEDIDNAME,
        CIS_CONNECTEDIDNUMBER,
        CIS_REDIRECTIONIDNAME,
        CIS_REDIRECTIONIDNUMBER,
        CIS_REDIRECTINGIDNAME,
        CIS_REDIRECTINGIDNUMBER,
        CIS_CALLEDPARTYFRIENDLYNAME,
        CIS_COMMENT,
        CIS_DISPLAYABLEADDRESS,
        CIS_CALLINGPARTYID
    }

    public delegate void ITTAPIEventNotification_EventEventHandler(TAPI_EVENT TapiEvent, object pEvent);

    public interface ITAddress
    {
        string AddressName { get; }
    }

    public interface IEnumAddress
    {
        void Next(uint celt, out ITAddress ppElements, ref uint pceltFetched);
    }

    public interface ITCallInfo
    {
        CALL_STATE CallState { get; }
        int get_CallInfoLong(CALLINFO_LONG CallInfoLong);
        string get_CallInfoString(CALLINFO_STRING CallInfoString);
    }

    public interface ITCallNotificationEvent
    {
        ITCallInfo Call { get; }
    }

    public interface ITCallStateEvent
    {
        ITCallInfo Call { get; }
    }

    public interface ITCallInfoChangeEvent
    {
        ITCallInfo Call { get; }
    }

    public class TAPIClass
    {
        public event ITTAPIEventNotification_EventEventHandler ITTAPIEventNotification_Event_Event;

        public int EventFilter { get; set; }

        private List<Address> addresses;
        private readonly List<Address> registered = new List<Address>();
        private int lastToken;
        private int playedCalls;
        private Timer poller;

        public void Initialize()
        {
            string lines = Environment.GetEnvironmentVariable("TAPI3_STUB_LINES");
            if (string.IsNullOrEmpty(lines))
                lines = "TAPI Stub Line";
            addresses = lines.Split(';').Where(l => l.Trim().Length > 0).Select(l => new Address(l.Trim())).ToList();
        }

        public void Shutdown()
        {
            lock (registered)
            {
                poller?.Dispose();
                poller = null;
                registered.Clear();
            }
        }

        public IEnumAddress EnumerateAddresses()
        {
            if (addresses == null)
                throw new COMException("TAPI is not initialized.");
            return new AddressEnumerator(addresses);
        }

        /// <summary>
        /// fMonitor, fOwner, lMediaTypes and lCallbackInstance are ignored in this stub, unlike
        /// TAPI, which registers for monitoring or ownership of the given media types and passes
        /// the callback instance back with events. The token here is just a counter from 1.
        /// </summary>
        public int RegisterCallNotifications(ITAddress pAddress, bool fMonitor, bool fOwner, int lMediaTypes, int lCallbackInstance)
        {
            lock (registered)
            {
                registered.Add((Address)pAddress);
                if (poller == null)
                    poller = new Timer(_ => PlayNewCalls(), null, 0, 200);
                return ++lastToken;
            }
        }

        /// <summary>Plays the calls that were added to the calls file since the last poll.</summary>
        private void PlayNewCalls()
        {
            string path = Environment.GetEnvironmentVariable("TAPI3_STUB_CALLS");
            if (string.IsNullOrEmpty(path) || !File.Exists(path) || !Monitor.TryEnter(registered))
                return;
            try
            {
                string[] calls;
                using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    calls = reader.ReadToEnd().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
                for (; playedCalls < calls.Length && poller != null; playedCalls++)
                {
                    string[] parts = calls[playedCalls].Split('|');
                    if (parts.Length < 4 || !registered.Any(a => a.AddressName.Equals(parts[0].Trim(), StringComparison.OrdinalIgnoreCase)))
                        continue;
                    Call call = new Call(parts[1].Trim().Equals("out", StringComparison.OrdinalIgnoreCase), parts[2].Trim(), parts[3].Trim());
                    Raise(TAPI_EVENT.TE_CALLNOTIFICATION, new CallEvent(call));
                    call.CallState = CALL_STATE.CS_CONNECTED;
                    Raise(TAPI_EVENT.TE_CALLSTATE, new CallEvent(call));
                    call.CallState = CALL_STATE.CS_DISCONNECTED;
                    Raise(TAPI_EVENT.TE_CALLSTATE, new CallEvent(call));
                }
            }
            finally
            {
                Monitor.Exit(registered);
            }
        }

        private void Raise(TAPI_EVENT tapiEvent, object eventObject)
        {
            if ((EventFilter & (int)tapiEvent) != 0)
                ITTAPIEventNotification_Event_Event?.Invoke(tapiEvent, eventObject);
        }

        private class Address : ITAddress
        {
            public Address(string name) { AddressName = name; }
            public string AddressName { get; }
        }

        private class AddressEnumerator : IEnumAddress
        {
            private readonly List<Address> items;
            private int next;
            public AddressEnumerator(List<Address> items) { this.items = items; }

            public void Next(uint celt, out ITAddress ppElements, ref uint pceltFetched)
            {
                // This stub hands out at most one address per call whatever celt asks for, whereas
                // IEnumAddress.Next fills up to celt elements.
                ppElements = next < items.Count ? items[next++] : null;
                pceltFetched = ppElements == null ? 0u : 1u;
            }
        }

        private class Call : ITCallInfo
        {
            private readonly bool outbound;
            private readonly string number;
            private readonly string name;

            public Call(bool outbound, string number, string name)
            {
                this.outbound = outbound;
                this.number = number;
                this.name = name;
                CallState = CALL_STATE.CS_OFFERING;
            }

            public CALL_STATE CallState { get; set; }

            /// <summary>Origin 1 marks an outbound call, 4 an inbound one.</summary>
            public int get_CallInfoLong(CALLINFO_LONG CallInfoLong)
            {
                // Only CIL_ORIGIN is answered in this stub and every other item throws, while TAPI
                // also answers the other CALLINFO_LONG items.
                if (CallInfoLong != CALLINFO_LONG.CIL_ORIGIN)
                    throw new COMException("Call info not available.");
                return outbound ? 1 : 4;
            }

            /// <summary>The other party is the called side of an outbound and the caller side of an inbound call.</summary>
            public string get_CallInfoString(CALLINFO_STRING CallInfoString)
            {
                // Only the caller or called number and name are answered here, depending on
                // direction. Every other string item throws in this stub, while TAPI returns such
                // items when the call provides them.
                switch (CallInfoString)
                {
                    case CALLINFO_STRING.CIS_CALLERIDNUMBER when !outbound:
                    case CALLINFO_STRING.CIS_CALLEDIDNUMBER when outbound:
                        return number;
                    case CALLINFO_STRING.CIS_CALLERIDNAME when !outbound:
                    case CALLINFO_STRING.CIS_CALLEDIDNAME when outbound:
                        return name;
                }
                throw new COMException("Call info not available.");
            }
        }

        private class CallEvent : ITCallNotificationEvent, ITCallStateEvent
        {
            private readonly Call call;

            public CallEvent(Call call)
            {
                this.call = call;
            }

            public ITCallInfo Call => call;
        }
    }
}
