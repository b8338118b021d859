/*
 * Identifies a case together with its user and session, each optional.
 */
using System;

namespace LORDALIX.FASD.Base
{
    public class cF4SDCaseParameters
    {
        public Guid? CaseId { get; set; }
        public Guid? UserId { get; set; }
        public Guid? SessionId { get; set; }
    }
}
