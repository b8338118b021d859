/*
 * Resolves named parameters to text or HTML values. Each entry holds the data provider and works
 * out its value when asked. The value comes from one cell of the health-card raw data, from a
 * configured copy template with its own named parameters replaced, or from the quick-action
 * protocol. Each resolver catches and logs its exceptions and returns an empty string, so a failed
 * lookup yields empty text and does not throw. cNamedParameterList maps parameter names to these
 * entries.
 */
using LORDALIX.Logging;
using System;
using LORDALIX.FASD.Base;
using System.Collections.Generic;
using static LORDALIX.Logging.cLogManager;
using System.Windows;

namespace FasdDesktopUi.Basics.Models
{
    public abstract class cNamedParameterEntryBase
    {
        internal readonly cDataProviderBase dataProvider;

        public string Title { get; set; }

        public cNamedParameterEntryBase(cDataProviderBase dataProvider)
        {
            this.dataProvider = dataProvider;
        }

        /// <summary>
        /// Values are read when this is called, not when the entry is created, so the pair shows
        /// the provider's current data.
        /// </summary>
        public virtual (string title, string value) GetTitleValuePair()
        {
            return (Title, GetValue());
        }

        public abstract string GetValue();
        public abstract string GetHtmlValue();
    }

    public class cNamedParameterEntryPointer : cNamedParameterEntryBase
    {
        private readonly cValueAddress valueAdress;
        private readonly enumHealthCardDisplayTypes display;

        public cNamedParameterEntryPointer(cDataProviderBase dataProvider, cValueAddress valueAdress, enumHealthCardDisplayTypes display = enumHealthCardDisplayTypes.Value) : base(dataProvider)
        {
            this.valueAdress = valueAdress;
            this.valueAdress = valueAdress;
            this.display = display;
        }

        /// <summary>
        /// Finds the table named by the address, then the column, and formats the value at DayIndex
        /// with the chosen display type. Example: with the table and column present, DayIndex 0
        /// formats the column's first value. A missing table or column returns empty. A DayIndex
        /// out of range throws, is logged, and also returns empty.
        /// </summary>
        public override string GetValue()
        {
            string result = string.Empty;
            try
            {
                var table = dataProvider.HealthCardDataHelper.HealthCardRawData.GetTableByName(valueAdress.ValueTable, true);
                if (table is not null 
                    && table.Columns.TryGetValue(valueAdress.ValueColumn, out var column))
                {
                    result = cHealthCardStateBase.GetDisplayValue(column.Values[valueAdress.DayIndex], display);
                }
            } catch (Exception ex) { LogException(ex, LogLevels.Warning); }
            return result;
        }
        /// <summary>
        /// The pointer has no separate HTML form, so HTML requests get the same text.
        /// </summary>
        public override string GetHtmlValue()
        {
            return GetValue();
        }
    }

    public class cNamedParameterEntryCopyTemplate : cNamedParameterEntryBase
    {
        private readonly string copyTemplateName;

        public cNamedParameterEntryCopyTemplate(cDataProviderBase dataProvider, string copyTemplateName) : base(dataProvider)
        {
            this.copyTemplateName = copyTemplateName;
        }

        public override string GetValue()
        {
            string result = string.Empty;
            try
            {
                // The null-conditional chain yields a nullable bool, so "== true" treats a missing
                // config instance or copy-template config as a template that was not found. Only
                // the text variant is used here.
                if (cF4SDCockpitXmlConfig.Instance?.CopyTemplateConfig?.CopyTemplates.CopyTemplates.TryGetValue(copyTemplateName, out var copyTemplate) == true
                    && copyTemplate.CopyContentList.TryGetValue(enumCopyContentFormat.text, out var copyContent))
                {
                    result = dataProvider.HealthCardDataHelper.ReplaceNamedParameters(copyContent.Content);
                }
            }
            catch (Exception ex) { LogException(ex, LogLevels.Warning); }
            return result;
        }

        public override string GetHtmlValue()
        {
            string result = string.Empty;
            try
            {
                // HTML content comes first and is resolved with the extra flag. If the template
                // has no HTML variant, the text variant is used instead. A template with neither
                // returns empty.
                if (cF4SDCockpitXmlConfig.Instance?.CopyTemplateConfig?.CopyTemplates.CopyTemplates.TryGetValue(copyTemplateName, out var copyTemplate) == true)
                {
                    if (copyTemplate.CopyContentList.TryGetValue(enumCopyContentFormat.html, out var copyContent))
                    {
                        result = dataProvider.HealthCardDataHelper.ReplaceNamedParameters(copyContent.Content, true);
                    } else if(copyTemplate.CopyContentList.TryGetValue(enumCopyContentFormat.text, out copyContent))
                    {
                        result = dataProvider.HealthCardDataHelper.ReplaceNamedParameters(copyContent.Content);
                    }
                }
            }
            catch (Exception ex) { LogException(ex, LogLevels.Warning); }
            return result;
        }
    }

    public class cNamedParameterEntryQuickActionResult: cNamedParameterEntryBase
    {
        public cNamedParameterEntryQuickActionResult(cDataProviderBase dataProvider) : base(dataProvider)
        {
        }

        public override string GetValue()
        {
            string strResult = string.Empty;
            try
            {
                // A null result, or a failure inside the helper, is caught and logged and leaves
                // the empty string.
                strResult = dataProvider.QuickActionProtocollHelper.GetLastProtocolledQuickActionResult()
                    .GetText();
            }
            catch (Exception ex) { LogException(ex, LogLevels.Warning); }
            return strResult;
        }

        public override string GetHtmlValue()
        {
            string strResult = string.Empty;
            try
            {
                // Unlike GetValue, this passes true to the helper and asks for the HTML text
                // format.
                strResult = dataProvider.QuickActionProtocollHelper.GetLastProtocolledQuickActionResult(true)
                    .GetText(TextDataFormat.Html);
            }
            catch (Exception ex) { LogException(ex, LogLevels.Warning); }
            return strResult;
        }
    }

    public class cNamedParameterEntryQuickActionResultProtocol : cNamedParameterEntryBase
    {
        public cNamedParameterEntryQuickActionResultProtocol(cDataProviderBase dataProvider) : base(dataProvider)
        {
        }

        public override string GetValue()
        {
            string strResult = string.Empty;
            try
            {
                // Reads the full protocol, not just the last result, and both formats call the
                // helper without arguments.
                strResult = dataProvider.QuickActionProtocollHelper.GetFullProtocollQuickActionResult()
                    .GetText();
            }
            catch (Exception ex) { LogException(ex, LogLevels.Warning); }
            return strResult;
        }

        public override string GetHtmlValue()
        {
            string strResult = string.Empty;
            try
            {
                strResult = dataProvider.QuickActionProtocollHelper.GetFullProtocollQuickActionResult()
                    .GetText(TextDataFormat.Html);
            }
            catch (Exception ex) { LogException(ex, LogLevels.Warning); }
            return strResult;
        }
    }

    /// <summary>
    /// Keys are parameter names. Dictionary.Add throws on a duplicate key.
    /// </summary>
    public class cNamedParameterList : Dictionary<string, cNamedParameterEntryBase>
    {
        public cNamedParameterList()
        {

        }

        /// <summary>
        /// Only the two quick-action protocol parameters are registered here. A failure is logged
        /// and can leave the list partly filled.
        /// </summary>
        public cNamedParameterList(cDataProviderBase dataProvider)
        {
            try
            {
                this.Add("F4SD_QuickActionProtocolLast", new cNamedParameterEntryQuickActionResult(dataProvider));
                this.Add("F4SD_QuickActionProtocol", new cNamedParameterEntryQuickActionResultProtocol(dataProvider));

            }
            catch (Exception ex) { LogException(ex, LogLevels.Warning); }

        }
    }
}
