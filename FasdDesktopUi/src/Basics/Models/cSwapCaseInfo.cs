/*
 * Pairs the selected case's information class with a list of case headings.
 */
using LORDALIX.FASD.Base;
using System.Collections.Generic;

namespace FasdDesktopUi.Basics.Models {
    public class cSwapCaseInfo {
        public enumFasdInformationClass SelectedCaseInformationClass { get; set; }
        public List<cHeadingDataModel> HeadingDatas { get; set; }
    }
}
