/*
 * Builds a web address from a web-request quick action's settings, opens it in the configured
 * browser and reports the outcome. GetUrl takes a base string from a constant or a named parameter
 * of DataProvider, then replaces each query parameter's placeholder text with its value.
 * ProcessActionAsync calls GetUrl, starts the browser, and marks the main and running steps of
 * StatusMonitor. On success or cancellation it also writes an entry to the case protocol.
 * StatusMonitor is assigned only when the base class draws the panel, so drawing must come first.
 * Every path returns a localized status text and a display timestamp.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdCockpitBase.Models;
using FasdDesktopUi.Basics.Models;
using static FasdDesktopUi.Basics.UserControls.QuickActionStatusMonitor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FasdDesktopUi.Basics.UiActions
{
    public class cUiLocalWebRequestQuickAction : cUiLocalQuickAction
    {
        /// <summary>
        /// The same configuration object handed to the base constructor, kept here in its specific
        /// type so the query string, query parameters and browser name can be read.
        /// </summary>
        public cF4sdQuickActionLocalWebRequest WebRequestQuickAction { get; set; }
        public cUiLocalWebRequestQuickAction(cF4sdQuickActionLocalWebRequest webRequestQuickAction) : base(webRequestQuickAction)
        {
            WebRequestQuickAction = webRequestQuickAction;
        }

        /// <summary>
        /// Returns an empty string when there is no query string or no base value can be resolved.
        /// If an exception occurs partway, it is logged and the partly replaced string built so far
        /// is returned.
        /// </summary>
        private string GetUrl()
        {
            string queryUrl = string.Empty;
            try
            {
                if (WebRequestQuickAction?.QueryString == null)
                {
                    return queryUrl;
                }

                // fill query string value
                if (!string.IsNullOrEmpty(WebRequestQuickAction.QueryString.ConstValue))
                {
                    queryUrl = WebRequestQuickAction.QueryString.ConstValue;
                }
                else
                {
                    string parameterName = WebRequestQuickAction.QueryString.ParameterName;

                    cNamedParameterEntryBase parameterEntry;
                    if (!string.IsNullOrEmpty(parameterName) && DataProvider.NamedParameterEntries.TryGetValue(parameterName, out parameterEntry))
                    {
                        queryUrl = parameterEntry.GetValue();
                    }
                }

                // Without a base string there is nothing to substitute placeholders into.
                if (string.IsNullOrEmpty(queryUrl))
                {
                    return queryUrl;
                }

                // fill query parameter value
                if (WebRequestQuickAction.QueryParameters?.Count > 0)
                {
                    foreach (cQueryObject queryParameter in WebRequestQuickAction.QueryParameters)
                    {
                        // Entries without a placeholder name are skipped, since Replace cannot
                        // take an empty search string.
                        if (!string.IsNullOrEmpty(queryParameter.QueryParameterName))
                        {
                            string queryParameterValue = string.Empty;
                            if (!string.IsNullOrEmpty(queryParameter.ConstValue))
                            {
                                queryParameterValue = queryParameter.ConstValue;
                            }
                            else
                            {
                                string parameterName = queryParameter.ParameterName;

                                cNamedParameterEntryBase parameterEntry;
                                if (!string.IsNullOrEmpty(parameterName) && DataProvider.NamedParameterEntries.TryGetValue(parameterName, out parameterEntry))
                                {
                                    // UseHtmlValue chooses between the entry's HTML value and its
                                    // plain value.
                                    queryParameterValue = queryParameter.UseHtmlValue ? parameterEntry.GetHtmlValue() : parameterEntry.GetValue();
                                }
                            }

                            // Ordinal, case-sensitive replacement of every occurrence. For
                            // example, "search?q={term}" with placeholder "{term}" and value
                            // "printer" becomes "search?q=printer". An unresolved value is an
                            // empty string, so the placeholder is simply removed.
                            queryUrl = queryUrl.Replace(queryParameter.QueryParameterName, queryParameterValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }

            return queryUrl;
        }

        public override async Task<List<object>> ProcessActionAsync(System.Threading.CancellationToken token, Dictionary<cAdjustableParameter, dynamic> ParameterDictionary = null)
        {

            try
            {
                // Task.Delay(0) returns an already completed task, so the method runs to its end
                // without yielding.
                await Task.Delay(0);
                var browsers = new cBrowsers();
                var url = GetUrl();
                // Start is called before the empty check below, so that check only decides which
                // status is reported.
                browsers.Start(WebRequestQuickAction.BrowserName, url);

                if (string.IsNullOrEmpty(url))
                {
                    // An empty address marks both steps as failed and returns without writing a
                    // protocol entry.
                    cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps, this.LocalQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.main, enumQuickActionRevisionStatus.FinishedWithError);
                    cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps, this.LocalQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.running, enumQuickActionRevisionStatus.FinishedWithError);

                    return new List<object> { cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedWithError"), cHealthCardStateBase.GetDisplayValue(DateTime.Now) };
                }


                // This output is written to the protocol on cancel when no protocol language is
                // configured, so that entry then carries Undefined rather than Cancel.
                cQuickActionOutputSingle protocolResults = new cQuickActionOutputSingle(new cF4sdQuickActionRevision.cOutput() // empty default result code
                { ResultCode = enumQuickActionSuccess.Undefined });

                // Cancellation is checked only once, after the browser has been started, so a late
                // cancel is reported as canceled even though the page was opened.
                if (!token.IsCancellationRequested)
                {
                    cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps, this.LocalQuickAction.Name,  cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.main, enumQuickActionRevisionStatus.FinishedSuccessfull);
                    cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps, this.LocalQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.running, enumQuickActionRevisionStatus.FinishedSuccessfull);

                    protocolResults = new cQuickActionOutputSingle(new cF4sdQuickActionRevision.cOutput()
                    { ResultCode = enumQuickActionSuccess.Success});

                    if (cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage != null)
                    {
                        // The current language is switched to the protocol language while the
                        // output is built and restored right after, so the rest of the UI keeps
                        // its own language.
                        string backupLanguage = cMultiLanguageSupport.CurrentLanguage;
                        cMultiLanguageSupport.CurrentLanguage = cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage;

                        protocolResults = new cQuickActionOutputSingle(new cF4sdQuickActionRevision.cOutput()
                        { ResultCode = enumQuickActionSuccess.Success});

                        cMultiLanguageSupport.CurrentLanguage = backupLanguage;
                    }

                    // The action name is taken in the protocol language, and the measure values
                    // come from the status monitor.
                    DataProvider.QuickActionProtocollHelper.AddQuickActionResultToProtocoll(LocalQuickAction.Names.GetValue(cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage, ""), LocalQuickAction, false, protocolResults, StatusMonitor.MeasureValues);
                    // The status text is fetched after the language has been restored, so it
                    // appears in the UI language.
                    return new List<object> { cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedSuccessfull"), cHealthCardStateBase.GetDisplayValue(DateTime.Now) };
                }
                else // canceled
                {
                    cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps, this.LocalQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.main, enumQuickActionRevisionStatus.FinishedWithError);
                    cQuickActionStatusMonitorModel.cQuickActionStep.SetQuickActionStepStatuses(StatusMonitor.QuickActionData.ActionSteps, this.LocalQuickAction.Name, cQuickActionStatusMonitorModel.cQuickActionStep.enumActionStepType.running, enumQuickActionRevisionStatus.FinishedWithError);

                    // save to protocoll (results and measurements)
                    if (cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage != null)
                    {
                        string backupLanguage = cMultiLanguageSupport.CurrentLanguage;
                        cMultiLanguageSupport.CurrentLanguage = cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage;
                        // ErrorDescription is fetched while the protocol language is active, so
                        // the protocol records it in that language.
                        protocolResults = new cQuickActionOutputSingle(new cF4sdQuickActionRevision.cOutput()
                        { ResultCode = enumQuickActionSuccess.Cancel, ErrorDescription = cMultiLanguageSupport.GetItem("QuickAction.Copy.Output.Cancel") });
                        cMultiLanguageSupport.CurrentLanguage = backupLanguage;
                    }

                    DataProvider.QuickActionProtocollHelper.AddQuickActionResultToProtocoll(LocalQuickAction.Names.GetValue(cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage, ""), LocalQuickAction, false, protocolResults, StatusMonitor.MeasureValues);

                    // The returned status uses the UI language, unlike the protocol entry.
                    return new List<object> { cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.Canceled"), cHealthCardStateBase.GetDisplayValue(DateTime.Now) };
                }

            }
            catch (Exception ex)
            {
                // Any exception, such as one from an unset StatusMonitor, is logged and reported
                // as an error, with no step update and no protocol entry.
                cLogManager.LogException(ex);      
                return new List<object> { cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedWithError"), cHealthCardStateBase.GetDisplayValue(DateTime.Now) };

            }




        }
    }
}
