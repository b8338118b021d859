/*
 * cF4SDCaseStatusParameters sets a case's status id and active time, all of them optional.
 * cF4SDCaseTimeParameters adds a list of cF4SDCaseTime entries, each pairing a status id with a
 * time; the list stays null until set.
 */
using System;
using System.Collections.Generic;

namespace LORDALIX.FASD.Base
{
    public class cF4SDCaseTime
    {
        public Int32 StatusId { get; set; }
        public DateTime CaseTime { get; set; }
    }

    public class cF4SDCaseStatusParameters
    {
        public Guid? CaseId { get; set; }
        public Int32? StatusId { get; set; }
        public double? ActiveTime { get; set; }
    }

    public class cF4SDCaseTimeParameters
    {
        public Guid? CaseId { get; set; }
        public Int32? StatusId { get; set; }
        public double? ActiveTime { get; set; }

        public List<cF4SDCaseTime> CaseTimes { get; set; }
    }
}
