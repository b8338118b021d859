/*
 * Contract pairing a settable list of mandatory field names with two read-only XML name strings.
 */
using System.Collections.Generic;

namespace LORDALIX.Configuration
{
#region Interface

    public interface iConfigRegClass
    {
        List<string> MandatoryFields { get; set; }
        string XmlPropertyElement { get; }
        string XmlPropertySubItem { get; }
    }

#endregion
}
