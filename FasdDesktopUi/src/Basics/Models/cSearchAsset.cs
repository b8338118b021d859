/*
 * An asset found by a search: its name is kept under the info key "Asset" of the search result
 * relation, as the ticket data names it.
 */

namespace FasdDesktopUi.Basics.Models
{
    public class cSearchAsset
    {
        public string Asset { get; set; }
    }
}
