/*
 * Wraps a locally configured quick action so the desktop UI can show it, run it and record its
 * outcome. GetQuickActionDataAsync stores the data provider, loads the action's execution history
 * and builds the status monitor model, whose RunQuickAction delegate points back at
 * ProcessActionAsync. ProcessActionAsync needs DataProvider and StatusMonitor to be set before it
 * runs. It starts the action on a worker thread, marks the status steps as succeeded or canceled
 * according to the token, writes the result to the case protocol and returns a status text with a
 * time stamp. Reporting to analytics runs afterwards and is not awaited.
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
    public class cUiLocalQuickAction : cUiQuickAction
    {
        public cFasdQuickActionLocal LocalQuickAction { get; set; }
		public cUiLocalQuickAction(cFasdQuickActionLocal quickAction)
            : base(quickAction)
        {
            // Kept in its own typed property so the local-only members (Names,
            // AdjustableParameters, ExecutionType) are reachable without casting the base
            // definition.
            LocalQuickAction = quickAction;
            // A null language with an empty fallback picks the display name from Names, which can
            // differ from LocalQuickAction.Name, the key used for history and step lookups.
            this.Name = quickAction.Names.GetValue(null, "");
        }

        public override async Task<cQuickActionStatusMonitorModel> GetQuickActionStatusMonitorData()
        {
            // A zero delay returns an already completed task, so the model below is built
            // synchronously on the caller's thread.
            await Task.Delay(0);

            // The single step is typed running and keyed by LocalQuickAction.Name;
            // ProcessActionAsync finds steps by that same name and type when it sets their
            // statuses.
            return new cQuickActionStatusMonitorModel
            {
                ActionName = LocalQuickAction.Names.GetValue(null, ""),
                QuickActionDefinition = LocalQuickAction,
                ActionSteps = new List<cQuickActionStatusMonitorModel.cQuickActionStep>
                {
                    new cQuickActionStatusMonitorModel.cQuickActionStep(cMultiLanguageSupport.GetItem("QuickAction.Local.Load"), LocalQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.running)
                },
                QuickActionParameters = LocalQuickAction.AdjustableParameters,
                RunQuickAction = this.ProcessActionAsync
            };
        }

		public override async Task<cDataCanvasDataModel> GetQuickActionDataAsync(cDataProviderBase dataProvider, bool isDetailedLayout)
		{
			// Stored for ProcessActionAsync, which reads NamedParameterEntries, the protocol
			// helper, Identities and CaseId from it.
			DataProvider =  dataProvider;
			// The first row is a header of two columns, status and execution time; history rows
			// are appended after it and match the two-item lists ProcessActionAsync returns.
			cDetailedDataModel detailedDataQuickActionHistory = new cDetailedDataModel
			{
				Heading = cMultiLanguageSupport.GetItem("DetailsPage.History"),
				FullDetailedData = new List<object> { new List<object> { "Status", cMultiLanguageSupport.GetItem("QuickAction.Revision.ExecutionTime") } }
			};

			// Without a provider, or when no history comes back, the table holds only the header
			// row.
			if (dataProvider != null)
			{
				var quickActionHistory = await dataProvider.QuickActionProtocollHelper.GetQuickActionHistoryAsync(LocalQuickAction.Name);
				if (quickActionHistory != null)
				{
                    detailedDataQuickActionHistory.FullDetailedData.AddRange(quickActionHistory);
				}
			}

			var quickActionStatusMonitorData = await GetQuickActionStatusMonitorData();

			// A recommendation wrapper without content is passed on as null.
			cRecommendationDataModel recommendation = QuickActionRecommendation?.Recommendation != null ? QuickActionRecommendation : null;

			return new cDataCanvasDataModel
			{
				DetailedData = detailedDataQuickActionHistory,
				QuickActionStatusMonitorData = quickActionStatusMonitorData,
				RecommendationData = recommendation,
			};
		}

		public override async Task<List<object>> ProcessActionAsync(CancellationToken token, Dictionary<cAdjustableParameter, object> ParameterDictionary = null)
        {
			try
			{
				// UTC start time, paired with a UTC finish time in the analytics report.
				var startTime = DateTime.UtcNow;
				// Runs on the thread pool so the caller's thread is not blocked; an exception
				// thrown here reaches the outer catch through the await. The token is not handed
				// to the action.
				await Task.Run(() =>
				{
					cExternalToolExecutor.StartLocalAction(
					LocalQuickAction,
					DataProvider.NamedParameterEntries,
					cMultiLanguageSupport.GetItem("RemoteTool.Credentials.PasswordRequest"),
					ParameterDictionary);
				});

				// Both outputs start as Unknown: quickActionOutput feeds the analytics report,
				// itilQuickActionOutput the case protocol.
				cQuickActionOutput quickActionOutput = new cQuickActionOutputSingle(new cF4sdQuickActionRevision.cOutput() { ResultCode = enumQuickActionSuccess.Unknown });

				cQuickActionOutput itilQuickActionOutput = new cQuickActionOutputSingle(new cF4sdQuickActionRevision.cOutput() { ResultCode = enumQuickActionSuccess.Unknown });
				var result = new List<object>();
				// The token is checked once, after the action has returned, so a cancel during the
				// run still lets the action finish before it is recorded as canceled.
				if (!token.IsCancellationRequested)
				{
					// Both the loading step (running) and the main step of this action are marked
					// successful.
					cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps,
						LocalQuickAction.Name,
						cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.running, enumQuickActionRevisionStatus.Success);
					cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps,
						this.LocalQuickAction.Name,
						cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.main, enumQuickActionRevisionStatus.Success);

					quickActionOutput = new cQuickActionOutputSingle(new cF4sdQuickActionRevision.cOutput() { ResultCode = enumQuickActionSuccess.Success });
					itilQuickActionOutput = quickActionOutput;

					if (cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage != null)
					{
						// The process-wide current language is switched so that texts built inside
						// the output use the protocol language, then restored for the UI.
						var currentLanguage = cMultiLanguageSupport.CurrentLanguage;
						cMultiLanguageSupport.CurrentLanguage = cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage;
						itilQuickActionOutput = new cQuickActionOutputSingle(new cF4sdQuickActionRevision.cOutput() { ResultCode = enumQuickActionSuccess.Success });
						cMultiLanguageSupport.CurrentLanguage = currentLanguage;
					}
					// The protocol entry is titled with the name in the protocol language, with an
					// empty fallback.
					DataProvider.QuickActionProtocollHelper.AddQuickActionResultToProtocoll(
					LocalQuickAction.Names.GetValue(cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage, ""),
					LocalQuickAction,
					false,
					itilQuickActionOutput,
					StatusMonitor.MeasureValues);
					// Status text plus display time, the same shape as a history row.
					result = new List<object>
					{
						cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedSuccessfull"),
						cHealthCardStateBase.GetDisplayValue(DateTime.Now)
					};
				}
				else
				{
					cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps,
						LocalQuickAction.Name,
						cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.main, enumQuickActionRevisionStatus.Canceled);
					cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps,
						this.LocalQuickAction.Name,
						cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.running, enumQuickActionRevisionStatus.Canceled);

					// The cancel output carries UserCanceled and a description in the current UI
					// language.
					quickActionOutput = new cQuickActionOutputSingle(new cF4sdQuickActionRevision.cOutput() { ResultCode = enumQuickActionSuccess.UserCanceled, ErrorDescription = cMultiLanguageSupport.GetItem("QuickAction.Copy.Output.Cancel") });

					if (cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage != null)
					{
						var currentLanguage = cMultiLanguageSupport.CurrentLanguage;
						cMultiLanguageSupport.CurrentLanguage = cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage;
						itilQuickActionOutput = new cQuickActionOutputSingle(new cF4sdQuickActionRevision.cOutput() { ResultCode = enumQuickActionSuccess.UserCanceled, ErrorDescription = cMultiLanguageSupport.GetItem("QuickAction.Copy.Output.Cancel") });
						cMultiLanguageSupport.CurrentLanguage = currentLanguage;
					}
					DataProvider.QuickActionProtocollHelper.AddQuickActionResultToProtocoll(
					LocalQuickAction.Names.GetValue(cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage, ""),
					LocalQuickAction,
					false,
					itilQuickActionOutput,
					StatusMonitor.MeasureValues);
					result = new List<object>
					{
						cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.Canceled"),
						cHealthCardStateBase.GetDisplayValue(DateTime.Now)
					};
				}
				// Fire-and-forget: the returned list does not wait for the report, so any
				// exception must be caught and logged inside.
				Task.Run(async ()=>
				{
					try
					{
						// Null-conditional lookups leave UserId or DeviceId null when no such
						// identity exists.
						cF4sdIdentityEntry user = this.DataProvider?.Identities?.FirstOrDefault(identity => identity.Class == enumFasdInformationClass.user);
						cF4sdIdentityEntry device = this.DataProvider?.Identities?.FirstOrDefault(identity => identity.Class == enumFasdInformationClass.device);
						cF4SDQuickActionParameters parameters = new cF4SDQuickActionParameters()
						{
							CaseId = this.DataProvider.CaseId,
							QuickActionId = this.LocalQuickAction.Id,
							QuickActionName = this.LocalQuickAction.Name,
							Paramaters = ParameterDictionary == null ? null : JsonConvert.SerializeObject(ParameterDictionary),
							Result = JsonConvert.SerializeObject(quickActionOutput.ResultCode.GetValueOrDefault().ToString()),
							ErrorCode = quickActionOutput.ErrorCode,
							ErrorDescription = quickActionOutput.ErrorDescription,
							Start = startTime,
							Finish = DateTime.UtcNow,
							UserId = user?.Id,
							DeviceId = device?.Id,
							ExecutionType = LocalQuickAction.ExecutionType,
							ResultType = LocalQuickAction.ResultType
						};

						// A false reply is logged as an error; the case protocol is unaffected
						// either way.
						if(!await cFasdCockpitCommunicationBase.Instance.ReportQuickAction(parameters))
						{
							cLogManager.LogEntry($"Failed to report QuickAction '{this.LocalQuickAction.Name}' for case '{parameters.CaseId}' to Analytics.", LogLevels.Error);
						}
					}
					catch (Exception ex)
					{
						cLogManager.LogException(ex);
					}
				});
				return result;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex);
				// Any exception, including one from a null DataProvider or StatusMonitor, yields a
				// finished-with-error row in the same two-item shape.
				return new List<object>
				{
						cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedWithError"),
						cHealthCardStateBase.GetDisplayValue(DateTime.Now)
				};
			}
		}
    }
}
