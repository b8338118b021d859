/*
 * Holds the cockpit's XML-based configuration sections for icons, menu sections, quick actions,
 * copy templates and health cards, plus a translation dictionary keyed by string. A static
 * Instance field gives shared access, and Translations starts empty so lookups need no null check.
 */
using LORDALIX.XML;
using System.Collections.Generic;

namespace LORDALIX.FASD.Base
{
    public class cF4SDCockpitXmlConfig : ITranslationConfigNode
    {
        public static cF4SDCockpitXmlConfig Instance;
        public Dictionary<string, ITranslatorObject> Translations { get; set; } = new Dictionary<string, ITranslatorObject>();

        public IXmlNode ParentNode { get; }
        public cFasdIconConfiguration IconConfig { get; set; }
        public cFasdMenuSectionConfiguration MenuSectionConfig { get; set; }
        public cFasdQuickActionConfig QuickActionConfig { get; set; }
        public cFasdCopyTemplateConfiguration CopyTemplateConfig { get; set; }
        public cF4SDHealthCardConfig HealthCardConfig { get; set; }
    }
}
