/*
 * Keeps one provider per main identity id in a static map and makes the last one fetched the
 * CurrentProvider, which other code reaches statically. Each provider owns the health card data,
 * direct connection and quick action protocol helpers, each built with a reference back to it.
 * StartCase gives the provider a fresh case id and raises CaseChanged; with analytics active it
 * also registers the case with the server in the background and then sends a keep-alive every
 * minute. CloseCaseAsync empties the id, stops direct connections, reports the close with the
 * working time, stops the timer and resets cached data. Every change of the case id happens under
 * one lock, so a server reply for a case that was replaced in the meantime starts no timer.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Documents;
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.Logging;
using FasdDesktopUi.Basics.Helper;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UserControls;
using FasdDesktopUi.Pages.CustomMessageBox;
using static LORDALIX.FASD.Cockpit.Communication.cFasdCockpitCommunicationBase;
using Exception = System.Exception;
using Timer = System.Timers.Timer;

namespace FasdDesktopUi.Basics
{
    public class cDataProviderBase
    {
        #region private properties

        /// <summary>
        /// ResetCachedData puts a new empty document here, and GetCaseNotes returns whichever
        /// instance is current, so anyone still holding the old document does not see the reset.
        /// </summary>
        public FlowDocument caseNotes = new FlowDocument();
        public cNamedParameterList NamedParameterEntries { get; private set; } = new cNamedParameterList();


        /// <summary>
        /// Entries are added by GetDataProviderFor and never removed by this class, so a provider
        /// lives on for its identity id.
        /// </summary>
        private static readonly Dictionary<Guid, cDataProviderBase> DataProviders = new Dictionary<Guid, cDataProviderBase>();
        private readonly object caseIdLockObject = new object();
        private Timer caseAliveTimer;

        #endregion

        #region public properties

        /// <summary>
        /// Set only by GetDataProviderFor, to the provider it is about to return.
        /// </summary>
        public static cDataProviderBase CurrentProvider { get; private set; }

        public Guid CaseId { get; private set; }

        public cHealthCardDataHelper HealthCardDataHelper { get; private set; }

        public cDirectConnectionHelper DirectConnectionHelper { get; private set; }

        public cQuickActionProtocollHelper QuickActionProtocollHelper { get; private set; }

        public Dictionary<enumFasdInformationClass, List<cF4sdApiSearchResultRelation>> StoredRelations { get; private set; }

        public List<cF4sdIdentityEntry> Identities { get; set; }

        #endregion

        #region events

        public static event EventHandler CaseChanged;

        #endregion

        #region ctors

        /// <summary>
        /// Private, so instances come only from GetDataProviderFor; the helpers receive this
        /// provider while it is still being built.
        /// </summary>
        private cDataProviderBase()
        {
            HealthCardDataHelper = new cHealthCardDataHelper(this);
            DirectConnectionHelper = new cDirectConnectionHelper(this);
            QuickActionProtocollHelper = new cQuickActionProtocollHelper(this);
        }

        #endregion

        #region public methods

        /// <summary>
        /// A null identity logs, shows an error box and returns null without touching
        /// CurrentProvider. A second call with the same Id returns the same object. Relations are
        /// replaced only when non-null, so passing null keeps the earlier ones. An exception is
        /// logged and the method returns whatever was found so far, possibly a provider that was
        /// not made current.
        /// </summary>
        public static cDataProviderBase GetDataProviderFor(cF4sdIdentityEntry MainIdentity, Dictionary<enumFasdInformationClass, List<cF4sdApiSearchResultRelation>> storedRelations)
        {
            cDataProviderBase DataProvider = null;
            try
            {
                if (MainIdentity == null)
                {
                    cLogManager.LogEntry("No identity was set for this case.", LogLevels.Error);
                    CustomMessageBox.Show("No identity was set for this case.", "Load new case", enumHealthCardStateLevel.Error);
                    return DataProvider;
                }

                if (!DataProviders.TryGetValue(MainIdentity.Id, out DataProvider))
                {
                    DataProvider = new cDataProviderBase();
                    DataProviders.Add(MainIdentity.Id, DataProvider);
                }

                if (storedRelations != null)
                {
                    DataProvider.StoredRelations = storedRelations;
                }
                // Rebuilt on every call, even for a reused provider, replacing the list from the
                // field initializer or from an earlier call.
                DataProvider.NamedParameterEntries = new cNamedParameterList(DataProvider);

                CurrentProvider = DataProvider;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return DataProvider;
        }

        public void StartCase(Guid userId)
        {
            var CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                Guid newCaseId;
                // Same lock as the stale-reply check in the background task and the clearing in
                // CloseCaseAsync.
                lock (caseIdLockObject)
                {
                    CaseId = Guid.NewGuid();
                    newCaseId = CaseId;
                }

                if (cFasdCockpitConfig.IsAnalyticsActive)
                {
                    // Runs in the background, so StartCase returns and raises CaseChanged without
                    // waiting for the server.
                    Task.Run(async () =>
                    {
                        try
                        {
                            var parameters = new cF4SDCaseParameters
                            {
                                CaseId = newCaseId,
                                SessionId = cFasdCockpitConfig.SessionId,
                                UserId = userId
                            };

                            if (!await Instance.StartCase(parameters))
                            {
                                cLogManager.LogEntry($"Could not start case '{parameters.CaseId}' for user '{parameters.UserId}' in session '{parameters.SessionId}'.", LogLevels.Warn);
                                return;
                            }

                            lock (caseIdLockObject)
                            {
                                // Example: case A is started, then case B before A's reply
                                // arrives; A's reply finds B's id here and returns, so only B gets
                                // a keep-alive timer.
                                if (!CaseId.Equals(newCaseId))
                                    return;

                                // Replacing the previous timer keeps at most one keep-alive timer
                                // per provider.
                                caseAliveTimer?.Stop();
                                caseAliveTimer?.Dispose();
                                caseAliveTimer = new Timer(1000 * 60); // every minute
                                // The handler reads the CaseId property at each elapse rather than
                                // capturing newCaseId; a System.Timers.Timer repeats by default,
                                // so it fires every minute until stopped.
                                caseAliveTimer.Elapsed += async (sender, e) => await Instance.KeepAliveCase(CaseId);
                                caseAliveTimer.Start();
                            }
                        }
                        catch (Exception ex)
                        {
                            cLogManager.LogException(ex, LogLevels.Error);
                        }
                    });
                }
                CaseChanged?.Invoke(this, new EventArgs());
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }

            cLogManager.LogMethodEnd(CM);
        }

        public async Task CloseCaseAsync()
        {
            var CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                Guid OldCaseId;
                lock (caseIdLockObject)
                {
                    OldCaseId = CaseId;
                    // Guid.Empty means no case is open, so a second close returns here without
                    // doing anything.
                    if (CaseId.Equals(Guid.Empty))
                    {
                        return;
                    }
                    // Cleared inside the lock before any await, so a start task that finishes
                    // during closing sees a different id and creates no timer.
                    CaseId = Guid.Empty;
                }

                var CloseTasks = new List<Task>();

                // Stop running direct connection tasks
                CloseTasks.Add(DirectConnectionHelper.DirectConnectionStop());

                if (cFasdCockpitConfig.IsAnalyticsActive)
                {
                    // The cast unboxes, so the entry has to hold a double; any other type throws,
                    // the catch below logs it, and the rest of closing, including the reset, is
                    // skipped.
                    object NettoWorkingTime = TimerView.GetWorkTimes()["NettoWorkingTime"];

                    cF4SDCaseStatusParameters ps = new cF4SDCaseStatusParameters
                    {
                        CaseId = OldCaseId,
                        StatusId = 5, // Close (StatusId 5) from database
                        ActiveTime = (double)NettoWorkingTime
                    };
                    CloseTasks.Add(Instance.UpdateCase(ps, TimerView.caseTimes));

                    // Stop KeepAlive timer.
                    caseAliveTimer?.Stop();
                    caseAliveTimer?.Dispose();
                    caseAliveTimer = null;
                }

                // Waits for both the direct connection stop and the status update; if either
                // throws, WhenAll rethrows, the catch logs it and the cached data is not reset.
                await Task.WhenAll(CloseTasks);

                // reset data
                ResetCachedData();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            cLogManager.LogMethodEnd(CM);
        }

        /// <summary>
        /// All steps share one try, so a failure in one helper's Reset skips the steps after it.
        /// </summary>
        private void ResetCachedData()
        {
            // notes
            try
            {
                caseNotes = new FlowDocument();

                DirectConnectionHelper.Reset();
                HealthCardDataHelper.Reset();
                // QuickActions
                QuickActionProtocollHelper.QuickActionHistoryProtocol.Clear();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        public static event EventHandler CaseNotesChanged;

        // cannot be async because WPF-Thread must be blocked until saved
        public void SaveCaseNotes()
        {
            try
            {
                // Handlers run one after another on the calling thread; an exception from one is
                // logged and the handlers after it do not run.
                CaseNotesChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        public FlowDocument GetCaseNotes()
        {
            // Returns the live document rather than a copy, so edits made by the caller change the
            // case notes directly.
            return caseNotes;
        }

        #endregion

    }
}
