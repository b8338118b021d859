/*
 * Records one quick-action execution: when and under which name it ran, the affected device and
 * whether it ran on that device, plus the action's output and its measured values.
 */
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Basics.UiActions;
using static FasdDesktopUi.Basics.UserControls.QuickActionStatusMonitor;
using System;
using System.Collections.Generic;

namespace FasdDesktopUi.Basics.Models
{
    public class cQuickActionCopyData
    {
        public DateTime ExecutionTime { get; set; }
        public string Name { get; set; }
        public string AffectedDeviceName { get; set; }
        public bool WasRunningOnAffectedDevice { get; set; }
        public cQuickActionOutput QuickActionOutput { get; set; }
        public List<cQuickActionMeasureValue> MeasureValues { get; set; }
    }
}
