/*
 * Groups search results by a string key and keeps a separate map for additional relations. The
 * one-argument constructor sets only Results, which leaves AdditionalRelations null and
 * AutoContinue false.
 */
using LORDALIX.FASD.Base;
using System.Collections.Generic;

namespace FasdDesktopUi.Basics.Models {
    public class cFilteredResults {
        public bool AutoContinue { get; set; }
        public Dictionary<string, List<cFasdApiSearchResultDefault>> Results { get; set; }
        public Dictionary<string, List<cFasdApiSearchResultDefault>> AdditionalRelations { get; set; }

        public cFilteredResults() { }
        public cFilteredResults(Dictionary<string, List<cFasdApiSearchResultDefault>> dictionary) { Results = dictionary; }
    }
}
