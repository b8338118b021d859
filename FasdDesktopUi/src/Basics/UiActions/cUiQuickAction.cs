/*
 * Base class that turns a quick action's configuration into an on-screen panel and can run the
 * action at once. The constructor copies the run-immediately flag and the descriptions.
 * RunUiActionAsync asks the subclass for panel data, then draws a DataCanvas into the given
 * Decorator or reuses one already there. It takes StatusMonitor from that canvas and, if
 * configured, starts the action through the canvas's status control. Subclasses supply the panel
 * data and ProcessActionAsync, and they rely on StatusMonitor, which is set only by this drawing
 * step.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdCockpitBase.Models;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UserControls;
using static FasdDesktopUi.Basics.UserControls.QuickActionStatusMonitor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace FasdDesktopUi.Basics.UiActions
{
    public abstract class cUiQuickAction : cUiActionBase
    {
        /// <summary>
        /// The canvas receives this property, not the dataProvider argument of RunUiActionAsync, so
        /// the two can differ.
        /// </summary>
        public cDataProviderBase DataProvider { get; set; }
        public QuickActionStatusMonitor StatusMonitor { get; set; }
        public cRecommendationDataModel QuickActionRecommendation { get; set; }
        /// <summary>
        /// Set only in the constructor; it stays false when the configuration is null or reading it
        /// fails.
        /// </summary>
        readonly bool shouldRunImmidiate;
        public cUiQuickAction(cFasdQuickAction QuickActionConfig)
        {
            try
            {
                // A null configuration leaves the action without descriptions and without
                // immediate run.
                if (QuickActionConfig == null)
                    return;

                shouldRunImmidiate = QuickActionConfig.RunImmediate;
                Description = QuickActionConfig.Descriptions?.GetValue();
                AlternativeDescription = QuickActionConfig.AlternativeDescriptions?.GetValue();
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }
        public abstract Task<cDataCanvasDataModel> GetQuickActionDataAsync(cDataProviderBase dataProvider, bool isDetailedLayout);
        /// <summary>
        /// The default returns an empty model; subclasses may override it to supply their own
        /// status monitor data.
        /// </summary>
        public virtual async Task<cQuickActionStatusMonitorModel> GetQuickActionStatusMonitorData()
        {
            await Task.Delay(0);

            return new cQuickActionStatusMonitorModel();
        }

        public abstract Task<List<object>> ProcessActionAsync(System.Threading.CancellationToken token, Dictionary<cAdjustableParameter, dynamic> ParameterDictionary = null);

        private void DrawUiActionControls(cDataCanvasDataModel quickActionData, UIElement UiLocation, bool isDetailedLayout)
        {
  
            // Only a Decorator can host the panel; any other element returns early, leaving
            // StatusMonitor unchanged.
            if (!(UiLocation is Decorator uiActionContainer) )
                return;

            // Reusing an existing canvas updates its data in place instead of building a new
            // control on every call.
            DataCanvas dataCanvasStatusUC = uiActionContainer.Child as DataCanvas; // check if control already exit

            if (dataCanvasStatusUC != null)
            {
                dataCanvasStatusUC.DataCanvasData = quickActionData;
                dataCanvasStatusUC.DataProvider = this.DataProvider;
                dataCanvasStatusUC.IsDetailedLayout = isDetailedLayout;
                this.StatusMonitor = dataCanvasStatusUC.QuickActionStatusUc;
                dataCanvasStatusUC.Visibility = Visibility.Visible;
            }
            else
            {
                // Created when the container is empty or holds something other than a DataCanvas,
                // which then replaces that child.
                dataCanvasStatusUC = new DataCanvas(isDetailedLayout) { DataCanvasData = quickActionData, IsDetailedLayout = isDetailedLayout,  DataProvider = this.DataProvider};
                uiActionContainer.Child = dataCanvasStatusUC;
                this.StatusMonitor = dataCanvasStatusUC.QuickActionStatusUc;
            }
            // The execute button is made clickable again each time the panel is drawn.
            StatusMonitor.ExecuteButton.IsHitTestVisible = true;
            uiActionContainer.Visibility = Visibility.Visible;
        }

        public override async Task RunUiActionAsync(object sender, UIElement UiLocation, bool isDetailedLayout, cDataProviderBase dataProvider)
        {
            var quickActionData = await GetQuickActionDataAsync(dataProvider, isDetailedLayout);

            DrawUiActionControls(quickActionData, UiLocation, isDetailedLayout);

            if (this.shouldRunImmidiate)
            {
                // The container is checked again because DrawUiActionControls returns nothing.
                // Without a Decorator holding a DataCanvas, no immediate run happens.
                if (UiLocation is Decorator uiActionContainer && uiActionContainer.Child is DataCanvas dataCanvas)
                    await dataCanvas.QuickActionStatusUc.RunQuickAction();
            }
        }
    }
}
