/*
 * Keeps an in-memory protocol of quick action runs and fetches a quick action's run history from
 * the cockpit communication service. Each recorded run is stored twice, in two parallel lists: as
 * a clipboard DataObject holding plain text and HTML rendered in the configured protocol language,
 * and as a result record with HTML output and a measure-value comparison. The getters read back
 * only the DataObject list (the newest entry, the newest N, or all of them), join entries with
 * separators and, unless told to skip it, wrap the HTML with cUtility.GetHtmlFrame. Every public
 * method logs and swallows its exceptions, so callers receive null or a DataObject with no data
 * instead of an error.
 */
using FasdDesktopUi.Basics.Models;
using static FasdDesktopUi.Basics.UserControls.QuickActionStatusMonitor;
using LORDALIX.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using FasdCockpitBase.Models;
using LORDALIX.MultiLanguage;

namespace FasdDesktopUi.Basics.Helper;

public class cQuickActionProtocollHelper
{
    /// <summary>
    /// Clipboard-ready entries, oldest first; all three getters read from this list.
    /// </summary>
    public List<DataObject> QuickActionHistoryProtocol = new List<DataObject>();

    /// <summary>
    /// Parallel record of each run, appended in the same try block just before the DataObject, so
    /// on success both lists grow by one entry together.
    /// </summary>
    public List<LORDALIX.FASD.Base.cQuickActionResult> QuickActionHistoryProtocolEnhanced = new List<LORDALIX.FASD.Base.cQuickActionResult>();

    readonly cDataProviderBase dataProvider;

    public cQuickActionProtocollHelper(cDataProviderBase dataProvider) 
    {
        this.dataProvider = dataProvider;
    }

    /// <summary>
    /// Resolves the agent ids, asks the service for the rows, replaces status enums in the first
    /// column with localized text and returns the rows reversed. Returns null if any step throws,
    /// including iterating a null result.
    /// </summary>
    public async Task<List<List<object>>?> GetQuickActionHistoryAsync(string QuickActionName) 
    {
        try
        {
            // Int32.MinValue survives only when the AgentDeviceId entry is missing; if the entry
            // exists but fails to parse, TryParse overwrites the value with 0.
            int agentDeviceId = Int32.MinValue;
            // Unlike the device id, this stays null unless AgentUserId parses, so a bad value is
            // sent as null rather than 0.
            int? agentUserId = null;

            // Getting agent device id
            if (dataProvider.NamedParameterEntries.TryGetValue("AgentDeviceId", out var agentDeviceIdString))
            {
                Int32.TryParse(agentDeviceIdString.GetValue(), out agentDeviceId);
            }

            // Getting agent user id
            if (dataProvider.NamedParameterEntries.TryGetValue("AgentUserId", out var agentUserIdString))
            {
                if (Int32.TryParse(agentUserIdString.GetValue(), out var parsedAgentUserId))
                    agentUserId = parsedAgentUserId;
            }

            var result = await LORDALIX.FASD.Cockpit.Communication.cFasdCockpitCommunicationBase.Instance.GetQuickActionHistory(QuickActionName,
                                                                                                                       LORDALIX.FASD.Base.cCockpitConfiguration.Instance.agentApiConfiguration.OrganizationCode.Value,
                                                                                                                       agentDeviceId,
                                                                                                                       agentUserId);

            foreach(var item in result) 
            {
                // Only the first cell is checked; an empty row gives null and is left as it is, as
                // is any row whose first cell is not a revision status.
                var quickActionResult = item.FirstOrDefault();
                if (quickActionResult != null && quickActionResult is enumQuickActionRevisionStatus)
                {
                    // The enum is replaced in place, so afterwards column 0 holds a localized
                    // string for the four known statuses; any other enum value is kept unchanged.
                    switch ((enumQuickActionRevisionStatus)quickActionResult)
                    {
                        case enumQuickActionRevisionStatus.Unknown:
                            item[0] = cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.Unknown");
                            break;

                        case enumQuickActionRevisionStatus.InProgress:
                            item[0] = cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.InProgress");
                            break;

                        case enumQuickActionRevisionStatus.FinishedSuccessfull:
                            item[0] = cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedSuccessfull");
                            break;

                        case enumQuickActionRevisionStatus.FinishedWithError:
                            item[0] = cMultiLanguageSupport.GetItem("QuickAction.Revision.Status.FinishedWithError");
                            break;

                        default:
                            break;
                    }
                }                
            }

            // List<T>.Reverse flips the rows in place, so the caller gets them in the opposite
            // order to the service's response.
            result.Reverse();
            return result;
        }
        catch(Exception ex)
        {
            cLogManager.LogException(ex, LogLevels.Normal);         
        }
        return null;
    }

    /// <summary>
    /// Renders one run into both lists. Only the plain-text and HTML strings are built under the
    /// protocol language; the record's output and measure-value strings are built after the
    /// previous language is restored.
    /// </summary>
    public void AddQuickActionResultToProtocoll(string quickActionName,
                                                LORDALIX.FASD.Base.cFasdQuickAction quickActionDefinition,
                                                bool wasRunningOnAffectedDevice,
                                                cQuickActionOutput? quickActionOutput,
                                                List<cQuickActionMeasureValue>? measureValues)
    {
        var oldLanguage = cMultiLanguageSupport.CurrentLanguage;
        try {
            // When no protocol language is configured, the ?? keeps the current language, so the
            // switch and restore have no effect.
            cMultiLanguageSupport.CurrentLanguage = LORDALIX.FASD.Base.cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage ?? oldLanguage;
            var ConvertedHistoryText = new DataObject();
               var copyData = new cQuickActionCopyData
            {
                Name = quickActionName,
                ExecutionTime = DateTime.Now,
            };
            // The device name is set only when the heading data holds the header entry; otherwise
            // both the copy data and the result record keep their default name.
            if (dataProvider.HealthCardDataHelper.HeadingData.TryGetValue(LORDALIX.FASD.Base.enumFasdInformationClass.SHOW_HEALTH_CARD_HEADER, out var headingData))
            {
                copyData.AffectedDeviceName = headingData.HeadingText;
            }
            copyData.WasRunningOnAffectedDevice = wasRunningOnAffectedDevice;
            copyData.QuickActionOutput = quickActionOutput;
            copyData.MeasureValues = measureValues;


            var asciiString = cUtility.GetQuickActionAsciiString(copyData, quickActionDefinition);
            var htmlString = cUtility.GetQuickActionHtmlString(copyData, quickActionDefinition);

            cMultiLanguageSupport.CurrentLanguage = oldLanguage;

            // The same entry is stored as plain text and as HTML, the two formats the getters read
            // back.
            ConvertedHistoryText.SetText(asciiString);
            ConvertedHistoryText.SetText(htmlString, TextDataFormat.Html);

            // ExecutionTime is taken again here, so it can differ slightly from copyData's. A null
            // output gives a null ResultCode and a null ErrorMessage.
            var quickActionResult = new LORDALIX.FASD.Base.cQuickActionResult
            {
                QuickActionId = quickActionDefinition.Id,
                QuickActionName = quickActionDefinition.Name,
                QuickActionExecutionType = (int)quickActionDefinition.ExecutionType,
                wasRunningOnAffectedDevice = wasRunningOnAffectedDevice,
                AffectedDeviceName = copyData.AffectedDeviceName,
                ResultCode = (int?)quickActionOutput?.ResultCode,
                ErrorMessage = quickActionOutput?.ErrorDescription,
                ExecutionTime = DateTime.Now,
                Output = cUtility.GetQuickActionHtmlOutputString(quickActionOutput, quickActionDefinition),
                MeasureValues = cUtility.GetQuickActionHtmlValueComparisonString(measureValues)
            };

            QuickActionHistoryProtocolEnhanced.Add(quickActionResult);
            QuickActionHistoryProtocol.Add(ConvertedHistoryText);
        }
        catch(Exception ex)
        {
            cMultiLanguageSupport.CurrentLanguage = oldLanguage;
            LORDALIX.Logging.cLogManager.LogException(ex, LORDALIX.Logging.LogLevels.Normal);
        }

        
    }

    /// <summary>
    /// Copies the newest entry into a fresh DataObject; with an empty list the returned object has
    /// no data set.
    /// </summary>
    public DataObject GetLastProtocolledQuickActionResult(bool skipHtmlFrame = false)
    {
        var ProtocollData = new DataObject();
              
        try
        {
            
            if(QuickActionHistoryProtocol?.Count <= 0) { return ProtocollData; }

             var ProtocollEntry = QuickActionHistoryProtocol.Last();

            // Getting HTML
            var ProtocollHtmlText = ProtocollEntry.GetText(TextDataFormat.Html);

            if(!skipHtmlFrame)
            {
                // With skipHtmlFrame true, the stored HTML fragment is returned without the frame.
                ProtocollHtmlText = cUtility.GetHtmlFrame(ProtocollHtmlText);
            }

            // Setting DataObject text
            ProtocollData.SetText(ProtocollEntry.GetText());

            // Setting DataObject html
            ProtocollData.SetText(ProtocollHtmlText, TextDataFormat.Html);

        }
        catch (Exception ex)
        {
            cLogManager.LogException(ex, LORDALIX.Logging.LogLevels.Normal);
        }

        return ProtocollData;
    }

    /// <summary>
    /// Joins the newest count entries, oldest first. For example, with 5 entries and count 3, i
    /// runs over 2, 3 and 4; a count above the total is clamped to it, and zero or a negative count
    /// joins nothing.
    /// </summary>
    public DataObject GetLastProtocolledQuickActionResults(int count, bool skipHtmlFrame = false)
    {
        var ProtocollData = new DataObject();

        try
        {
            string ProtocollText = string.Empty;
            string ProtocollHtmlText = string.Empty;

            if (count > QuickActionHistoryProtocol.Count)
            {
                count = QuickActionHistoryProtocol.Count;
            }

            for (int i = (QuickActionHistoryProtocol.Count - count); i < QuickActionHistoryProtocol.Count; i++)
            {
                // A failing entry is logged and skipped, and the remaining entries are still
                // joined.
                try
                {
                    var ProtocollEntry = QuickActionHistoryProtocol[i];

                    // Getting Text
                    ProtocollText += ProtocollEntry.GetText() + "\n\n\n";

                    // Getting HTML                
                    ProtocollHtmlText += ProtocollEntry.GetText(TextDataFormat.Html) + "<br/><hr/><br/>";
                }
                catch (Exception ex)
                {
                    cLogManager.LogException(ex, LogLevels.Normal);
                }
            }

            // Even when no entries were joined, the empty HTML is framed unless skipHtmlFrame is
            // set.
            if (!skipHtmlFrame)
            {
                ProtocollHtmlText = cUtility.GetHtmlFrame(ProtocollHtmlText);
            }

            // Setting DataObject text
            ProtocollData.SetText(ProtocollText);

            // Setting DataObject html
            ProtocollData.SetText(ProtocollHtmlText, TextDataFormat.Html);
        }
        catch (Exception ex)
        {
            cLogManager.LogException(ex, LORDALIX.Logging.LogLevels.Normal);
        }

        return ProtocollData;
    }

    /// <summary>
    /// Joins every entry in recorded order with the same separators as above. There is no per-entry
    /// catch here, so one failing entry abandons the whole join and an empty DataObject is
    /// returned.
    /// </summary>
    public DataObject GetFullProtocollQuickActionResult(bool skipHtmlFrame = false)
    {
        var ProtocollData = new DataObject();

        try
        {
            string ProtocollText = string.Empty;
            string ProtocollHtmlText = string.Empty;

            foreach (var ProtocollEntry in QuickActionHistoryProtocol)
            {
                // Getting Text
                ProtocollText += ProtocollEntry.GetText() + "\n\n\n";

                // Getting HTML                
                ProtocollHtmlText += ProtocollEntry.GetText(TextDataFormat.Html) + "<br/><hr/><br/>";
            }

            if (!skipHtmlFrame)
                ProtocollHtmlText = cUtility.GetHtmlFrame(ProtocollHtmlText);

            // Setting DataObject text
            ProtocollData.SetText(ProtocollText);

            // Setting DataObject html
            ProtocollData.SetText(ProtocollHtmlText, TextDataFormat.Html);
        }
        catch (Exception ex)
        {
            cLogManager.LogException(ex, LORDALIX.Logging.LogLevels.Normal);
        }

        return ProtocollData;
    }

}
