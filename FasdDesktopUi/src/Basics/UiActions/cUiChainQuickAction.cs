/*
 * Runs a chain of configured quick actions one after another, with shared status display,
 * cancellation and history. The constructor resolves the chain's names against the cockpit
 * configuration. GetQuickActionDataAsync stores the data provider and builds the history table and
 * the status monitor model, whose RunQuickAction points back to ProcessActionAsync. That method
 * needs StatusMonitor set beforehand, then wraps each configured action, shares provider and
 * monitor with it and stops on error or cancellation.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdCockpitBase.Models;
using FasdDesktopUi.Basics.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows;

namespace FasdDesktopUi.Basics.UiActions
{
    public class cUiChainQuickAction : cUiQuickAction
    {
        /// <summary>
        /// Counts only the names the config could resolve, so it can be smaller than
        /// ChainedQuickAction.QuickActionNames.
        /// </summary>
        public int QuickActionCount => chainedQuickActionConfigs?.Count ?? 0; // Number of quick actions in this chain
        public cF4sdQuickActionChained ChainedQuickAction { get; set; } // Chain info

        private readonly List<cFasdQuickAction> chainedQuickActionConfigs = []; // List of all quick actions in the chain found in the config

        public cUiChainQuickAction(cF4sdQuickActionChained quickAction) : base(quickAction)
        {
            ChainedQuickAction = quickAction;

            cFasdQuickAction quickActionConfig;
            // Names keep their configured order. For example, names A, B, C with B missing from
            // the config give a chain of A and C, a count of 2 and a logged warning for B.
            foreach (string quickActionName in quickAction.QuickActionNames)
            {
                if (cF4SDCockpitXmlConfig.Instance?.QuickActionConfig?.F4SDQuickActions.QuickActions.TryGetValue(quickActionName, out quickActionConfig) ?? false)
                {
                    chainedQuickActionConfigs.Add(quickActionConfig);
                }
                else
                {
                    cLogManager.LogEntry($"Couldn't find Quick Action with name '{quickActionName}'", LogLevels.warning);
                }
            }
        }

        /// <summary>
        /// Builds one main step per chained action, with the sub-steps taken from that action's own
        /// monitor data. Nested chains recurse through the same method.
        /// </summary>
        public override async Task<cQuickActionStatusMonitorModel> GetQuickActionStatusMonitorData()
        {
            try
            {
                List<cQuickActionStatusMonitorModel.cQuickActionStep> hoActionSteps = [];
                bool requiresUserPermission = false;

                foreach (var quickAction in chainedQuickActionConfigs)
                {
                    cQuickActionStatusMonitorModel.cQuickActionStep step =
                        new cQuickActionStatusMonitorModel.cQuickActionStep(
                            quickAction.Names.GetValue(null),
                            quickAction.Name,
                            cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.main
                        );

                    if (cUiActionBase.GetUiAction(quickAction) is cUiQuickAction uiActionQuickAction)
                    {
                        var stepData = await uiActionQuickAction.GetQuickActionStatusMonitorData();

                        step.SubSteps = stepData.ActionSteps;
                        if (!requiresUserPermission)
                        {
                            // Once any step needs user permission, the flag stays true for the
                            // whole chain.
                            requiresUserPermission = stepData.RequiresUserPermission;
                        }
                    }

                    hoActionSteps.Add(step);
                }

                cQuickActionStatusMonitorModel hoQuickActionStatusMonitorModel = new cQuickActionStatusMonitorModel()
                {
                    ActionName = ChainedQuickAction.Names.GetValue(null),
                    QuickActionDefinition = ChainedQuickAction,
                    ActionSteps = hoActionSteps,
                    RequiresUserPermission = requiresUserPermission,
                    RunQuickAction = ProcessActionAsync,
                };

                // Creates the parameter dictionary only if some action has adjustable parameters,
                // so a chain without any keeps QuickActionParameters null.
                if (chainedQuickActionConfigs.Any(config => config.AdjustableParameters?.Count > 0))
                {
                    hoQuickActionStatusMonitorModel.QuickActionParameters = [];
                }

                foreach (cFasdQuickAction config in chainedQuickActionConfigs)
                {
                    if (config.AdjustableParameters != null)
                    {
                        foreach (KeyValuePair<string, cAdjustableParameter> adjustableParameterKvP in config.AdjustableParameters)
                        {
                            // Keys are deduplicated. If two actions both define a parameter with
                            // the same key, only the first action's definition is offered and
                            // passed on.
                            if (hoQuickActionStatusMonitorModel.QuickActionParameters != null && !hoQuickActionStatusMonitorModel.QuickActionParameters.ContainsKey(adjustableParameterKvP.Key))
                            {
                                hoQuickActionStatusMonitorModel.QuickActionParameters.Add(adjustableParameterKvP.Key, adjustableParameterKvP.Value);
                            }
                        }
                    }
                }

                return hoQuickActionStatusMonitorModel;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }

            return null;
        }

        public override async Task<cDataCanvasDataModel> GetQuickActionDataAsync(cDataProviderBase dataProvider, bool isDetailedLayout)
        {
            // Stored for ProcessActionAsync, which hands this provider to every chained action.
            DataProvider = dataProvider;

            // The first row is the header of the history table: a status column and an
            // execution-time column. Protocol rows for the chain's name are appended below it.
            cDetailedDataModel detailedData = new cDetailedDataModel()
            {
                Heading = cMultiLanguageSupport.GetItem("DetailsPage.History"),
                FullDetailedData =
                    [
                        new List<object>() {
                            "Status", cMultiLanguageSupport.GetItem("QuickAction.Revision.ExecutionTime")
                        },
                    ]
            };

            if (dataProvider != null)
            {
                List<List<object>> protocollEntries = await dataProvider.QuickActionProtocollHelper.GetQuickActionHistoryAsync(ChainedQuickAction.Name);
                foreach (List<object> protocollEntry in protocollEntries)
                {
                    detailedData.FullDetailedData.Add(protocollEntry);
                }
            }

            cQuickActionStatusMonitorModel statusMonitorModel = await GetQuickActionStatusMonitorData();
            // A recommendation without text is dropped, so the canvas shows no empty
            // recommendation block.
            cRecommendationDataModel recommendation = QuickActionRecommendation?.Recommendation != null ? QuickActionRecommendation : null;
            
            return new cDataCanvasDataModel()
            {
                DetailedData = detailedData,
                QuickActionStatusMonitorData = statusMonitorModel,
                RecommendationData = recommendation
            };
        }

        /// <summary>
        /// Marks every main step and sub-step still InProgress as Cancelled. Finished steps keep
        /// their status, so the monitor shows where the chain stopped.
        /// </summary>
        private void CancelRunningActionSteps()
        {
            try
            {
                foreach (cQuickActionStatusMonitorModel.cQuickActionStep mainStep in StatusMonitor.QuickActionData.ActionSteps)
                {
                    if (mainStep.Status == enumQuickActionRevisionStatus.InProgress)
                    {
                        mainStep.Status = enumQuickActionRevisionStatus.Cancelled;
                    }

                    foreach (cQuickActionStatusMonitorModel.cQuickActionStep subStep in mainStep.SubSteps)
                    {
                        if (subStep.Status == enumQuickActionRevisionStatus.InProgress)
                        {
                            subStep.Status = enumQuickActionRevisionStatus.Cancelled;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        public async override Task<List<object>> ProcessActionAsync(System.Threading.CancellationToken token, Dictionary<cAdjustableParameter, object> ParameterDictionary = null)
        {
            try
            {
                // An empty chain returns null instead of a status row.
                if (chainedQuickActionConfigs?.Count <= 0)
                {
                    return null;
                }

                foreach (cFasdQuickAction quickAction in chainedQuickActionConfigs)
                {
                    // Cancellation is checked only between actions. The action that is already
                    // running gets the same token and has to honour it itself.
                    if (token.IsCancellationRequested)
                    {
                        // do not start new actions
                        break;
                    }

                    cUiActionBase uiAction = cUiActionBase.GetUiAction(quickAction);
                    if (uiAction != null)
                    {
                        if (uiAction is cUiQuickAction uiActionQuickAction)
                        {
                            uiActionQuickAction.DataProvider = DataProvider;
                            uiActionQuickAction.StatusMonitor = StatusMonitor;

                            // Collapses every StackPanel in the completion panel, then reveals the
                            // element whose Tag equals the current action's name, so only the
                            // current action's completion status is shown.
                            foreach (object statusObject in StatusMonitor.CompletionStatusPanel.Children)
                            {
                                if (statusObject is StackPanel statusPanel)
                                {
                                    statusPanel.Visibility = Visibility.Collapsed;
                                }
                                if (statusObject is FrameworkElement element)
                                {
                                    if (element.Tag?.Equals(quickAction.Name) ?? false)
                                    {
                                        element.Visibility = Visibility.Visible;
                                    }
                                }
                            }

                            List<object> resultAction = await uiActionQuickAction.ProcessActionAsync(token, ParameterDictionary);
                            if (resultAction != null)
                            {
                                // An error is detected by comparing the first result entry with
                                // the localized error text, so each chained action must report its
                                // status with that same text.
                                if (resultAction[0].Equals(cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedWithError")))
                                {
                                    //abbruch bei Fehler im Ablauf
                                    CancelRunningActionSteps();

                                    // The first failure stops the chain. Later actions never
                                    // start, and the result row is error plus the current time.
                                    return [cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedWithError"), cHealthCardStateBase.GetDisplayValue(DateTime.Now, enumHealthCardDisplayTypes.DateAndTime)]; // Error
                                }
                            }
                        }
                    }
                }

                // The loop also exits through break on cancellation, so this check tells a
                // cancelled run apart from a completed one.
                if (token.IsCancellationRequested)
                {
                    CancelRunningActionSteps();

                    // Cancelled by user or other external trigger
                    return [cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.Canceled"), cHealthCardStateBase.GetDisplayValue(DateTime.Now, enumHealthCardDisplayTypes.DateAndTime)];
                }

                // Every result row has two entries: the localized status text and the finish time
                // formatted for display.
                return [cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedSuccessfull"), cHealthCardStateBase.GetDisplayValue(DateTime.Now, enumHealthCardDisplayTypes.DateAndTime)]; // Success

            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }

            return null;
        }
    }
}
