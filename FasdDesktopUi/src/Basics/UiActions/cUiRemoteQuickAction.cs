/*
 * Runs a configured remote script on the user's device through the management agent, then turns
 * the result into status-monitor, protocol and analytics data. GetQuickActionStatusMonitorData
 * builds the step list: connect, an optional user-acceptance step, then running. It hands
 * ProcessActionAsync to the monitor as the delegate that starts the run. ProcessActionAsync starts
 * the agent script and polls its task status through UpdateQuickActionStatus, which ticks off
 * steps. It then fetches the finished revision with GetRevisionForStatusMonitor and fills the
 * measures, outputs and step results. It reads DataProvider, which GetQuickActionDataAsync
 * assigns, and the inherited StatusMonitor, so both must be set before a run.
 */
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdCockpitBase.Models;
using FasdDesktopUi.Basics.Models;
using static FasdDesktopUi.Basics.UserControls.QuickActionStatusMonitor;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FasdDesktopUi.Basics.UiActions
{
    /// <summary>
    /// Quick action whose work is done by an agent-side script identified by the remote
    /// definition's AgentScriptId, rather than locally.
    /// </summary>
    public class cUiRemoteQuickAction : cUiQuickAction
    {
        /// <summary>
        /// Typed copy of the definition passed to the base class, kept so agent-specific members
        /// such as AgentScriptId, Parameters and QuickActionMeasures can be reached without
        /// casting.
        /// </summary>
        public cF4sdQuickActionRemote RemoteQuickAction { get; set; }

        public cUiRemoteQuickAction(cF4sdQuickActionRemote quickAction) : base(quickAction)
        {
            this.RemoteQuickAction = quickAction;
        }

        /// <summary>
        /// Gathers QuickAction specific data that is shown in the ActionMonitor and QuickActionResultPopup before a quick action is run.
        /// </summary>
        public override async Task<cQuickActionStatusMonitorModel> GetQuickActionStatusMonitorData()
        {
            // The agent's script definition is fetched on every call, because only it says whether
            // the device user has to accept the run before it starts.
            var identity = RemoteQuickAction.AgentScriptId;
            var quickActionScript = await cFasdCockpitCommunicationBase.Instance.GetQuickActionOfAgent(identity);

            // The step order matters: UpdateQuickActionStatus and SetQuickActionStepStatuses find
            // steps by their step type. A script without a permission requirement therefore gets
            // only the connect and running steps, for example two steps instead of three.
            var actionSteps = new List<cQuickActionStatusMonitorModel.cQuickActionStep>()
            {
                new cQuickActionStatusMonitorModel.cQuickActionStep(cMultiLanguageSupport.GetItem("QuickAction.Remote.Connect"), RemoteQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.connectingToClient)
            };

            if (quickActionScript != null && quickActionScript.UserPermissionRequired)
            {
                actionSteps.Add(new cQuickActionStatusMonitorModel.cQuickActionStep(cMultiLanguageSupport.GetItem("QuickAction.Remote.UserAcceptance"), RemoteQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.waitingForUserAcceptance));
            }
            actionSteps.Add(new cQuickActionStatusMonitorModel.cQuickActionStep(cMultiLanguageSupport.GetItem("QuickAction.Remote.Running"), RemoteQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.running));

            // RunQuickAction points back at ProcessActionAsync, so the monitor that shows these
            // steps is also what starts the run and receives its result list.
            var quickActionStatusMonitorData = new cQuickActionStatusMonitorModel
            {
                ActionName = RemoteQuickAction.Names.GetValue(null, ""),
                QuickActionDefinition = RemoteQuickAction,
                RequiresUserPermission = quickActionScript != null ? quickActionScript.UserPermissionRequired : false,
                ActionSteps = actionSteps,
                QuickActionParameters = RemoteQuickAction.AdjustableParameters,
                RunQuickAction = ProcessActionAsync
            };
            return quickActionStatusMonitorData;
        }

        /// <summary>
        /// Gathers QuickAction specific data that is shown in the data canvas
        /// </summary>
        /// <param name="dataProvider">The central data provider for the cockpit application.</param>
        public override async Task<cDataCanvasDataModel> GetQuickActionDataAsync(cDataProviderBase dataProvider, bool isDetailedLayout)
        {
            // Stored on the instance because ProcessActionAsync has no provider parameter and
            // reads named parameters, identities, the case id and the protocol helper from this
            // field.
            this.DataProvider = dataProvider;
            var quickActionDataPageModel = new cDetailedDataModel()
            {
                Heading = cMultiLanguageSupport.GetItem("DetailsPage.History")
            };
            // Add quick action history only in case we are in a detailed layout, otherwise the history stays empty.
            if (isDetailedLayout)
            {
                // The first row is the column header, with a status and an execution-time column.
                // Each history entry appended below must follow the same two-column shape, which
                // matches the list ProcessActionAsync returns.
                quickActionDataPageModel.FullDetailedData = new List<object>()
                {
                    new List<object>(){"Status", cMultiLanguageSupport.GetItem("QuickAction.Revision.ExecutionTime")},
                };
                var quickActionHistory = await dataProvider.QuickActionProtocollHelper.GetQuickActionHistoryAsync(this.RemoteQuickAction.Name);
                foreach (var quickActionHistoryEntry in quickActionHistory)
                {
                    // Column index 1 holds the execution time and is replaced in place by its date
                    // display text, so every history entry needs at least two elements.
                    quickActionHistoryEntry[1] = cHealthCardStateBase.GetDisplayValue(quickActionHistoryEntry[1], enumHealthCardDisplayTypes.date);
                    quickActionDataPageModel.FullDetailedData.Add(quickActionHistoryEntry);
                }
            }
            else
            {
                quickActionDataPageModel.FullDetailedData = new List<object>();
            }
            // Requesting the monitor data again here means that each canvas refresh also fetches
            // the agent script definition once more.
            var quickActionStatusMonitorData = await this.GetQuickActionStatusMonitorData();
            // A recommendation object is only passed on when it actually carries a Recommendation.
            // An object with a null Recommendation is treated the same as no recommendation.
            var quickActionRecommendationData = this.QuickActionRecommendation == null || this.QuickActionRecommendation.Recommendation == null ? null : this.QuickActionRecommendation;
            var quickActionDataForDataCanvas = new cDataCanvasDataModel() { DetailedData = quickActionDataPageModel, QuickActionStatusMonitorData = quickActionStatusMonitorData, RecommendationData = quickActionRecommendationData };
            return quickActionDataForDataCanvas;
        }

        /// <summary>
        /// Processes a quick action call and invokes required UI updates while the quick action is being run.
        /// </summary>
        /// <param name="token">This cancellation token is shared with the processing animation and gets triggered in case a user clicks the cancel button.</param>
        public override async Task<List<object>> ProcessActionAsync(CancellationToken token, Dictionary<cAdjustableParameter, object> ParameterDictionary = null)
        {
            try
            {
                // Int32.MinValue stays as the device id only when no AgentDeviceId entry exists.
                // int.TryParse writes 0 on failure, so an entry of "abc" yields 0 while "4711"
                // yields 4711.
                var agentId = Int32.MinValue;
                int? agentUserId = null;
                DateTime startTime = DateTime.UtcNow;
                if(DataProvider.NamedParameterEntries.TryGetValue("AgentDeviceId", out var deviceIdValue))
                {
                    int.TryParse(deviceIdValue.GetValue(), out agentId);
                }

                // A user id is sent only when the action declares the User information class and a
                // parsable AgentUserId exists. Otherwise null is passed and the script is
                // addressed to the device alone.
                if (RemoteQuickAction.InformationClasses.Contains(enumFasdInformationClass.User) && DataProvider.NamedParameterEntries.TryGetValue("AgentUserId", out var userIdValue) && int.TryParse(userIdValue.GetValue(), out var parsedAgentUserId))
                {
                    agentUserId = parsedAgentUserId;
                }

                // Without an organization code, no agent call is made and this empty revision
                // flows through the rest of the method as the result.
                var QuickActionResult = new cF4sdQuickActionRevision();
                if (cCockpitConfiguration.Instance.agentApiConfiguration.OrganizationCode != null)
                {
                    // replace {placeholders} inside parameter text
                    var parametersSource = cExternalToolExecutor.ReplaceParameters(RemoteQuickAction.Parameters, DataProvider.NamedParameterEntries, false, ParameterDictionary);
                    // The returned information supplies two separate ids. TaskId is used for
                    // polling and cancelling, and RevisionId is used for fetching the result.
                    var scriptInformation = await cFasdCockpitCommunicationBase.Instance.RunAgentScript(RemoteQuickAction, (int)cCockpitConfiguration.Instance.agentApiConfiguration.OrganizationCode, agentId, agentUserId, parametersSource);
                    // Polling returns once processing has started, the task is reported invalid or
                    // unknown, or the token is cancelled. Only then is the revision requested.
                    await UpdateQuickActionStatus(scriptInformation.TaskId, token);
                    // A null result comes back when the token was cancelled before the fetch or
                    // when the fetch threw an exception.
                    QuickActionResult = await GetRevisionForStatusMonitor(scriptInformation.RevisionId, scriptInformation.TaskId, token);
                    // error on ps-script run will be caught here
                    if(QuickActionResult != null && QuickActionResult.Status == enumQuickActionRevisionStatus.finishedWithError)
                    {
                        // error has to be wrapped in an output structure for formatting
                        var outputError = JsonConvert.SerializeObject(new cF4sdQuickActionRevision.cOutput() { ErrorCode = 1, ErrorDescription = QuickActionResult.OutputText });
                        QuickActionResult.OutputText = outputError;
                    }
                }

                // Status "canceled"
                if (QuickActionResult == null)
                {
                    // Any null result, whether from cancellation or a failed fetch, is shown as
                    // finishedWithError carrying the localized canceled text.
                    QuickActionResult = new cF4sdQuickActionRevision()
                    {
                        Status = enumQuickActionRevisionStatus.finishedWithError,
                        OutputText = cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.Canceled"),
                    };
                }

                // Set StatusMonitor, so that Measures that are returned from a RemoteQuickAction are fit to be shown in the StatusMonitor and QuickActionResultPopUp
                if (QuickActionResult.Measures?.Count > 0)
                {
                    // Only measures whose id appears in the definition's QuickActionMeasures
                    // survive the mapping. If none match, or the mapping fails, any earlier
                    // MeasureValues on the monitor remain unchanged.
                    var measures = GetStatusMonitorMeasureValues(QuickActionResult.Measures);
                    if (measures?.Count > 0)
                    {
                        StatusMonitor.MeasureValues = measures;
                    }
                }

                var quickActionOutput = cQuickActionOutput.GetQuickActionOutput(QuickActionResult.Output, DataProvider);
                var protocolOutput = cQuickActionOutput.GetQuickActionOutput(QuickActionResult.Output, DataProvider); // second object needs to be generated for protocol!

                // Cancellation is checked only after the revision step. A cancel pressed during
                // polling therefore still ends in the cancel branch, even though a result object
                // exists.
                if (!token.IsCancellationRequested)
                {
                    // Add quick action QuickActionResult to StatusMonitor QuickActionOutputs, so that results can be shown in QuickActionResultPopUp
                    StatusMonitor.QuickActionOutputs.Add(QuickActionResult.Output);

                    // The output's own error flag outranks the revision status. A revision
                    // reported as finishedSuccessfully whose output has IsError true marks the
                    // steps as finishedWithError.
                    var dataPreProcessingStatus = (quickActionOutput?.IsError == true) ? enumQuickActionRevisionStatus.finishedWithError : QuickActionResult.Status;
                    // Both the running step and the main step receive the same final status, so
                    // the overall indicator and the running step always agree.
                    cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps, RemoteQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.running, dataPreProcessingStatus);
                    cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps, RemoteQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.main, dataPreProcessingStatus);
                    // Add Quick Action result to Protocol
                    DataProvider.QuickActionProtocollHelper.AddQuickActionResultToProtocoll(RemoteQuickAction.Names.GetValue(cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage,""), RemoteQuickAction, true, protocolOutput, StatusMonitor.MeasureValues);
                }
                else
                {
                    // Steps that have not yet finished are marked as canceled, so the monitor does
                    // not keep showing them as pending.
                    cQuickActionStatusMonitorModel.cQuickActionStep.CancelRemainingQuickActionSteps(StatusMonitor.QuickActionData.ActionSteps);
                    quickActionOutput = new cQuickActionOutputSingle(new cF4sdQuickActionRevision.cOutput { ResultCode = enumQuickActionSuccess.Warning, ErrorDescription = cMultiLanguageSupport.GetItem("QuickAction.Copy.Output.Cancel") });
                    // The cancel text for the protocol is produced in the protocol language by
                    // switching the global current language and switching it back. When no
                    // protocol language is configured, protocolOutput stays the one built from the
                    // revision output.
                    if (cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage != null)
                    {
                        var oldLanguage = cMultiLanguageSupport.CurrentLanguage;
                        cMultiLanguageSupport.CurrentLanguage = cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage;
                        protocolOutput = new cQuickActionOutputSingle(new cF4sdQuickActionRevision.cOutput { ResultCode = enumQuickActionSuccess.Warning, ErrorDescription = cMultiLanguageSupport.GetItem("QuickAction.Copy.Output.Cancel") });
                        cMultiLanguageSupport.CurrentLanguage = oldLanguage;
                    }
                    DataProvider.QuickActionProtocollHelper.AddQuickActionResultToProtocoll(RemoteQuickAction.Names.GetValue(cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage, ""), RemoteQuickAction, true, protocolOutput, StatusMonitor.MeasureValues);
                    // The canceled path returns early, so no analytics report is sent for canceled
                    // runs.
                    return new List<object>()
                    {
                        cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.Canceled"),
                        cHealthCardStateBase.GetDisplayValue(DateTime.Now, enumHealthCardDisplayTypes.date)
                    };
                }

                // header string
                string quickActionResult;
                // Maps the revision status to the localized header text, for example
                // finishedWithError to the "FinishedWithError" text. Any status without its own
                // case falls back to the unknown text.
                switch (QuickActionResult.Status)
                {
                    case enumQuickActionRevisionStatus.inprogress:
                        quickActionResult = cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.InProgress");
                        break;
                    case enumQuickActionRevisionStatus.finishedSuccessfully:
                        quickActionResult = cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedSuccessfull");
                        break;
                    case enumQuickActionRevisionStatus.finishedWithError:
                        quickActionResult = cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedWithError");
                        break;
                    case enumQuickActionRevisionStatus.unknown:
                    default:
                        quickActionResult = cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.Unknown");
                        break;
                }

                // The report is started without being awaited, so the result list is returned at
                // once. A failure here can only be logged and never reaches the caller.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        // Parameters and result values are sent as compact JSON, or as null when
                        // absent. Start is the UTC time taken at method entry and Finish is the
                        // UTC time at which the report is built, so the span includes polling and
                        // the revision fetch.
                        var analyticsData = new cF4SDQuickActionParameters()
                        {
                            CaseId = DataProvider.CaseId,
                            QuickActionId = RemoteQuickAction.Id,
                            QuickActionName = RemoteQuickAction.Name,
                            Paramaters = ParameterDictionary == null ? null : JsonConvert.SerializeObject(ParameterDictionary, Formatting.None),
                            Result = QuickActionResult.Output.Values == null ? null : JsonConvert.SerializeObject(QuickActionResult.Output.Values, Formatting.None),
                            ErrorCode = QuickActionResult.Output.ErrorCode,
                            ErrorDescription = QuickActionResult.Output.ErrorDescription,
                            Start = startTime,
                            Finish = DateTime.UtcNow,
                            UserId = DataProvider?.Identities?.FirstOrDefault(identity => identity.Class == enumFasdInformationClass.User)?.Id,
                            DeviceId = DataProvider?.Identities?.FirstOrDefault(identity => identity.Class == enumFasdInformationClass.Device)?.Id,
                            ExecutionType = RemoteQuickAction.ExecutionType,
                            ResultType = RemoteQuickAction.ResultType
                        };

                        // A false return from the report call is logged as a warning. Exceptions,
                        // including those thrown while building the data, are logged as errors by
                        // the surrounding catch.
                        if (!await cFasdCockpitCommunicationBase.Instance.ReportQuickAction(analyticsData))
                        {
                            cLogManager.LogEntry($"Failed to report QuickAction '{RemoteQuickAction.Name}' for case '{analyticsData.CaseId}' to Analytics.", LogLevels.Warn);
                        }
                    }
                    catch (Exception ex)
                    {
                        cLogManager.LogException(ex, LogLevels.Error);
                    }
                });

                // The two entries, status text and local execution time, have the same shape as a
                // history row, with the time formatted as a date display value.
                return new List<object>()
                {
                    quickActionResult,
                    cHealthCardStateBase.GetDisplayValue(DateTime.Now, enumHealthCardDisplayTypes.date)
                };
            }
            catch (Exception ex)
            {
                // Any exception in the run is logged and then falls through to the
                // finishedWithError list below, so callers always receive a two-element list.
                cLogManager.LogException(ex, LogLevels.Error);
            }

            // Status "finished with error" (FinishedWithError.png)
            return new List<object>()
            {
                cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedWithError"),
                cHealthCardStateBase.GetDisplayValue(DateTime.Now, enumHealthCardDisplayTypes.date)
            };
        }

        /// <summary>
        /// Joins the measures returned by the agent with the configured measure definitions by id,
        /// taking names and display settings from the configuration and values from the result. An
        /// empty input gives an empty list, while an exception gives null.
        /// </summary>
        private List<cQuickActionMeasureValue> GetStatusMonitorMeasureValues(List<cF4sdQuickActionRevision.cMeasure> measures)
        {
            try
            {
                var statusMonitorMeasures = new List<cQuickActionMeasureValue>();

                foreach (var measure in measures)
                {
                    if (RemoteQuickAction.QuickActionMeasures.TryGetValue(measure.Id, out var quickActionMeasure))
                    {
                        statusMonitorMeasures.Add(new cQuickActionMeasureValue()
                        {
                            Id = measure.Id,
                            Names = quickActionMeasure.Names,
                            Display = quickActionMeasure.Display,
                            Value = measure.Value,
                            PostValue = measure.PostValue
                        });
                    }
                }
                return statusMonitorMeasures;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return null;
        }

        /// <summary>
        /// Polls the agent task status every 250 ms and marks the monitor steps already passed as
        /// finishedSuccessfully. It returns once processing is under way, on an invalid or unknown
        /// status, or on cancellation. Idle and connecting statuses keep the loop running.
        /// </summary>
        private async Task UpdateQuickActionStatus(int taskId, CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    var taskStatus = await cFasdCockpitCommunicationBase.Instance.GetAgentQuickActionStatus(taskId);
                    // Shortcut to success on unknown task status
                    if (taskStatus == enumQuickActionStatus.unknown)
                    {
                        // Leaves the loop before any step is updated, so the remaining steps are
                        // settled later by the final status handling in ProcessActionAsync.
                        break;
                    }

                    var steps = new List<cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType>();
                    switch (taskStatus)
                    {

                        case enumQuickActionStatus.connectionToClientInProgress:
                            steps = new List<cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType>() { cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.connectingToClient };
                            break;
                        case enumQuickActionStatus.waitingForUserAcceptance:
                        case enumQuickActionStatus.processingInProgress:
                            // Waiting for acceptance and processing both mark connect and
                            // acceptance as done. SetQuickActionStepStatuses receives the
                            // acceptance type even when the step list has no such step.
                            steps = new List<cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType>() { cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.connectingToClient, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.waitingForUserAcceptance };
                            break;
                        case enumQuickActionStatus.invalidTask:
                            // An invalid task cancels every step not already finished successfully
                            // and ends the polling. The caller still requests the revision
                            // afterwards.
                            foreach (var actionStep in StatusMonitor.QuickActionData.ActionSteps.Where(step => step.Status != enumQuickActionRevisionStatus.finishedSuccessfully))
                            {
                                actionStep.Status = enumQuickActionRevisionStatus.canceled;
                            }
                            break;
                        case enumQuickActionStatus.idle:
                        default:
                            break;
                    }

                    foreach (var step in steps)
                    {
                        cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps, RemoteQuickAction.Name, step, enumQuickActionRevisionStatus.finishedSuccessfully);
                    }

                    if (taskStatus == enumQuickActionStatus.processingInProgress || taskStatus == enumQuickActionStatus.invalidTask)
                    {
                        break;
                    }

                    // The delay does not observe the token, so a cancel is noticed at the next
                    // loop check, at most about 250 ms later.
                    await Task.Delay(250);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// Returns the agent revision unless the token is already cancelled, in which case it asks
        /// the agent to cancel the task and returns null. The organization code cast is only
        /// reached from ProcessActionAsync after that method has checked the code for null.
        /// </summary>
        private async Task<cF4sdQuickActionRevision> GetRevisionForStatusMonitor(int revisionId, int taskId, CancellationToken token)
        {
            try
            {
                if (!token.IsCancellationRequested)
                {
                    var quickActionRevision = await cFasdCockpitCommunicationBase.Instance.GetAgentRevision(revisionId, (int)cCockpitConfiguration.Instance.agentApiConfiguration.OrganizationCode);
                    return quickActionRevision;
                }
                else
                {
                    // Cancelling the agent task here makes a cancel pressed during polling stop
                    // the script on the device as well, and not only in the monitor.
                    await cFasdCockpitCommunicationBase.Instance.CancelAgentTask(taskId);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return null;
        }
    }
}
