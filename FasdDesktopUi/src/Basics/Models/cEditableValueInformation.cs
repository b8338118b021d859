/*
 * Describes a value the user may edit. The base holds an id, a description, the current value and
 * its database address. One kind chooses from value and label pairs, the other takes free text.
 */
using System;
using System.Collections.Generic;

using LORDALIX.FASD.Base;


namespace FasdDesktopUi.Basics.Models
{
    public abstract class cEditableValueInformationBase
    {
        public Guid Id { get; set; } = default;

        public string Description { get; set; }

        public object CurrentValue { get; set; }

        public cValueAddress DatabaseInfo { get; set; }

    }

    public class cEditValueInformationSelection : cEditableValueInformationBase
    {
        public List<KeyValuePair<object, string>> SelectionValues { get; set; }
    }

    public class cEditValueInformationText : cEditableValueInformationBase
    {

    }
}
