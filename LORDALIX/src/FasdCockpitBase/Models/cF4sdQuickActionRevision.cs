/*
 * Models a quick action revision whose result arrives as text. Output turns that text into a
 * structured result on first read and caches it until OutputText is set again. The JSON may sit
 * between start and end markers amid other output. A parse failure still yields a result object,
 * which holds the raw text.
 */
using MaterialIcons;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FasdCockpitBase.Models
{
    public class cF4sdQuickActionRevision
    {
        public class cOutput
        {
            public enumQuickActionSuccess? ResultCode { get; set; }
            public int? ErrorCode { get; set; }
            public string ErrorDescription { get; set; }
            public object ColumnTypes { get; set; }
            public object Values { get; set; }
        }



        public class cMeasure
        {
            public int Id { get; set; }
            public object Value { get; set; }
            public object PostValue { get; set; }
        }



        /// <summary>
        /// Cache for Output; null means the current text has not been parsed yet.
        /// </summary>
        private cOutput _output = null;
        
        private string _outputText = null;
        public cOutput Output
        {
            get
            {
                try
                {
                    if (_output != null) { return _output; }

                    // Blank text gives a new finished result with error code 0 on each read; this
                    // result is not cached.
                    if (string.IsNullOrWhiteSpace(_outputText))
                    {
                        return new cOutput()
                        {
                            ResultCode = enumQuickActionSuccess.finished,
                            ErrorDescription = string.Empty,
                            ErrorCode = 0,
                        };
                    }

                    string text = _outputText;

                    const string beginDataMarker = "###STARTF4SDDATA###";
                    const string endDataMarker = "###ENDF4SDDATA###";

                    int indexStart = text.IndexOf(beginDataMarker);
                    if (indexStart >= 0)
                    {
                        int indexEnd = text.IndexOf(endDataMarker);
                        // Both markers must be present, with the end after the start. For example,
                        // "log ###STARTF4SDDATA###{...}###ENDF4SDDATA### more" keeps only "{...}".
                        // Otherwise the whole text is parsed as JSON.
                        if (indexEnd >= 0 && indexEnd > indexStart)
                        {
                            text = text.Substring(indexStart + beginDataMarker.Length, indexEnd - indexStart - beginDataMarker.Length);
                        }
                    }

                    return _output = JsonConvert.DeserializeObject<cOutput>(text);
                }
                catch (Exception)
                {
                    // A parse failure is cached as an unknown result whose Values holds the raw
                    // text, so later reads do not retry the parse.
                    return _output = new cOutput()
                    {
                        ResultCode = enumQuickActionSuccess.unknown,
                        Values = OutputText
                    };
                }
            }
        }
        public string OutputText
        {
            get { return _outputText; }
            set
            {
                _outputText = value;
                // Clears the cache so the next Output read parses the new text.
                _output = null;
            }
        }

        public enumQuickActionRevisionStatus Status { get; set; }

        public List<cMeasure> Measures { get; set; }
    }
}
