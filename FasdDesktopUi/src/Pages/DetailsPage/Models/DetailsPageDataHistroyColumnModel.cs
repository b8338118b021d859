/*
 * Makes a history column a value in its own right that also holds a list of values.
 */
using FasdDesktopUi.Basics.Models;
using System.Collections.Generic;

namespace FasdDesktopUi.Pages.DetailsPage.Models
{
    public class DetailsPageDataHistroyColumnModel : DetailsPageDataHistoryValueModel
    {
        public List<DetailsPageDataHistoryValueModel> ColumnValues { get; set; }
    }
}
