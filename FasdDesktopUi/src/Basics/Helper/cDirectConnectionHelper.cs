/*
 * Manages one direct connection to the agent of the computer known to the data provider.
 * DirectConnectionStartAsync polls CouldStartDirectConnectionAsync until it reports done. That
 * method activates the connection through the shared communication instance, stores its id,
 * extends it by 300 seconds and starts a timer that repeats the extension. A non-empty
 * directConnectionId is the only marker of an active connection. Reset, also used when an
 * extension fails, clears it and raises DirectConnectionChanged. DirectConnectionStop ends the
 * connection on the server first. Every method logs exceptions instead of throwing them.
 */
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.Logging;

using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace FasdDesktopUi.Basics.Helper
{
    public class cDirectConnectionHelper
    {
        /// <summary>
        /// Guid.Empty means no connection; IsDirectConnectionActive reads only this field.
        /// </summary>
        private Guid directConnectionId = Guid.Empty;
        public bool IsDirectConnectionActive => !directConnectionId.Equals(Guid.Empty);

        public event EventHandler DirectConnectionChanged;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so DirectConnectionChanged
        /// raised through a failed renewal can arrive off the UI thread.
        /// </summary>
        private readonly System.Timers.Timer directConnectionRenewTimer = new System.Timers.Timer();
        private readonly cDataProviderBase dataProvider;
        /// <summary>
        /// Holds the agent device id while an activation request is in flight and null otherwise.
        /// It stops a second attempt for the same device from starting.
        /// </summary>
        private int? isTryingToConnectToDevice;

        public cDirectConnectionHelper(cDataProviderBase dataProvider)
        {
            try
            {
                this.dataProvider = dataProvider;
                // The timer asks for 300 seconds every 180 seconds. If the extension counts from
                // the request, that leaves a 120-second margin.
                directConnectionRenewTimer.Interval = TimeSpan.FromMinutes(3).TotalMilliseconds;
                directConnectionRenewTimer.Elapsed += async (sender, e) => await DirectConnectionExtendDuration(300);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Fatal);
            }
        }

        public void Reset()
        {
            try {
                this.directConnectionId = Guid.Empty;
                this.isTryingToConnectToDevice = null;
                DirectConnectionChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Fatal);
            }
        }

        public async Task DirectConnectionStartAsync()
        {
            MethodBase CM = MethodInfo.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                int retryCount = 0;
                bool shouldTryStartDirectConnection = true;

                // A false result waits 5000 ms and loops again, for at most 60 attempts. So the
                // method gives up after about 300 seconds of delays plus the request times.
                while (shouldTryStartDirectConnection && retryCount < 60)
                {
                    var couldStart = await CouldStartDirectConnectionAsync();

                    shouldTryStartDirectConnection = !couldStart;
                    if (shouldTryStartDirectConnection)
                    {
                        await Task.Delay(5000);
                    }

                    retryCount++;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Fatal);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
        }

        private async Task<bool> CouldStartDirectConnectionAsync()
        {
            try
            {
                if (!dataProvider.Identities.Any(identity => identity.Class == enumFasdInformationClass.Computer))
                {
                    cLogManager.LogEntry("Direct Connection - There was no information class of type computer found.", LogLevels.Fatal);
                    // True here means "stop retrying", not success. Missing prerequisites will not
                    // appear by waiting, so the loop ends at once.
                    return true;
                }

                if (!dataProvider.NamedParameterEntries.TryGetValue("AgentDeviceId", out var valueEntry) || !int.TryParse(valueEntry.GetValue(), out var agentDeviceId))
                {
                    cLogManager.LogEntry("Direct Connection - There was no valid AgentDeviceId found.", LogLevels.Fatal);
                    return true;
                }

                var communicationInstance = cFasdCockpitCommunicationBase.Instance;
                // An activation for this device is already in flight, so this loop ends and leaves
                // that attempt to finish.
                if(this.isTryingToConnectToDevice == agentDeviceId)
                    return true;

                this.isTryingToConnectToDevice = agentDeviceId;
                var directConnectionId = await communicationInstance.TryActivateDirectConnection(agentDeviceId);
                // A null id clears the in-flight marker and returns false, so the caller waits and
                // tries again.
                if (directConnectionId == null)
                {
                    cLogManager.LogEntry("Direct Connection - Failed to receive connection status.", LogLevels.Fatal);
                    this.isTryingToConnectToDevice = null;
                    return false;
                }

                // If Reset ran during the await, the marker is now null. The method then returns
                // without storing the id, extending, starting the timer or raising the event.
                if (this.isTryingToConnectToDevice != agentDeviceId)
                    return true;
                this.directConnectionId = directConnectionId.Value;

                this.isTryingToConnectToDevice = null;

                // The timer only fires after its first interval, so the initial extension is made
                // here. If it fails, Reset clears the id, yet the timer still starts and the event
                // is raised.
                await DirectConnectionExtendDuration(300);

                directConnectionRenewTimer.Start();

                DirectConnectionChanged?.Invoke(this, EventArgs.Empty);
                return true;
            }
            catch (Exception ex)
            {
                this.isTryingToConnectToDevice = null;
                cLogManager.LogException(ex, LogLevels.Fatal);
            }

            // Reached only after an exception, which also ends the retry loop.
            return true;
        }

        public async Task DirectConnectionStop()
        {
            MethodBase CM = MethodInfo.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                // The timer is stopped first so no renewal runs for a connection that is being
                // closed. It stops even when no connection exists.
                directConnectionRenewTimer.Stop();

                if (directConnectionId.Equals(Guid.Empty))
                    return;

                var communicationInstance = cFasdCockpitCommunicationBase.Instance;
                await communicationInstance.StopDirectConnection(directConnectionId);

                // Runs only if the stop call did not throw; otherwise the catch logs it and the id
                // stays set.
                Reset();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Fatal);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
        }

        public async Task<bool> DirectConnectionExtendDuration(int durationInSeconds)
        {
            try
            {
                // After a Reset, timer ticks end here and never call the server.
                if (directConnectionId.Equals(Guid.Empty))
                    return false;

                var communicationInstance = cFasdCockpitCommunicationBase.Instance;
                var success = await communicationInstance.DirectConnectionExtendDuration(directConnectionId, durationInSeconds);

                if (!success)
                {
                    // Clears the state and raises DirectConnectionChanged, but the timer keeps
                    // running.
                    Reset();
                }

                return success;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Fatal);
            }

            // An exception returns false without Reset, so the id stays set and the next tick
            // tries again.
            return false;
        }
    }
}
