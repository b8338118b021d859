/*
 * Holds one health card's raw data as named tables of named columns, each column a list of loosely
 * typed values. Combine merges a second data set into this one, RemoveEmptyTables drops tables
 * whose columns hold nothing but nulls, and GetTableByName resolves a table, following
 * AlternateStaticTable when a static table is requested. The static Get helpers turn one stored
 * value, such as an int, long, double or string, into a typed result, or fall back to the caller's
 * default. Every method logs and swallows its exceptions, so a failure shows up only as a default
 * or unchanged result.
 */
namespace LORDALIX.FASD.Base
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using LORDALIX.Logging;

    /// <summary>
    /// A class to hold the raw data and additional information for a Health Card.
    /// </summary>
    public class cF4SDHealthCardRawData
    {
        public System.Guid Id { get; set; }
        public Dictionary<string, cHealthCardTable> Tables { get; set; } = new Dictionary<string, cHealthCardTable>();

        /// <summary>
        /// Merges into this instance and returns it rather than a copy, so the caller's object
        /// changes as well. A null argument throws inside the try, is logged, and this is returned
        /// unmodified.
        /// </summary>
        public cF4SDHealthCardRawData Combine(cF4SDHealthCardRawData newRawData)
        {
            cF4SDHealthCardRawData result = this;
            try
            {
                result.Id = newRawData.Id;
                foreach (var table in newRawData.Tables)
                {
                    // A key already present keeps its current table and the incoming one is
                    // ignored. For example, {A:t1} merged with {A:t2, B:t3} gives {A:t1, B:t3},
                    // and t3 is the same instance that newRawData holds.
                    if (!result.Tables.ContainsKey(table.Key))
                        result.Tables.Add(table.Key, table.Value);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return result;
        }

        public class cHealthCardTableColumn
        {
            public string ColumnName { get; set; }
            public bool IsIncomplete { get; set; }
            public bool IsWritable { get; set; }

            public List<object> Values { get; set; } = new List<object>();
        }

        public class cHealthCardTable
        {
            public string Name { get; set; }
            /// <summary>
            /// Key of another entry in Tables, which GetTableByName returns instead of this table
            /// when isStatic is true.
            /// </summary>
            public string AlternateStaticTable;
            public int StartingIndex { get; set; }
            public bool IsIncomplete { get; set; }
            public bool IsStatic { get; set; }
            public eDataHistoryTableType TableType { get; set; }
            public DateTime[,] TimeFrames { get; set; }
            public enumFasdInformationClass InformationClass { get; set; } = enumFasdInformationClass.Unknown;

            public Dictionary<string, cHealthCardTableColumn> Columns { get; set; } = new Dictionary<string, cHealthCardTableColumn>();
        }

        /// <summary>
        /// Returns true when every value in every column is null, so an empty Values list also
        /// counts as empty. A table with no columns counts as empty too, because All is true on an
        /// empty sequence. If reading the table throws, for example on null Columns, the error is
        /// logged and false is returned, so RemoveEmptyTables keeps that table.
        /// </summary>
        private bool IsTableEmpty(KeyValuePair<string, cF4SDHealthCardRawData.cHealthCardTable> table)
        {
            bool result = false;

            try
            {
                bool empty = table.Value.Columns.All((KeyValuePair<string, cF4SDHealthCardRawData.cHealthCardTableColumn> column)
                    => column.Value.Values.All(value => value == null));

                if (empty == true)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Deletes every table that IsTableEmpty reports as empty. The matching keys are copied
        /// into a list before any is removed, because removing from the Dictionary while the Where
        /// query still enumerates it would throw InvalidOperationException.
        /// </summary>
        public void RemoveEmptyTables()
        {
            try
            {
                if (this.Tables?.Count <= 0)
                    return;

                // Remove the empty tables from F4SD HealhCard rawdata to retain only non empty tables.
                this.Tables.Where((KeyValuePair<string, cF4SDHealthCardRawData.cHealthCardTable> table)
                        => this.IsTableEmpty(table)).Select(table => table.Key).ToList()
                            .ForEach(key => this.Tables.Remove(key));
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// A utility method to find a HealthCardTable from its name.
        /// </summary>
        /// <param name="tableName">The name of the table in the HealthCardTable dataset.</param>
        /// <returns></returns>
        public cHealthCardTable GetTableByName(string tableName, bool isStatic)
        {
            try
            {
                if (string.IsNullOrEmpty(tableName)) return null;

                cHealthCardTable table;

                if (Tables.TryGetValue(tableName, out table))
                {
                    // With isStatic and an AlternateStaticTable name, the alternate table is
                    // returned. If that name is not a key, TryGetValue sets table to null and null
                    // is returned. Otherwise the table found under tableName is returned as is.
                    if (isStatic && !String.IsNullOrEmpty(table.AlternateStaticTable))
                        Tables.TryGetValue(table.AlternateStaticTable, out table);
                    return table;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Converts an int, long, double or numeric string to int?. Null, any other type or an
        /// unparsable string yields Default.
        /// </summary>
        public static int? GetInteger(object Value, int? Default = default(int?))
        {
            int? result = Default;
            if (Value == null)
            {
                return result;
            }

            try
            {
                if (Value is int)
                {
                    int i = (int)Value;
                    result = i;
                }
                if (Value is long)
                {
                    long l = (long)Value;
                    // Convert.ToInt32 throws OverflowException for a long outside the int range,
                    // such as 3000000000; the exception is logged and Default is returned.
                    result = Convert.ToInt32(l);
                }
                else if (Value is double)
                {
                    double d = (double)Value;
                    // Rounds to the nearest integer with halves to even, so 2.5 gives 2 and 3.5
                    // gives 4. NaN or out-of-range values throw, are logged and leave Default.
                    result = Convert.ToInt32(d);
                }
                else if (Value is string)
                {
                    // TryParse uses the current culture and accepts no decimal point, so "12"
                    // gives 12 while "12.0" gives Default.
                    if (Int32.TryParse((string)Value, out int i))
                    {
                        result = i;
                    }
                    else
                    {
                        result = Default;
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Follows the same rules as GetInteger, widened to long: int and long map directly,
        /// doubles round halves to even, and strings must parse as whole numbers.
        /// </summary>
        public static long? GetInteger64(object Value, long? Default = default(long?))
        {
            long? result = Default;
            if (Value == null)
            {
                return result;
            }

            try
            {
                if (Value is long)
                {
                    long i = (long)Value;
                    result = i;
                }
                else if (Value is int)
                {
                    int i = (int)Value;
                    result = i;
                }
                else if (Value is double)
                {
                    double d = (double)Value;
                    result = Convert.ToInt64(d);
                }
                else if (Value is string)
                {
                    if (Int64.TryParse((string)Value, out long i))
                    {
                        result = i;
                    }
                    else
                    {
                        result = Default;
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Formats an int or double with Convert.ToString, which follows the current culture, so
        /// 1.5 can come out as "1,5". Strings pass through unchanged, and null or any other type,
        /// long included, gives Default.
        /// </summary>
        public static string GetString(object Value, string Default = null)
        {
            string result = Default;

            try
            {
                if (Value is int)
                {
                    int i = (int)Value;
                    result = Convert.ToString(i);
                }
                else if (Value is double)
                {
                    double d = (double)Value;
                    result = Convert.ToString(d);
                }
                else if (Value is string)
                {
                    result = (string)Value;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }

            if (result == null) return null;
            return result.ToString();
        }

        /// <summary>
        /// Only strings are parsed, so "1.2.3" becomes Version 1.2.3. Non-string values, or text
        /// that Version.TryParse rejects, give Default.
        /// </summary>
        public static Version GetVersion(object Value, Version Default = null)
        {
            Version result = Default;
            if (Value == null)
            {
                return result;
            }

            try
            {
                string strValue = Value as string;
                if (strValue != null && Version.TryParse(Value as string, out Version version))
                {
                    result = version;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return result;
        }

        public static DateTime? GetDateTime(object Value, DateTime? Default = default(DateTime?))
        {
            DateTime? result = Default;
            if (Value == null)
            {
                return result;
            }

            try
            {
                if (Value is DateTime)
                {
                    DateTime dt = (DateTime)Value;
                    result = dt;
                }
                else if (Value is string)
                {
                    // Convert.ToDateTime parses with the current culture. An unparsable string
                    // throws FormatException, which is logged and leaves Default.
                    DateTime dt = Convert.ToDateTime((string)Value);
                    // SpecifyKind labels the parsed clock time as UTC without shifting it, so
                    // 10:00 stays 10:00.
                    dt = DateTime.SpecifyKind(dt, System.DateTimeKind.Utc);
                    result = dt;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return result;
        }

        public static double? GetDouble(object Value, double? Default = default(double?))
        {
            double? result = Default;

            try
            {
                if (Value is int)
                {
                    int i = (int)Value;
                    result = Convert.ToDouble(i);
                }
                else if (Value is long)
                {
                    long l = (long)Value;
                    result = Convert.ToDouble(l);
                }
                else if (Value is double)
                {
                    double d = (double)Value;
                    result = d;
                }
                else if (Value is string)
                {
                    //assume english number seperator, because thats the invariant culture !!
                    if (Double.TryParse((string)Value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US").NumberFormat, out double d))
                    {
                        // NumberStyles.Any with the en-US format accepts thousands separators and
                        // a leading sign, so "1,234.5" gives 1234.5 whatever the machine's
                        // culture. Null and unsupported types skip every branch and return
                        // Default.
                        result = d;
                    }
                    else
                    {
                        result = Default;
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Unlike the other table types, Columns and Values have no initializer and stay null until
        /// set.
        /// </summary>
        public class cHealthCardDetailsTable
        {
            public string Name { get; set; }

            public List<string> Columns { get; set; }
            public Dictionary<int, List<object[]>> Values { get; set; }
        }

    }
}
