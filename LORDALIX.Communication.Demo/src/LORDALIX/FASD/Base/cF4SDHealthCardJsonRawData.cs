/*
 * Converts health card tables in both directions between the dictionary-keyed
 * cF4SDHealthCardRawData and this array-based form, which suits JSON. GetHealthCardData turns this
 * object's table and column arrays into dictionaries. The static GetHealthCardJsonRawData builds a
 * new instance from dictionaries and creates day-based time frames. Both methods log entry and
 * exit, catch and log any exception, and return whatever was built before the failure. Only tables
 * and their columns are converted; DetailsTables, Tickets and the sample data fields are not
 * carried over in either direction.
 */
using LORDALIX.Logging;
using FasdCockpitCommunicationDemo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace LORDALIX.FASD.Base
{
    public class cF4SDHealthCardJsonRawData
    {
        #region Public Classes

        public class cHealthCardTableColumn
        {
            #region Public Properties

            /// <summary>
            /// Defines the column name
            /// </summary>
            public String ColumnName { get; set; }

            /// <summary>
            /// Defines the data values
            /// </summary>
            public Object[] Values { get; set; }

            #endregion Public Properties
        }

        /// <summary>
        /// TimeFrames has one row per frame and two DateTime bounds per row, as filled by
        /// GetHealthCardJsonRawData.
        /// </summary>
        public class cHealthCardTable
        {
            #region Public Properties

            /// <summary>
            /// Defines the name
            /// </summary>
            public String Name { get; set; }

            /// <summary>
            /// Defines whether this object instancedef has static value or not
            /// </summary>
            public Boolean IsStatic { get; set; }

            /// <summary>
            /// Defines the Timeframes
            /// </summary>
            public DateTime[,] TimeFrames { get; set; }

            /// <summary>
            /// Defines the columns
            /// </summary>
            public cHealthCardTableColumn[] Columns { get; set; }

            #endregion Public Properties
        }

        #endregion Public Classes

        #region Public Properties

        public Guid SampleDataId { get; set; }

        public string SampleDataName { get; set; }

        /// <summary>
        /// Defines the Tables
        /// </summary>
        public cHealthCardTable[] Tables { get; set; }

        /// <summary>
        /// Defines the DetailsTables
        /// </summary>
        public List<cF4SDHealthCardRawData.cHealthCardDetailsTable> DetailsTables { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is not null unless a caller reassigns it.
        /// </summary>
        public List<cF4SDTicket> Tickets { get; set; } = new List<cF4SDTicket>();

        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Walks Tables in array order and builds one dictionary per table and one per table's
        /// columns. A null Tables array throws inside the try, so the result then has an empty
        /// Tables dictionary.
        /// </summary>
        public cF4SDHealthCardRawData GetHealthCardData()
        {
            MethodBase mb = MethodInfo.GetCurrentMethod();
            cLogManager.LogMethodBegin(mb);

            cF4SDHealthCardRawData outputRawData = new cF4SDHealthCardRawData() {
                Tables = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTable>()
            };

            try
            {
                foreach (cHealthCardTable rawTable in Tables)
                {
                    // When table names repeat, only the first table is kept and later ones are
                    // skipped.
                    if (!outputRawData.Tables.ContainsKey(rawTable.Name))
                    {
                        Dictionary<string, cF4SDHealthCardRawData.cHealthCardTableColumn> dataColumns =
                            new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTableColumn>();

                        foreach (cF4SDHealthCardJsonRawData.cHealthCardTableColumn rawDataColumn in rawTable.Columns)
                        {
                            // Columns follow the same rule: a repeated column name keeps the first
                            // column's values.
                            if (!dataColumns.ContainsKey(rawDataColumn.ColumnName))
                            {
                                // Values are copied into a new List<dynamic>, so the output does
                                // not share the source array. A null Values array makes AddRange
                                // throw, which ends the conversion with only the tables added so
                                // far.
                                List<dynamic> tmp = new List<dynamic>();
                                tmp.AddRange(rawDataColumn.Values);
                                dataColumns.Add(rawDataColumn.ColumnName, new cF4SDHealthCardRawData.cHealthCardTableColumn()
                                {
                                    ColumnName = rawDataColumn.ColumnName,
                                    Values = tmp
                                });
                            }
                        }

                        outputRawData.Tables.Add(rawTable.Name, new cF4SDHealthCardRawData.cHealthCardTable()
                        {
                            Name = rawTable.Name,
                            IsStatic = rawTable.IsStatic,
                            TimeFrames = rawTable.TimeFrames,
                            Columns = dataColumns
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged and swallowed, and outputRawData keeps the tables converted
                // before it.
                cLogManager.LogException(e);
            }
            finally
            {
                cLogManager.LogMethodEnd(mb);
            }

            return outputRawData;
        }

        /// <summary>
        /// The GetHealthCardJsonRawData
        /// </summary>
        /// <param name="rawData">The rawData<see cref="cF4SDHealthCardRawData"/></param>
        /// <returns>The <see cref="cF4SDHealthCardJsonRawData"/></returns>
        public static cF4SDHealthCardJsonRawData GetHealthCardJsonRawData(cF4SDHealthCardRawData rawData)
        {
            MethodBase mb = MethodInfo.GetCurrentMethod();
            cLogManager.LogMethodBegin(mb);

            cF4SDHealthCardJsonRawData outputRawData = new cF4SDHealthCardJsonRawData();

            try
            {
                // Tables and columns are allocated to the dictionaries' counts up front. They are
                // then filled by an array enumerator advanced alongside the dictionary
                // enumeration, so MoveNext always succeeds and the arrays follow the dictionaries'
                // enumeration order. A null rawData throws here, and the method returns an
                // instance whose Tables is null.
                outputRawData.Tables = new cHealthCardTable[rawData.Tables.Count];

                for (int i = 0; i < outputRawData.Tables.Length; i++)
                {
                    outputRawData.Tables[i] = new cHealthCardTable();
                }

                var tableEnumerator = outputRawData.Tables.GetEnumerator();

                foreach (KeyValuePair<string, cF4SDHealthCardRawData.cHealthCardTable> pair in rawData.Tables)
                {
                    if (tableEnumerator.MoveNext())
                    {
                        cHealthCardTable currentTableObject = tableEnumerator.Current as cHealthCardTable;

                        currentTableObject.Name = pair.Key;

                        int columnSize = pair.Value.Columns.Count;
                        currentTableObject.Columns = new cHealthCardTableColumn[columnSize];

                        for (int i = 0; i < currentTableObject.Columns.Length; i++)
                        {
                            currentTableObject.Columns[i] = new cHealthCardTableColumn();
                        }

                        var columnEnumerator = currentTableObject.Columns.GetEnumerator();

                        // The frame count is the longest column's value count and is never below
                        // 1. For example, columns holding 1 and 3 values give 3 frames, and a
                        // table with no columns gives 1.
                        int timeFrameCountCandidate = 1;
                        foreach (KeyValuePair<string, cF4SDHealthCardRawData.cHealthCardTableColumn> pairColumn in pair.Value.Columns)
                        {
                            if (columnEnumerator.MoveNext())
                            {
                                cHealthCardTableColumn currentColumn = columnEnumerator.Current as cHealthCardTableColumn;

                                currentColumn.ColumnName = pairColumn.Key;
                                // A null Values list throws and is caught. The remaining
                                // preallocated tables are left with null names and columns.
                                currentColumn.Values = pairColumn.Value.Values.ToArray();

                                timeFrameCountCandidate = Math.Max(timeFrameCountCandidate, currentColumn.Values?.Length ?? 0);
                            }
                        }

                        // A table whose columns all hold at most one value is marked static;
                        // otherwise IsStatic keeps its default of false.
                        if (timeFrameCountCandidate == 1)
                        {
                            currentTableObject.IsStatic = true;
                        }

                        currentTableObject.TimeFrames = new DateTime[timeFrameCountCandidate, 2];

                        // Frame 0 runs from the current moment back to midnight today, with the
                        // later bound stored first.
                        currentTableObject.TimeFrames[0, 0] = DateTime.Now;
                        currentTableObject.TimeFrames[0, 1] = DateTime.Today;

                        // Each later frame i covers one whole day counting back from today, e.g.
                        // for i = 2 with today 10th it spans from the 9th back to the 8th, stored
                        // later date first.
                        for (int i = 1; i < currentTableObject.TimeFrames.GetLength(0); i++)
                        {
                            // For i = 1 this gives today's midnight down to yesterday's midnight,
                            // so frame 1 adjoins frame 0.
                            DateTime time = DateTime.Today.AddDays(1 - i);
                            currentTableObject.TimeFrames[i, 0] = time;
                            currentTableObject.TimeFrames[i, 1] = time.AddDays(-1);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged, and the partly filled object is still returned.
                // Callers cannot tell a failed conversion from a complete one by the return value.
                cLogManager.LogException(e);
            }
            finally
            {
                cLogManager.LogMethodEnd(mb);
            }

            return outputRawData;
        }

        #endregion Public Methods
    }
}
