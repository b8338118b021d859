/*
 * Records one quick action run for a case: the action, an optional user and device, result and
 * execution types as enums, and the Paramaters and Result strings. It also holds an optional error
 * code with its description, plus start and finish times.
 */
using System;

namespace LORDALIX.FASD.Base
{
    public class cF4SDQuickActionParameters
    {
        public Guid CaseId { get; set; }
        public Guid QuickActionId { get; set; }
        public string QuickActionName { get; set; }
        public Guid? UserId { get; set; }
        public Guid? DeviceId { get; set; }
        public enumQuickActionResultType ResultType { get; set; }
        public enumQuickActionExecutionType ExecutionType { get; set; }
        public string Paramaters { get; set; }
        public string Result { get; set; }
        public int? ErrorCode { get; set; }
        public string ErrorDescription { get; set; }
        public DateTime Start { get; set; }
        public DateTime Finish { get; set; }
    }
}
