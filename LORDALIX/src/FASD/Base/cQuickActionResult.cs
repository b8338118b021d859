/*
 * Records one executed quick action: which action ran, how it ran, whether it ran on the affected
 * device and which device that was, and when it ran. It also holds the result code, which may be
 * absent, along with the error message, output and measure values.
 */
using System;

namespace LORDALIX.FASD.Base
{
    public class cQuickActionResult
    {
        public Guid QuickActionId {get; set;}
        public string QuickActionName {get; set;}
        public int QuickActionExecutionType {get; set;}
        public bool wasRunningOnAffectedDevice {get; set;}
        public string AffectedDeviceName {get; set;}
        public DateTime ExecutionTime {get; set;}
        public int? ResultCode {get; set;}
        public string ErrorMessage {get; set;}
        public string Output {get; set;}
        public string MeasureValues {get; set;}
    }

}
