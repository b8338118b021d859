/*
 * A ToolTip whose constructor builds its content from the paired markup.
 */
using System.Windows.Controls;

namespace FasdDesktopUi.Basics.UserControls
{
    public partial class StatusTreshholdTooltip : ToolTip
    {
        public StatusTreshholdTooltip()
        {
            // Named text blocks stay null until this call assigns them.
            InitializeComponent();
        }
    }
}
