/*
 * Groups hotkey entries under one category, whose name is kept per language in a multi-language
 * dictionary.
 */
using System.Collections.Generic;
using LORDALIX.MultiLanguage;

namespace FasdDesktopUi.Basics.Models
{
    public class cHotKeyCategoryInformation
    {
        public cMultiLanguageDictionary Names { get; set; } = new cMultiLanguageDictionary();
        public List<cHotKeyInformation> HotKeyInformation { get; set; }
    }
}
