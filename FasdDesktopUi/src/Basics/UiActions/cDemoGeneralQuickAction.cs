/*
 * Simulates a remote support action for demos. GetQuickActionDataAsync builds a fixed, localized
 * run history whose times are offsets from now, plus a status monitor model with a connect step
 * and a run step. It wires ProcessActionAsync as the monitor's run callback and stores the
 * provider for later use. ProcessActionAsync marks the connect step running and waits two seconds.
 * It then either records output, measures and a protocol entry and returns a success row, or, when
 * the token was canceled, marks the step aborted and returns a canceled row. Both rows hold a
 * status text and the display time.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdCockpitBase.Models;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UserControls;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace FasdDesktopUi.Basics.UiActions
{
    public class cDemoGeneralQuickAction : cUiQuickAction
    {
        /// <summary>
        /// Set only when the definition passed to the constructor is a cDemoQuickAction. Both data
        /// methods read its Name, parameters, revision and measure definitions.
        /// </summary>
        public cDemoQuickAction DemoQuickAction { get; set; }

        public cDemoGeneralQuickAction() : base(null)
        {
            Name = "General QuickAction";
            Description = "General QuickAction Description";
        }

        /// <summary>
        /// Name and description come from the definition's localized collections through GetValue.
        /// </summary>
        public cDemoGeneralQuickAction(cFasdQuickAction quickAction) :base(quickAction)
        {
            Name = quickAction.Names.GetValue();
            Description = quickAction.Descriptions.GetValue();

            if (quickAction is cDemoQuickAction dqa)
                DemoQuickAction = dqa;
        }
    
        public override async Task<cDataCanvasDataModel> GetQuickActionDataAsync(cDataProviderBase dataProvider = null, bool isDetailedLayout = false)
        {
            // Delay(0) is already complete, so everything below runs on without yielding.
            await Task.Delay(0);
            // Stored so that ProcessActionAsync, which has no provider parameter, can write the
            // protocol entry later.
            DataProvider = dataProvider;

            // The first row is the column header and each later row is a status and a time. For
            // example, AddHours(-2).AddMinutes(12) is 1 h 48 min ago, and
            // AddDays(-1).AddHours(4).AddMinutes(-32) is 20 h 32 min ago.
            cDetailedDataModel quickActionDetailedData = new cDetailedDataModel
            {
                Heading = "Demo QuickAction",
                FullDetailedData = new List<object>
                    {
                        new List<object>
                        {
                            "Status",
                            cMultiLanguageSupport.GetItem("QuickAction.Revision.ExecutionTime"),
                        },
                        new List<object>
                        {
                            cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedSuccessfull"),
                            cHealthCardStateBase.GetDisplayValue(DateTime.Now.AddMinutes(-5)),
                        },
                        new List<object>
                        {
                            cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedSuccessfull"),
                            cHealthCardStateBase.GetDisplayValue(DateTime.Now.AddMinutes(-38)),
                        },
                        new List<object>
                        {
                            cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedWithError"),
                            cHealthCardStateBase.GetDisplayValue(DateTime.Now.AddHours(-2).AddMinutes(12)),
                        },
                        new List<object>
                        {
                            cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedSuccessfull"),
                            cHealthCardStateBase.GetDisplayValue(DateTime.Now.AddDays(-1).AddHours(4).AddMinutes(-32)),
                        },
                        new List<object>
                        {
                            cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedWithError"),
                            cHealthCardStateBase.GetDisplayValue(DateTime.Now.AddDays(-1).AddHours(4).AddMinutes(-34)),
                        }
                    },
            };

            // Steps are keyed by the demo action's Name and the step type, which is how
            // ProcessActionAsync later finds them to change their status. The monitor runs the
            // action through RunQuickAction.
            cQuickActionStatusMonitorModel quickActionStatusMonitorData = new cQuickActionStatusMonitorModel
            {
                ActionName = this.Name,
                QuickActionDefinition = DemoQuickAction,
                ActionSteps = new List<cQuickActionStatusMonitorModel.cQuickActionStep>{
                    new cQuickActionStatusMonitorModel.cQuickActionStep(cMultiLanguageSupport.GetItem("QuickAction.Remote.Connect"), DemoQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.connectingToClient),
                    new cQuickActionStatusMonitorModel.cQuickActionStep(cMultiLanguageSupport.GetItem("QuickAction.Remote.Running"), DemoQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.running),
                },
                QuickActionParameters = DemoQuickAction.AdjustableParameters,
                RunQuickAction = ProcessActionAsync,
            };

            // A recommendation object without an actual Recommendation is passed on as null.
            var recommendation = QuickActionRecommendation?.Recommendation != null ? QuickActionRecommendation : null;

            cDataCanvasDataModel DataCanvasData = new cDataCanvasDataModel()
            {
                DetailedData = quickActionDetailedData,
                QuickActionStatusMonitorData = quickActionStatusMonitorData,
                RecommendationData = recommendation
            };

            return DataCanvasData;
        }

        public override async Task<List<object>> ProcessActionAsync(CancellationToken token,
            Dictionary<cAdjustableParameter, object> ParameterDictionary = null)
        {
            List<object> result = new List<object>
            {
                cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedSuccessfull"),
                cHealthCardStateBase.GetDisplayValue(DateTime.Now)
            };
            
            // The connect step is set to Running before the simulated wait starts.
            cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps, DemoQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.connectingToClient, enumQuickActionRevisionStatus.Running);
            try
            {
                // Cancellation ends the two-second wait early by throwing, and the exception is
                // caught here. The token check below then picks between the success and cancel
                // paths.
                await Task.Delay(2000, token);
            }
            catch (Exception ex)
            {
            }

            // check for cancellation.
            if (token.IsCancellationRequested == false)
            {
                // The revision output is added even when it is null.
                StatusMonitor.QuickActionOutputs.Add(DemoQuickAction.QuickActionRevision?.Output);

                if (DemoQuickAction?.QuickActionRevision?.Measures?.Count > 0)
                {
                    List<QuickActionStatusMonitor.cQuickActionMeasureValue> measureValus = GetStatusMonitorMeasureValues(DemoQuickAction?.QuickActionRevision.Measures);

                    // The monitor's measure values are replaced only when at least one measure had
                    // a display definition. A null result from the mapping leaves them unchanged.
                    if (measureValus?.Count > 0)
                        StatusMonitor.MeasureValues = measureValus;
                }

                if (DataProvider != null)
                {
                    QuickActionStatusMonitor.cQuickActionOutput quickActionOutput = QuickActionStatusMonitor.cQuickActionOutput.GetQuickActionOutput(DemoQuickAction.QuickActionRevision?.Output, DataProvider);

                    // Writes to the provider's protocol helper, whose full result the
                    // copy-protocol action puts on the clipboard.
                    DataProvider.QuickActionProtocollHelper.AddQuickActionResultToProtocoll(Name, DemoQuickAction, true, quickActionOutput, StatusMonitor.MeasureValues);
                }

                // The run reached its end: both steps show as finished.
                cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps, DemoQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.connectingToClient, enumQuickActionRevisionStatus.finishedSuccessfully);
                cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps, DemoQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.running, enumQuickActionRevisionStatus.finishedSuccessfully);
                return result;
            }

            if (DemoQuickAction.QuickActionRevision?.Output != null)
                DemoQuickAction.QuickActionRevision.Output.ResultCode = enumQuickActionSuccess.Erfolgreich_mit_Fehlern;

            if (DataProvider != null)
            {
                QuickActionStatusMonitor.cQuickActionOutput quickActionOutput = QuickActionStatusMonitor.cQuickActionOutput.GetQuickActionOutput(DemoQuickAction.QuickActionRevision?.Output, DataProvider);

                // The cancel path also writes a protocol entry. It uses whatever MeasureValues the
                // monitor already holds, since no new measures are mapped here.
                DataProvider.QuickActionProtocollHelper.AddQuickActionResultToProtocoll(Name, DemoQuickAction, true, quickActionOutput, StatusMonitor.MeasureValues);
            }

            // The run step is marked Aborted, and a Canceled row with the current time replaces
            // the success row.
            cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps, DemoQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.running, enumQuickActionRevisionStatus.Aborted);
            return new List<object>
            {
                cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.Canceled"),
                cHealthCardStateBase.GetDisplayValue(DateTime.Now)
            };
        }

        /// <summary>
        /// Keeps only the measures whose Id has a display definition. For example, measures with
        /// Ids 1 and 2 and a definition only for 2 yield one value, which combines the definition's
        /// Names and Display with the measured Value and PostValue.
        /// </summary>
        private List<QuickActionStatusMonitor.cQuickActionMeasureValue> GetStatusMonitorMeasureValues(List<cF4sdQuickActionRevision.cMeasure> measures)
        {
            try
            {
                List<QuickActionStatusMonitor.cQuickActionMeasureValue> measureValues = new List<QuickActionStatusMonitor.cQuickActionMeasureValue>();

                foreach (cF4sdQuickActionRevision.cMeasure measure in measures)
                {
                    if (DemoQuickAction.MeasureDisplayDefinitions != null && DemoQuickAction.MeasureDisplayDefinitions.TryGetValue(measure.Id, out cF4sdQuickActionMeasure measureDefinition))
                    {
                        measureValues.Add(new QuickActionStatusMonitor.cQuickActionMeasureValue
                        {
                            Id = measure.Id,
                            Names = measureDefinition.Names,
                            Display = measureDefinition.Display,
                            Value = measure.Value,
                            PostValue = measure.PostValue,
                        });
                    }
                }

                return measureValues;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }

            // Reached only after an exception has been logged. The caller's null-tolerant Count
            // check then skips the update.
            return null;
        }
    }
}
