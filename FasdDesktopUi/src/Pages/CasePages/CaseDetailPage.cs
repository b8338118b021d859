/*
 * The case status ids that the timer reports with its case times (the database closes a case
 * with status id 5).
 */

namespace FasdDesktopUi.Pages.CasePages
{
    public static class CaseDetailPage
    {
        public static class Globals
        {
            public enum cF4SDCaseStatus
            {
                Working = 2,
                Pending = 3
            }
        }
    }
}
