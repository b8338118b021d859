/*
 * Parameters for a paged request of selection data from one table for the given identities, with
 * optional search text and filter parameters. PageSize defaults to 50 and FilterParams to an empty
 * list, so a new request is usable without setting them.
 */
using LORDALIX.Logging;
using System.Collections.Generic;

namespace LORDALIX.FASD.Base
{
    /// <summary>
    /// this struct defines one HealthCard selection data request
    /// </summary>
    public class cF4sdHealthSelectionDataRequest
    {
        public string Table { get; set; }
        public List<cF4sdIdentityEntry> Identities { get; set; }
        public string Search { get; set; }
        public int PageSize { get; set; } = 50;
        public bool ResetFilter { get; set; }
        public int Page { get; set; }
        public List<string> FilterParams { get; set; } = new List<string>();
    }
}
