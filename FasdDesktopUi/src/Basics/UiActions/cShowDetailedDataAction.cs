/*
 * Builds the day view for one health-state item: a details table, an optional detailed chart and
 * an optional overview chart, plus a recommendation, shown in a DataCanvas. RunUiActionAsync
 * stores the data provider, then LoadDetailsDataAsync fetches the state's required tables from the
 * backend into a static cache keyed by the provider's identity list and table name. The three Get
 * methods read only from that cache, picking the row set for DayIndex. The cache is cleared on
 * every provider data refresh. The Refreshed methods, handed to the canvas, drop the identity's
 * cache entry, reload it and rebuild one part.
 */
using System;
using LORDALIX.FASD.Base;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdDesktopUi.Basics.UserControls;
using FasdDesktopUi.Basics.Models;

namespace FasdDesktopUi.Basics.UiActions;


public class cShowDetailedDataAction : cUiActionBase
{
    /// <summary>
    /// Shared by all instances: identity list, then table name, then details table. List keys
    /// compare by reference, so a lookup hits only when the provider returns the same Identities
    /// list instance that was stored.
    /// </summary>
    private static readonly Dictionary<List<cF4sdIdentityEntry>, Dictionary<string, cF4SDHealthCardRawData.cHealthCardDetailsTable>> CachedDetails = new();

    /// <summary>
    /// Set on every run; LoadDetailsDataAsync, the Get methods and the refresh callbacks all read
    /// Identities from it, so they must not run before RunUiActionAsync.
    /// </summary>
    private cDataProviderBase DataProvider;
    private readonly cHealthCardStateBase StateDefinition;
    /// <summary>
    /// Days back from today: 0 is today, 1 is yesterday; it also selects the row set in each cached
    /// table.
    /// </summary>
    public int DayIndex { get; set; }
    public string DetailsTitle { get; set; }
    public string Recommendation { get; set; }
    public Dictionary<DateTime, List<object>> DetailedData { get; set; }

    public cShowDetailedDataAction() { }

    private static void ClearCachedDetails(object sender, EventArgs e)
    {
        CachedDetails.Clear();
    }

    public cShowDetailedDataAction(cHealthCardStateBase StateDefinition)
    {
        this.StateDefinition = StateDefinition;
    }

    public override async Task RunUiActionAsync(object sender, UIElement UiLocation, bool isDetailedLayout, cDataProviderBase dataProvider)
    {
        try
        {
            if (UiLocation is not Decorator decorator) return;

            DataProvider = dataProvider;
            // Any data refresh in the provider empties the whole cache, so the next load goes back
            // to the backend.
            DataProvider.HealthCardDataHelper.DataRefreshed -= ClearCachedDetails;
            DataProvider.HealthCardDataHelper.DataRefreshed += ClearCachedDetails;

            // The wait cursor stays on while loading and is always reset in the finally block,
            // also on early returns.
            Mouse.OverrideCursor = Cursors.Wait;
            if (!await LoadDetailsDataAsync()) return;

            var detailedData = GetDetailedData();
            var detailedChartData = GetDetailedChartData();
            var chartData = GetChartData();
            // A recommendation panel is built only when Recommendation text is set, with
            // DetailsTitle as its category.
            cRecommendationDataModel recommendationData = Recommendation == null ? null : new() { Category = DetailsTitle, Recommendation = Recommendation };

            // Finde eine vorhandene DataCanvas-Instanz oder erstelle eine neue, wenn keine vorhanden ist.
            if (decorator.Child is DataCanvas dataCanvasOutput)
            {
                // An existing canvas is reused and gets a fresh model;
                // QuickActionStatusMonitorData is set to null here, while a new canvas is left
                // with the model's default.
                cDataCanvasDataModel dataCanvasDataModel = new cDataCanvasDataModel
                {
                    QuickActionStatusMonitorData = null,
                    DetailedData = detailedData,
                    DetailedChartData = detailedChartData,
                    ChartData = chartData,
                    RecommendationData = recommendationData,
                    GetDetailedDataAsync = GetRefreshedDetailedDataAsync,
                    GetDatailedChartDataAsync = GetRefreshedDetailsChartDataAsync,
                    GetChartDataAsync = GetRefreshedChartData
                };

                dataCanvasOutput.DataCanvasData = dataCanvasDataModel;
                dataCanvasOutput.IsDetailedLayout = isDetailedLayout;
                dataCanvasOutput.DataProvider = DataProvider;
                dataCanvasOutput.Visibility = Visibility.Visible;
            }
            else
            {
                var dataCanvasData = new DataCanvas
                {
                    DataCanvasData = new cDataCanvasDataModel
                    {
                        DetailedData = detailedData,
                        DetailedChartData = detailedChartData,
                        ChartData = chartData,
                        RecommendationData = recommendationData,
                        GetDetailedDataAsync = GetRefreshedDetailedDataAsync,
                        GetDatailedChartDataAsync = GetRefreshedDetailsChartDataAsync,
                        GetChartDataAsync = GetRefreshedChartData
                    },
                    IsDetailedLayout = isDetailedLayout,
                    DataProvider = DataProvider
                };
                decorator.Child = dataCanvasData;
            }
            decorator.Visibility = Visibility.Visible;
        }
        catch (Exception ex)
        {
            cLogManager.LogException(ex);
        }
        finally
        {
            Mouse.OverrideCursor = null;
        }
    }

    /// <summary>
    /// Returns true when the details table is already cached for these identities. Otherwise it
    /// requests every table the state needs and caches whichever of the details, detailed-chart and
    /// chart tables came back. It returns true if at least one of them arrived, and false when none
    /// did, when the state has no details definition or when an exception was logged.
    /// </summary>
    public async Task<bool> LoadDetailsDataAsync()
    {
        try
        {
            if (StateDefinition == null || StateDefinition.Details == null)
            {
                return false;
            }

            // A cache hit is judged only by the details table; the chart tables are not checked
            // here.
            if (CachedDetails.TryGetValue(DataProvider.Identities, out var cachedDetailsForIdentities))
            {
                if (cachedDetailsForIdentities.TryGetValue(StateDefinition.Details.Table, out var stateTable))
                {
                    return true;
                }
            }
            else
            {
                // The new inner dictionary is added to the cache only after a table has been
                // stored in it, so an empty entry is never cached.
                cachedDetailsForIdentities = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardDetailsTable>();
            }

            cF4sdHealthCardRawDataRequest RequestForData = new()
            {
                Identities = DataProvider.Identities,
                MaxAge = cF4SDCockpitXmlConfig.Instance.HealthCardConfig.SearchResultAge,
                Tables = StateDefinition.GetRequiredTables(),
            };

            var output = await cFasdCockpitCommunicationBase.Instance.GetDetailsData(RequestForData);

            if (output.Any(data => data.Name == StateDefinition.Details?.Table) || output.Any(data => data.Name == StateDefinition.DetailedChartDetails?.ValueTable) || output.Any(data => data.Name == StateDefinition.ChartDetails?.ValueTable))
            {
                if (StateDefinition.Details != null && output.Any(data => data.Name == StateDefinition.Details.Table))
                {
                    if (!cachedDetailsForIdentities.ContainsKey(StateDefinition.Details.Table))
                    {
                        // If the backend returns several tables with the same name, only the first
                        // is cached.
                        cachedDetailsForIdentities.Add(StateDefinition.Details.Table, output.First(data => data.Name == StateDefinition.Details.Table));
                    }

                    // The same inner dictionary is added once, by whichever of the three blocks
                    // runs first; the later blocks find the key present.
                    if (!CachedDetails.ContainsKey(DataProvider.Identities))
                    {
                        CachedDetails.Add(DataProvider.Identities, cachedDetailsForIdentities);
                    }
                }

                if (StateDefinition.DetailedChartDetails != null && output.Any(data => data.Name == StateDefinition.DetailedChartDetails.ValueTable))
                {
                    if (!cachedDetailsForIdentities.ContainsKey(StateDefinition.DetailedChartDetails.ValueTable))
                    {
                        cachedDetailsForIdentities.Add(StateDefinition.DetailedChartDetails.ValueTable, output.First(data => data.Name == StateDefinition.DetailedChartDetails.ValueTable));
                    }

                    if (!CachedDetails.ContainsKey(DataProvider.Identities))
                    {
                        CachedDetails.Add(DataProvider.Identities, cachedDetailsForIdentities);
                    }
                }

                if (StateDefinition.ChartDetails != null && output.Any(data => data.Name == StateDefinition.ChartDetails.ValueTable))
                {
                    if (!cachedDetailsForIdentities.ContainsKey(StateDefinition.ChartDetails.ValueTable))
                    {
                        cachedDetailsForIdentities.Add(StateDefinition.ChartDetails.ValueTable, output.First(data => data.Name == StateDefinition.ChartDetails.ValueTable));
                    }

                    if (!CachedDetails.ContainsKey(DataProvider.Identities))
                    {
                        CachedDetails.Add(DataProvider.Identities, cachedDetailsForIdentities);
                    }
                }

                return true;
            }

        }
        catch (Exception ex)
        {
            cLogManager.LogException(ex);
        }

        return false;
    }

    /// <summary>
    /// For the processor-usage details table only, it switches From to the raw time column and To
    /// to time plus Duration. It acts only while the columns still hold their Duration/time
    /// pairing, so a second call changes nothing. It changes the shared state definition itself.
    /// </summary>
    private void UpdateProcessorStateDefinition()
    {
        try
        {
            if (StateDefinition.Details.Table != "agnt-computer-event-details-processorUsage") return;
            var from = StateDefinition.Details.FirstOrDefault(column => column.Name == "From");
            var to = StateDefinition.Details.FirstOrDefault(column => column.Name == "To");
            if (from == null || to == null) return;
            if (from.Column != "Duration" || to.Column != "time") return;
            // Example: time 10:00:00 with Duration 5000 gives From 10:00:00 and To 10:00:05
            // through the "add" conversion.
            from.Column = "time";
            to.Column = "Duration.add";
        }
        catch (Exception ex)
        {
            cLogManager.LogException(ex);
        }
    }

    /// <summary>
    /// Only long values are converted, taken as milliseconds: "add" gives time plus value, "sub"
    /// gives time minus value. Any other key or type leaves rawValue unchanged.
    /// </summary>
    private void ProcessDetailValue(string processintType, ref object rawValue, DateTime timeColumnValue)
    {
        try
        {
            if (rawValue is long valueToConvert)
            {
                switch (processintType)
                {
                    case "add":
                        rawValue = timeColumnValue.AddMilliseconds(valueToConvert);
                        break;
                    case "sub":
                        rawValue = timeColumnValue.AddMilliseconds(-valueToConvert);
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            cLogManager.LogException(ex);
        }
    }

    /// <summary>
    /// Builds the table as a list of rows. The first row holds the localized column headers and
    /// each later row holds the formatted cells of one cached record for DayIndex. Returns null
    /// when the table is not cached or an exception occurs.
    /// </summary>
    private cDetailedDataModel GetDetailedData()
    {
        try
        {
            var output = new cDetailedDataModel { FullDetailedData = new List<object>() };
            string dateTimeExplanation = cMultiLanguageSupport.GetItem("DetailsPage.History.Details", null);
            // Example: DayIndex 2 formats the date two days before today in the short date pattern
            // into the localized history text.
            string dateTimeString = string.Format(dateTimeExplanation, DateTime.Today.AddDays(-DayIndex).ToString("d"));

            string completeTitle = "Details - " + DetailsTitle + dateTimeString;
            output.Heading = completeTitle;

            if(StateDefinition.Details.Table == "agnt-computer-event-details-processorUsage")
            {
                // Must run before the headers and column indices are read, so that they use the
                // rewritten From/To columns.
                UpdateProcessorStateDefinition();
            }

            var headerValues = StateDefinition.Details.Select(value => value.Names.GetValue(null, ""));

            output.FullDetailedData.Add(headerValues.ToList<object>());

            var dataForTable = CachedDetails[DataProvider.Identities][StateDefinition.Details.Table];

            // A day without records gives a table with only the header row.
            if (!dataForTable.Values.TryGetValue(DayIndex, out var dataSet)) return output;

            // Column index, display type and conversion key are worked out once per configured
            // column, in the same order, so the row loop only looks them up.
            int detailsCount = StateDefinition.Details.Count;
            var indicesList = new List<int>(detailsCount);
            var displayTypeList = new List<enumHealthCardDisplayTypes>(detailsCount);
            var columnConversionList = new List<string>(detailsCount);
            // The conversion keys use the record's "time" column as their base; this index is
            // shared by all converted columns.
            int timeIndex = dataForTable.Columns.IndexOf("time");

            foreach (var detailColumn in StateDefinition.Details)
            {
                // Example: "Duration.add" reads the Duration column and applies the "add"
                // conversion; a name without a dot has no conversion.
                var splitColumnName = detailColumn.Column.Split('.');
                int indexFromContenColumn = dataForTable.Columns.IndexOf(splitColumnName[0]);
                var displayType = detailColumn.DisplayType;
                var conversionKey = splitColumnName.Length > 1 ? splitColumnName[1] : null;

                indicesList.Add(indexFromContenColumn);
                displayTypeList.Add(displayType);
                columnConversionList.Add(conversionKey);
            }

            // Iterate through Details Data Values
            foreach (var data in dataSet)
            {
                List<object> cellValues = new List<object>(detailsCount);
                // The two enumerators move forward together with the index list, so each cell gets
                // the display type and conversion of its own column.
                var displayTypeEnumerator = displayTypeList.GetEnumerator();
                var conversionEnumerator = columnConversionList.GetEnumerator();
                foreach (var detailedColumn in indicesList)
                {
                    try
                    {
                        if (!displayTypeEnumerator.MoveNext() |
                             !conversionEnumerator.MoveNext() ||
                             data.Length < detailedColumn)
                        {
                            // A cell skipped here is left out of the row rather than added as
                            // empty, so later cells in that row shift left.
                            continue;
                        }

                        var rawValue = data[detailedColumn];
                        if (conversionEnumerator.Current != null)
                        {
                            // The conversion runs only when the record's time cell holds a
                            // DateTime; otherwise the raw value is formatted unchanged.
                            if (data[timeIndex] is DateTime timeColumnValue)
                            {
                                ProcessDetailValue(conversionEnumerator.Current, ref rawValue, timeColumnValue);
                            }
                        }

                        var displayValue = cHealthCardStateBase.GetDisplayValue(rawValue, displayTypeEnumerator.Current, false);
                        cellValues.Add(displayValue);
                    }
                    catch (Exception ex)
                    {
                        // A failure in one cell is logged and the rest of the row is still built.
                        cLogManager.LogException(ex);
                    }
                }
                output.FullDetailedData.Add(cellValues);
            }
            return output;
        }
        catch (Exception ex)
        {
            cLogManager.LogException(ex);
        }

        return null;
    }

    /// <summary>
    /// Returns null when the state has no detailed chart or when its value table or the DayIndex
    /// row set is missing from the cache. Level states also pass their warning and error
    /// thresholds.
    /// </summary>
    private cDetailedChartModel GetDetailedChartData()
    {
        try
        {
            if (StateDefinition?.DetailedChartDetails == null) return null;

            // Column positions come from the configured value, time and duration column names; a
            // missing name gives an index of -1.
            var valueTable = CachedDetails[DataProvider.Identities][StateDefinition.DetailedChartDetails.ValueTable];
            var valueIndex = valueTable.Columns.IndexOf(StateDefinition.DetailedChartDetails.ValueColumn);
            var timeIndex = valueTable.Columns.IndexOf(StateDefinition.DetailedChartDetails.TimeColumn);
            var durationIndex = valueTable.Columns.IndexOf(StateDefinition.DetailedChartDetails.DurationColumn);
            var chartTitle = StateDefinition.Names.GetValue(null, "");
            bool isThresholdActive = StateDefinition is cHealthCardStateLevel;

            var detailedChartModel = new cDetailedChartModel
            {
                Data = valueTable.Values[DayIndex],
                ValueIndex = valueIndex,
                TimeIndex = timeIndex,
                DurationIndex = durationIndex,
                ChartTitle = chartTitle,
                IsThresholdActive = isThresholdActive
            };

            if (StateDefinition is cHealthCardStateLevel stateLevelWithThresholds)
            {
                detailedChartModel.WarningThreshold = stateLevelWithThresholds.Warning;
                detailedChartModel.ErrorThreshold = stateLevelWithThresholds.Error;
            }
            return detailedChartModel;
        }
        catch (Exception ex)
        {
            cLogManager.LogException(ex);
        }

        return null;
    }

    /// <summary>
    /// Builds the overview chart model from the cached chart table for DayIndex, with the
    /// configured scale, line step, value range and unit format. Returns null when the state has no
    /// chart or the data is missing from the cache.
    /// </summary>
    private cChartModel GetChartData()
    {
        try
        {
            if (StateDefinition?.ChartDetails == null) return null;

            var dataTable = CachedDetails[DataProvider.Identities][StateDefinition.ChartDetails.ValueTable];
            var valueIndex = dataTable.Columns.IndexOf(StateDefinition.ChartDetails.ValueColumn);
            var timeIndex = dataTable.Columns.IndexOf(StateDefinition.ChartDetails.TimeColumn);
            var durationIndex = dataTable.Columns.IndexOf(StateDefinition.ChartDetails.DurationColumn);
            var chartTitle = StateDefinition.Names.GetValue(null, "");

            // States that are not level states get thresholds of 0 with thresholds switched off.
            bool isThresholdActive = false;
            double warningThreshold = 0;
            double errorThreshold = 0;
            if (StateDefinition is cHealthCardStateLevel state)
            {
                isThresholdActive = true;
                warningThreshold = state.Warning;
                errorThreshold = state.Error;
            }
            int stepLengthScale = StateDefinition.ChartDetails.StepLengthScale;
            int stepLengthLine = StateDefinition.ChartDetails.StepLengthLine;
            int maxValue = StateDefinition.ChartDetails.MaxValue;
            int minValue = StateDefinition.ChartDetails.MinValue;
            string unitFormat = StateDefinition.UnitFormat;

            return new cChartModel
            {
                Data = dataTable.Values[DayIndex],
                ValueIndex = valueIndex,
                TimeIndex = timeIndex,
                DurationIndex = durationIndex,
                ChartTitle = chartTitle,
                WarningThreshold = warningThreshold,
                ErrorThreshold = errorThreshold,
                IsThresholdActive = isThresholdActive,
                StepLengthScale = stepLengthScale,
                StepLengthLine = stepLengthLine,
                MaxValue = maxValue,
                MinValue = minValue,
                UnitFormat = unitFormat
            };
        }
        catch (Exception ex)
        {
            cLogManager.LogException(ex);
        }
        return null;
    }

    /// <summary>
    /// Drops every cached table for these identities, not just the details table, then reloads from
    /// the backend and rebuilds the details table; returns null when nothing could be loaded.
    /// </summary>
    public async Task<cDetailedDataModel> GetRefreshedDetailedDataAsync()
    {
        cDetailedDataModel output = null;
        try
        {
            CachedDetails.Remove(DataProvider.Identities);
            if (!await LoadDetailsDataAsync())
            {
                return null;
            }

            output = GetDetailedData();
        }
        catch (Exception ex)
        {
            cLogManager.LogException(ex);
        }

        return output;
    }

    /// <summary>
    /// Same reload as for the details table, then rebuilds only the detailed chart; the details
    /// table is fetched again with it.
    /// </summary>
    public async Task<cDetailedChartModel> GetRefreshedDetailsChartDataAsync()
    {
        cDetailedChartModel output = null;
        try
        {
            CachedDetails.Remove(DataProvider.Identities);
            if (!await LoadDetailsDataAsync())
            {
                return null;
            }

            output = GetDetailedChartData();
        }
        catch (Exception ex)
        {
            cLogManager.LogException(ex);
        }

        return output;
    }

    /// <summary>
    /// Same reload, then rebuilds only the overview chart; returns null if loading fails or the
    /// state has no chart.
    /// </summary>
    public async Task<cChartModel> GetRefreshedChartData()
    {
        cChartModel output = null;
        try
        {
            CachedDetails.Remove(DataProvider.Identities);
            if (!await LoadDetailsDataAsync())
            {
                return null;
            }

            output = GetChartData();
        }
        catch (Exception ex)
        {
            cLogManager.LogException(ex);
        }

        return output;
    }
}
