/*
 * Shows a titled recommendation text inside a Decorator host. It reuses the DataCanvas already in
 * the host or creates one, and then makes the host visible. A null recommendation still shows a
 * canvas, but with no recommendation data.
 */
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UserControls;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace FasdDesktopUi.Basics.UiActions
{
    public class cShowRecommendationAction : cUiActionBase
    {
        public string Title { get; set; }
        public string Recommendation { get; set; }

        public cShowRecommendationAction(string Title, string Recommendation)
        {
            this.Title = Title;
            this.Recommendation = Recommendation;
        }

        public async override Task RunUiActionAsync(object sender, UIElement UiLocation, bool isDetailedLayout, cDataProviderBase dataProvider)
        {
            // Only a Decorator host, such as a Border, can take the canvas, so any other location
            // ends the action with no effect.
            if (UiLocation is not Decorator Area)
            {
                return;
            }

            // The title becomes the category of the recommendation data model.
            cRecommendationDataModel RecommendationData = Recommendation == null ? null : new cRecommendationDataModel() { Category = Title, Recommendation = Recommendation };

            if (Area.Child is DataCanvas canvas)
            {
                // Replacing the whole data model clears any status monitor or detail data from an
                // earlier action, so only the recommendation stays on the reused canvas.
                canvas.DataCanvasData = new cDataCanvasDataModel()
                {
                    QuickActionStatusMonitorData = null,
                    DetailedData = null,
                    RecommendationData = RecommendationData
                };

                canvas.IsDetailedLayout = isDetailedLayout;

                canvas.Visibility = Visibility.Visible;
            }
            else
            {
                DataCanvas guiCanvas = new DataCanvas()
                {
                    DataCanvasData = new cDataCanvasDataModel()
                    {
                        DetailedData = null,
                        RecommendationData = RecommendationData,
                    },
                    IsDetailedLayout = isDetailedLayout
                };

                Area.Child = guiCanvas;
            }

            Area.Visibility = Visibility.Visible;

            // Nothing is awaited, so the method finishes synchronously.
            await Task.Delay(0);
        }
    }
}
