/*
 * Stand-in for the telephony client's line manager, the COM server with ProgID
 * "CLMgr.ClientLineMgr". Under Mono, Microsoft.VisualBasic.Interaction.CreateObject finds this
 * class by its ProgId attribute in an assembly beside the program; on Windows the same call creates
 * the COM object of the installed client. It implements the interop interfaces that CLMgrHelper
 * uses (the notification event, IClientLineMgr2.GetLine, IClientLine2.GetState and
 * IClientLineEx2.GetDetailsEx2); the other members throw NotSupportedException.
 *
 * It simulates one line (line 0) and the calls listed in the text file named by the environment
 * variable CLMGR_STUB_CALLS, which it polls every 200 ms once a handler is attached. Each line of
 * the file is one call, played once:
 *     in|<number>|<name>     incoming: Ringing, Active, Terminated, Inactive
 *     out|<number>|<name>    outgoing: Dialing, Active, Terminated, Inactive
 * Each state change is announced as notification (0 = line state changed, parameter = line number).
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using VelbeNo.CLMgrLib;

namespace CLMgrLineManager
{
    [ProgId("CLMgr.ClientLineMgr")]
    public class ClientLineMgrStandIn : IClientLineMgr2, IClientLineMgrEventsDisp_Event
    {
        /// <summary>The line manager's message code for "line state changed".</summary>
        private const int LineStateChangedMessage = 0;

        private readonly StandInLine line = new StandInLine();
        private IClientLineMgrEventsDisp_DispOnLineMgrNotificationEventHandler notification;
        private Timer poller;
        private int playedCalls;

        public event IClientLineMgrEventsDisp_DispOnLineMgrNotificationEventHandler DispOnLineMgrNotification
        {
            add
            {
                lock (line)
                {
                    notification += value;
                    if (poller == null)
                        poller = new Timer(_ => PlayNewCalls(), null, 0, 200);
                }
            }
            remove
            {
                lock (line)
                {
                    notification -= value;
                    if (notification == null)
                    {
                        poller?.Dispose();
                        poller = null;
                    }
                }
            }
        }

        void IClientLineMgr2.GetLine(int iLineNumber, out IClientLine2 ppIClientLine)
        {
            if (iLineNumber != 0)
                throw new COMException("No such line.");
            ppIClientLine = line;
        }

        private void PlayNewCalls()
        {
            string path = Environment.GetEnvironmentVariable("CLMGR_STUB_CALLS");
            if (string.IsNullOrEmpty(path) || !File.Exists(path) || !Monitor.TryEnter(line))
                return;
            try
            {
                string[] calls;
                using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    calls = reader.ReadToEnd().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
                for (; playedCalls < calls.Length && notification != null; playedCalls++)
                {
                    string[] parts = calls[playedCalls].Split('|');
                    if (parts.Length < 3)
                        continue;
                    bool outgoing = parts[0].Trim().Equals("out", StringComparison.OrdinalIgnoreCase);
                    line.Details = new CLMgrLineDetailsEx2 { m_sPeerNumber = parts[1].Trim(), m_sPeerName = parts[2].Trim(), m_bIsOutgoing = outgoing ? 1 : 0 };
                    foreach (CLMgrLineStates state in new[] { outgoing ? CLMgrLineStates.LSDialing : CLMgrLineStates.LSRinging, CLMgrLineStates.LSActive, CLMgrLineStates.LSTerminated, CLMgrLineStates.LSInactive })
                    {
                        line.State = state;
                        notification?.Invoke(LineStateChangedMessage, 0);
                    }
                    line.Details = new CLMgrLineDetailsEx2();
                }
            }
            finally
            {
                Monitor.Exit(line);
            }
        }

        void IClientLineMgr2.Init(string ServerName, out IClPBX ppIClPbx) => throw new NotSupportedException();
        void IClientLineMgr2.ReInit(out IClPBX ppIClPbx, out IClUser ppIClUser) => throw new NotSupportedException();
        void IClientLineMgr2.GetLineManagerType(out SClLineManagerType pLineManagerType) => throw new NotSupportedException();
        void IClientLineMgr2.GetTapiLineCount(out int piTapiLineCount) => throw new NotSupportedException();
        void IClientLineMgr2.GetTapiLineInfo(int iTapiLine, out string psTapiLineName, out uint pTapiLineId) => throw new NotSupportedException();
        void IClientLineMgr2.RegisterServiceWatchdog(uint timeout) => throw new NotSupportedException();
        void IClientLineMgr2.GetTapiMSNCount(out int piTapiMsnCount) => throw new NotSupportedException();
        void IClientLineMgr2.GetTapiMSN(int iMsnNo, out string psTapiMsn) => throw new NotSupportedException();
        void IClientLineMgr2.RegisterUser(string PbxUserName, out IClUser ppIClUser, out uint pulUserId, ref uint pMaxUsers, out string pszPBXUser, out uint pNumReturned) => throw new NotSupportedException();
        void IClientLineMgr2.RegisterSecondaryUser(string PbxUserName, string NtUserName, string NtPassword, out IClUser ppIClUser, out uint pulUserId) => throw new NotSupportedException();
        void IClientLineMgr2.ReleaseUser(uint ulUserId) => throw new NotSupportedException();
        void IClientLineMgr2.GetLineCount(out int piLineCount) => throw new NotSupportedException();
        void IClientLineMgr2.GetAllLines(int iSizeOfArray, out IClientLine2 ppIClientLines) => throw new NotSupportedException();
        void IClientLineMgr2.SelectLine(IClientLine2 pIClientLine, int bAutoHookOff) => throw new NotSupportedException();
        void IClientLineMgr2.SelectLineByNumber(int LineNumber, int bAutoHookOff) => throw new NotSupportedException();
        void IClientLineMgr2.GetSelectedLine(out IClientLine2 ppIClientLine, out int piLineNumber) => throw new NotSupportedException();
        void IClientLineMgr2.GetStates(int iSizeOfArray, out CLMgrLineStates piStates) => throw new NotSupportedException();
        void IClientLineMgr2.RegisterMessageTarget(uint hWnd, uint dwThreadId) => throw new NotSupportedException();
        void IClientLineMgr2.UnRegisterMessageTarget(uint hWnd, uint dwThreadId) => throw new NotSupportedException();
        void IClientLineMgr2.GetCapabilites(out CLMgrCapabilities pCapabilities) => throw new NotSupportedException();
        void IClientLineMgr2.PlaySoundFile(SClDataLocations Location, string sFileName, int bPlayLoop, int iLoopInterval, uint dwVolume) => throw new NotSupportedException();
        void IClientLineMgr2.SetWaveEndpointLevel(uint dwVolume, int bSaveToConfiguration) => throw new NotSupportedException();
        void IClientLineMgr2.SetWaveEndpointRingingLevel(uint dwVolume, int bSaveToConfiguration) => throw new NotSupportedException();
        void IClientLineMgr2.StopPlaySoundFile() => throw new NotSupportedException();
        void IClientLineMgr2.RecordSoundFile(SClDataLocations Location, string sFileName) => throw new NotSupportedException();
        void IClientLineMgr2.StopRecordSoundFile() => throw new NotSupportedException();
        void IClientLineMgr2.GetVersion(out CLMGRVERSIONINFO pdvi) => throw new NotSupportedException();
        void IClientLineMgr2.ReloadLocalSettings() => throw new NotSupportedException();
        void IClientLineMgr2.SwitchWaveDevices(int EnableMicro, int EnableSpeaker) => throw new NotSupportedException();
        void IClientLineMgr2.GetWaveDevicesStates(out int MicroEnabled, out int SpeakerEnabled) => throw new NotSupportedException();
        void IClientLineMgr2.IsServerUp() => throw new NotSupportedException();
        void IClientLineMgr2.EnableNotificationSounds(int bEnable) => throw new NotSupportedException();
        void IClientLineMgr2.SetHandleHookEvents(int bEnable) => throw new NotSupportedException();
        void IClientLineMgr2.GetGroupNotificationDetails(out PubCLMgrGroupNotificationDetails pDetails) => throw new NotSupportedException();
        void IClientLineMgr2.PickupGroupNotificationCall(int LineNumber) => throw new NotSupportedException();
        void IClientLineMgr2.GetNamekeyStates(int iSizeOfArray, out CLMgrNameKeyStates piStates) => throw new NotSupportedException();
        void IClientLineMgr2.GetNamekeyState(int iNameKey, out CLMgrNameKeyStates piState) => throw new NotSupportedException();
        void IClientLineMgr2.SendClientShutDownRequest() => throw new NotSupportedException();


        private class StandInLine : IClientLine2, IClientLineEx2
        {
            public CLMgrLineStates State = CLMgrLineStates.LSInactive;
            public CLMgrLineDetailsEx2 Details;

            void IClientLine2.GetState(out CLMgrLineStates piState) => piState = State;
            void IClientLineEx2.GetDetailsEx2(out CLMgrLineDetailsEx2 pDetails) => pDetails = Details;

            void IClientLineEx2.GetLastCallDetailsEx(out PubCLMgrCallDetailsEx pDetails) => throw new NotSupportedException();
            void IClientLine2.HookOff() => throw new NotSupportedException();
            void IClientLine2.HookOn() => throw new NotSupportedException();
            void IClientLine2.PressHook() => throw new NotSupportedException();
            void IClientLine2.Dial(string dialstring) => throw new NotSupportedException();
            void IClientLine2.Hold(int HoldMusic) => throw new NotSupportedException();
            void IClientLine2.Activate() => throw new NotSupportedException();
            void IClientLine2.DirectCall() => throw new NotSupportedException();
            void IClientLine2.JoinConference(IClientLine2 pIConferenceLine) => throw new NotSupportedException();
            void IClientLine2.TransferCall(IClientLine2 pITargetLine) => throw new NotSupportedException();
            void IClientLine2.ForwardCall(string dialstring) => throw new NotSupportedException();
            void IClientLine2.GetDetails(out __MIDL___MIDL_itf_CLMgr_0000_0000_0001 pDetails) => throw new NotSupportedException();
            void IClientLine2.GetLastCallDetails(out PubCLMgrCallDetails pDetails) => throw new NotSupportedException();
        }
    }
}
