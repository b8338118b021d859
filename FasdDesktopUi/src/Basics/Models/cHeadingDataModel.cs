/*
 * Describes one case heading: its text, information class, online state and the identity entries
 * that belong to it.
 */
using LORDALIX.FASD.Base;
using System.Collections.Generic;
using static LORDALIX.FASD.Base.cF4sdIdentityEntry;

namespace FasdDesktopUi.Basics.Models {
    public class cHeadingDataModel {
        public string HeadingText { get; set; }
        public enumFasdInformationClass InformationClass { get; set; }
        public bool IsOnline { get; set; }
        public List<cF4sdIdentityEntry> Identities { get; set; }
    }
}
