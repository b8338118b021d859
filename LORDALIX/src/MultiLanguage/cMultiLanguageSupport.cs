using LORDALIX.Logging;
using LORDALIX.XML;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Newtonsoft.Json;

namespace LORDALIX.MultiLanguage
{
    /// <summary>
    /// Method to include classes that are multi language capable
    /// </summary>
    /// 

    public static class cMultiLanguageSupport
    {
        //Klasse: cMultiLanguageSupport
        //<description>
        //Die Klasse liefert die Multi-Language-Unterstützung. Es wird immer die 
        //angegebene Sprache genutzt. Diese wird in den oben genannten XML-Dateien
        //hinterlegt.
        //</description>

        ///<summary>
        /// Dateiname mit allen Sprachen (Metadaten): 
        ///</summary>
        public const string constMultiLanguageFile1 = "LanguageDefinitions.xml";

        ///<summary>
        /// Default: [Common].config\Config\LanguageStrings.xml
        ///</summary>
        public const string constMultiLanguageFile2 = "LanguageStrings.xml";

        ///<summary>
        /// Standard Sprache Englisch
        ///</summary>
        public const string constDefaultLanguage = "EN";

        /// <summary>
        /// Substitution for given language definition
        /// </summary>
        private static readonly Dictionary<string, string> LanguageSubstitution = new Dictionary<string, string>();

        /// <summary>
        /// Substitution for given language definition
        /// </summary>
        private static readonly Dictionary<string, string> LanguageSubstitutionInitial = new Dictionary<string, string>();

        ///<summary>
        ///Contains all items for the current language.
        ///</summary>
        private static Dictionary<string, string> dicCurrent;

        ///<summary>
        ///Contains all items for the default language.
        ///(Used when item is not available for current language.)    
        ///</summary>
        private static Dictionary<string, string> dicDefault;

        ///<summary>
        ///Contains multilanguage support informations and can contain dictionaries with all languages for every item.
        ///</summary>
        private static readonly Dictionary<string, Dictionary<string, string>> dicLanguage = new Dictionary<string, Dictionary<string, string>>();

        ///<summary>
        /// "Backup" from XML after loading -> clone will be loaded from default then 
        ///</summary>
        private static readonly Dictionary<string, Dictionary<string, string>> dicLanguageInitial = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Private language capsule
        /// </summary>
        private static string privCurrentLanguage;

        /// <summary>
        /// OS default language
        /// </summary>
        /// <returns></returns>
        public static string GetOsDefault()
        {
            // Get OS language
            return GetSupportedLanguage(CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
        }

        /// <summary>
        /// Current active language
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                return privCurrentLanguage;
            }
            set
            {
                SetCurrentLanguage(value);
            }
        }
        static readonly Dictionary<string, Image> Icons = new Dictionary<string, Image>();

        /// <summary>
        /// Get Image for language
        /// </summary>
        /// <param name="Lang"></param>
        /// <returns></returns>
        public static Image GetImage(string Lang)
        {
            Image val;
            if (Icons.TryGetValue(Lang.ToUpper(), out val))
                return val;
            return null;
        }

        /// <summary>
        /// Get supported language
        /// </summary>
        /// <param name="Lang">Language string</param>
        /// <returns></returns>
        private static string GetSupportedLanguage(string Lang)
        {
            if (string.IsNullOrEmpty(Lang))
            {
                // Get OS language
                Lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToUpper();
            }
            else
            {
                Lang = Lang.ToUpper();
            }

            // Some substitution, some languages might not be supported
            if (LanguageSubstitution.ContainsKey(Lang))
                Lang = LanguageSubstitution[Lang];

            if (!dicLanguage.ContainsKey(Lang))
                Lang = constDefaultLanguage;
            return Lang;
        }

        /// <summary>
        /// Set language to work with
        /// </summary>
        /// <param name="Lang">Language to work with overrules windows default language?</param>
        private static void SetCurrentLanguage(string Lang)
        {
            //Set the global variable for the language
            privCurrentLanguage = GetSupportedLanguage(Lang);
            //Set dicCurrent variable to the values for the current language
            if (dicLanguage.ContainsKey(privCurrentLanguage))
                dicCurrent = dicLanguage[privCurrentLanguage];
            else
                dicCurrent = new Dictionary<string, string>();
        }


        /// <summary>
        /// Constructor; Called when class is initialized first time
        /// </summary>
        static cMultiLanguageSupport()
        {
            try
            {
                // Anything is valid
                dicLanguageInitial.Add(constDefaultLanguage, new Dictionary<string, string>());
                var XNode = cXmlParser.OpenXmlDocument(
                        new List<cXmlFileLocation> {
                        new cXmlFileLocation { LocationType = cXmlFileLocation.enumXmlLocationType.LocalAppData, SubFolder = "", Location = constMultiLanguageFile1 },
                        new cXmlFileLocation { LocationType = cXmlFileLocation.enumXmlLocationType.ProgramFolder, SubFolder = "Config", Location = constMultiLanguageFile1 },
                        new cXmlFileLocation { LocationType = cXmlFileLocation.enumXmlLocationType.EmbeddedResource, Location = constMultiLanguageFile1 }
                        },
                        out cXmlParser xParser, "UILanguage", "LanguageDefinitions.xsd", LogLevels.Debug);
                if ((XNode == null) || (xParser == null) || (!xParser.IsValid))
                    return;
                LoadFromXml(XNode);
                LanguageSubstitutionInitial = LanguageSubstitution;
                dicLanguageInitial = dicLanguage;
                LanguageSubstitution = new Dictionary<string, string>();
                dicLanguage = new Dictionary<string, Dictionary<string, string>>();
                CloneFromInitial();
                SetCurrentLanguage(null);
            }
            catch { }
        }

        private static void CloneFromInitial()
        {
            LanguageSubstitution.Clear();
            foreach (var KV in LanguageSubstitutionInitial)
                LanguageSubstitution.Add(KV.Key, KV.Value);
            dicLanguage.Clear();
            foreach (var KV1 in dicLanguageInitial)
            {
                var xDic = new Dictionary<string, string>();
                dicLanguage.Add(KV1.Key, xDic);
                foreach (var KV in KV1.Value)
                    xDic.Add(KV.Key, KV.Value);
            }
        }

        /// <summary>
        /// Load definition from XML node
        /// </summary>
        /// <param name="XNode">XML node (UILanguage) to load</param>
        public static void LoadFromXml(XmlNode XNode)
        {//Method to load multi language support from a given XML node (UILanguage)
         //This method should only be used with lordalix validated XML nodes as we count on there correctness
            CloneFromInitial();
            foreach (var xIcon in Icons.Values)
                xIcon?.Dispose();
            Icons.Clear();
            foreach (XmlNode XNode1 in XNode.SelectNodes("UISubstitution"))
            {
                //Read language to substitute
                var Lang_To = XNode1.Attributes?.GetNamedItem("Lang")?.Value;
                if (string.IsNullOrWhiteSpace(Lang_To))
                    continue;
                //Read ','-splitted list of languages
                var Langs = XNode1.InnerText;
                if (string.IsNullOrWhiteSpace(Langs))
                    continue;
                foreach (var Lang_From in Langs.Split(','))
                {
                    LanguageSubstitution[Lang_From.Trim().ToUpper()] = Lang_To.Trim().ToUpper();
                }
            }
            foreach (XmlNode XNodeAll in XNode.SelectNodes("UIItem"))
            {//UIItem node
                var Name = XNodeAll?.Attributes?.GetNamedItem("Name")?.Value;
                if (string.IsNullOrWhiteSpace(Name))
                    continue;
                Name = Name.Trim().ToUpper();
                foreach (XmlNode XNode1 in XNodeAll.SelectNodes("Language"))
                {//Language node
                    var Lang = XNode1?.Attributes?.GetNamedItem("Lang")?.Value;
                    if (string.IsNullOrWhiteSpace(Lang))
                        continue;
                    Lang = Lang.Trim().ToUpper();
                    var Value = XNode1.InnerText;
                    Insert(Lang, Name, Value);
                }
            }
            if (dicLanguage.ContainsKey(constDefaultLanguage))
                dicDefault = dicLanguage[constDefaultLanguage];
            else if (dicLanguage.Count > 0)
                dicDefault = dicLanguage.Values.First();
            else
                dicDefault = new Dictionary<string, string>();
            SetCurrentLanguage(privCurrentLanguage);
            foreach (XmlNode XNode1 in XNode.SelectNodes("UIImage"))
            {
                var Lang = XNode1.Attributes.GetNamedItem("Lang")?.Value?.ToUpper();
                if (string.IsNullOrEmpty(Lang))
                    continue;
                var encoded = XNode1.InnerText;
                if (string.IsNullOrEmpty(encoded))
                    continue;
                try
                {
                    using (MemoryStream xStream = new MemoryStream(Convert.FromBase64String(encoded)))
                    using (var xSrc = Image.FromStream(xStream))
                    {
                        var xImg = new Bitmap(xSrc);
                        if (!Icons.ContainsKey(Lang))
                            Icons.Add(Lang, xImg);
                        else
                            xImg.Dispose();
                    }

                }
                catch { }
            }
        }

        /// <summary>
        /// Internal insert value into one of the dics.
        /// </summary>
        /// <param name="Lang">Name of language</param>
        /// <param name="Name">Parameter name</param>
        /// <param name="Value">Parameter value</param>
        private static void Insert(string Lang, string Name, string Value)
        {
            if (!dicLanguage.TryGetValue(Lang, out var d))
            {
                d = new Dictionary<string, string>();
                dicLanguage.Add(Lang, d);
            }
            d[Name] = Value;
        }

        /// <summary>
        /// Get text for current user language
        /// </summary>
        /// <param name="Name">Name</param>
        /// <param name="Default">Return in case of an error.</param>
        /// <returns></returns>
        public static string GetItem(string Name, string Default = null)
        {
            if (Name == null)
                return null;

            if (dicCurrent == null)
                return Name;

            var NameUpper = Name.ToUpper();
            if (dicCurrent.ContainsKey(NameUpper))
                return dicCurrent[NameUpper];

            if (dicDefault.ContainsKey(NameUpper))
                return dicDefault[NameUpper];

            if (Default != null)
                return Default;
            return Name;
        }

        /// <summary>
        /// Get list of supported languages
        /// </summary>
        /// <returns>List of language codes</returns>
        public static List<string> GetSupportedLanguages()
        {
            var List = dicLanguage.Keys.ToList();
            List.Sort();
            return List;
        }
    }

    /// <summary>
    /// Helper dictionary to read dictionary from group of fields following a convention.
    /// </summary>
    public class cMultiLanguageDictionary : Dictionary<string, string>
    {
        public cMultiLanguageDictionary() { }
        public cMultiLanguageDictionary(IDictionary<string, string> Values) : base(Values) { }

        /// <summary>
        /// Load Language attributes from element
        /// 
        /// Format:
        /// AttributeName_STRING
        /// </summary>
        /// <param name="XNode">Element to get attributes from</param>
        /// <param name="AttributeName">Base Name</param>
        public void LoadFromXmlAttributeList(XmlNode XNode, string AttributeName = "Name")
        {
            Clear();
            for (int i = 0; i < XNode.Attributes.Count; i++)
            {
                var xAtt = XNode.Attributes.Item(i);
                if (xAtt.Name.StartsWith(AttributeName))
                {
                    var Name = xAtt.Name.Remove(0, AttributeName.Length).ToUpper();
                    if (Name.StartsWith("_"))
                        Name = Name.Remove(0, 1);
                    else if (Name == "")
                        Name = "EN";
                    else
                        Name = null;
                    if (Name != null)
                        if (!ContainsKey(Name))
                            Add(Name, xAtt.Value);
                }
            }
            // And also from nodes
            LoadFromXmlElementList(XNode, AttributeName, InnerText: false, Clear: false);
        }

        /// <summary>
        /// Loading from
        /// 
        ///     &lt;ElementName Lang="XY"&gt;
        ///     
        /// </summary>
        /// <param name="XNode">Element containing elements with languages</param>
        /// <param name="ElementName">Sub Element Name</param>
        /// <param name="InnerText">If true, we use inner text, if only one language found and not attrribute defined</param>
        public void LoadFromXmlElementList(XmlNode XNode, string ElementName, bool InnerText = false, bool Clear = true)
        {
            if (Clear)
                this.Clear();
            // Get base form Empty tag
            var s = XNode.Attributes.GetNamedItem(ElementName)?.Value ?? null;
            if ((s != null) && (!ContainsKey("EN")))
                Add("EN", s);
            var xNL = XNode.SelectNodes(ElementName);
            // Nothing found, go on or return
            if (xNL.Count == 0)
            {
                if (InnerText)
                    if ((!string.IsNullOrEmpty(XNode.InnerText)))
                        if (!ContainsKey("EN"))
                            Add("EN", XNode.InnerText);
                return;
            }
            foreach (XmlNode XNode1 in xNL)
            {
                var Lang = XNode1.Attributes.GetNamedItem("Lang")?.Value.ToUpper() ?? "EN";
                if (!ContainsKey(Lang))
                    Add(Lang, XNode1.InnerText);
            }
        }

        /// <summary>
        /// Get Value for Language or Default
        /// </summary>
        /// <param name="Lang"></param>
        /// <returns></returns>
        public string GetValue(string Lang = null, string Default = "")
        {
            if (Lang == null)
                Lang = cMultiLanguageSupport.CurrentLanguage;
            if ((Lang != null) && ContainsKey(Lang))
                return this[Lang];
            if (ContainsKey("EN"))
                return this["EN"];
            foreach (var e in Values)
                return e;
            return Default;
        }
    }


}
