/*
 * Extends the shared history value with an optional presentation style, which is null when unset,
 * and nested lists of detail strings.
 */
using System.Collections.Generic;
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Basics.Models;

namespace FasdDesktopUi.Pages.DetailsPage.Models
{
    public class DetailsPageDataHistoryValueModel : cDataHistoryValueModel
    {
        public enumHistoryTitleType? PresentationStyle { get; set; }
        public List<List<string>> DetailedData { get; set; }
    }
}
