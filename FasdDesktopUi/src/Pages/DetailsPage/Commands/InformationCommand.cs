/*
 * Reads a three-part tuple: a heading subject, the rows to display and an optional day offset. It
 * builds a detailed-data model from these, shows it in the data canvas of the open DetailsPageView
 * and hides the quick-action status view. If there is no such window, or the canvas cannot be
 * found by name, nothing happens.
 */
using FasdDesktopUi.Basics;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UserControls;
using FasdDesktopUi.Pages.DetailsPage.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FasdDesktopUi.Pages.DetailsPage.Commands
{
    /// <summary>
    /// Shows detailed data in the data canvas of the details page.
    /// 
    /// Multiple arguments are provided via a C# tuple:
    /// 
    /// Title is the title of the information text
    /// List of display data
    /// Day offset of the data, if any
    /// </summary>
    public class InformationCommand : BaseCommand
    {
        public override bool CanExecute(object parameter = null)
        {
            return parameter is ValueTuple<object, List<List<string>>, string>;
        }

        public override void Execute(object parameter)
        {
            // Only a tuple of object, List<object> (or List<List<string>>) and string is handled
            // here, and any other parameter returns without doing anything.
            if (parameter is ValueTuple<object, List<List<string>>, string> stringRows)
                parameter = (stringRows.Item1, stringRows.Item2.Select(row => (object)row.ToList<object>()).ToList(), stringRows.Item3);
            if (!(parameter is ValueTuple<object, List<object>, string> tupel))
                return;

            // Uses the first open DetailsPageView window.
            var detailsPageView = Application.Current.Windows.OfType<DetailsPageView>().FirstOrDefault();
            if (detailsPageView != null)
            {
                if (detailsPageView.FindName("DataCanvasUserControl") is DataCanvas dataCanvasUserControl)
                {
                    cDetailedDataModel detailedData = new cDetailedDataModel();

                    // When Item3 parses as an integer, the heading adds the date that many days
                    // before today in short-date form. For example, "2" with Item1 "CPU" shows CPU
                    // with the date two days back.
                    if (int.TryParse(tupel.Item3, out int dayDifference))
                    {
                        // A non-string Item1 gets the fixed heading "Detailed Data" in both
                        // branches.
                        detailedData.Heading = tupel.Item1 is string ? string.Format("Details - {0} vom {1:d}", tupel.Item1, DateTime.Today.AddDays(-dayDifference)) : "Detailed Data";
                    }
                    else
                    {
                        detailedData.Heading = tupel.Item1 is string ? string.Format("Details - {0}", tupel.Item1) : "Detailed Data";
                    }

                    detailedData.FullDetailedData = tupel.Item2;

                    // A new canvas model is assigned that holds only the detailed data.
                    dataCanvasUserControl.DataCanvasData = new cDataCanvasDataModel { DetailedData = detailedData };
                    dataCanvasUserControl.DetailedDataUc.Visibility = Visibility.Visible;
                    dataCanvasUserControl.QuickActionStatusUc.Visibility = Visibility.Hidden;
                    // Called with false after the details are shown.
                    detailsPageView.DataHistoryCollectionUserControl.ToggleHorizontalCollapseHistory(false);
                }
            }
        }
    }
}
