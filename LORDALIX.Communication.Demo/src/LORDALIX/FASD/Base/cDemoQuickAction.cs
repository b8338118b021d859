/*
 * Builds a demo quick action that reports the fixed type name "Demo" and only the technical
 * information class. An optional output object is stored as JSON text on the quick action's
 * revision.
 */
using System.Collections.Generic;

using LORDALIX.FASD.Base;
using LORDALIX.MultiLanguage;
using FasdCockpitBase.Models;
using Newtonsoft.Json;

namespace LORDALIX.FASD.Base
{
    public class cDemoQuickAction : cFasdQuickAction
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public cF4sdQuickActionRevision QuickActionRevision { get; set; }
        public Dictionary<int, cF4sdQuickActionMeasure> MeasureDisplayDefinitions { get; set; }
        /// <summary>
        /// Passes null for both base constructor arguments and sets the inherited members itself. A
        /// revision is kept only when QuickActionOutput is given. With output but no revision, a
        /// new revision is created. A revision passed without output is dropped, and
        /// QuickActionRevision stays null.
        /// </summary>
        public cDemoQuickAction(
            cFasdIcon Icon,
            string Name,
            cMultiLanguageDictionary Names,
            string Description = null,
            cF4sdQuickActionRevision.cOutput QuickActionOutput = null, 
            cF4sdQuickActionRevision QuickActionRevision = null,
            Dictionary<int, cF4sdQuickActionMeasure> MeasureDisplayDefinitions = null
            ) : base(null, null)
        {
            this.Name = Name;
            this.Names = Names;
            this.Description = Description;
            this.Icon = Icon;
            this.InformationClasses =
                new List<enumFasdInformationClass>() { enumFasdInformationClass.enumFasdInformationClass_Technical };



            if (QuickActionOutput != null)
            {
                if (QuickActionRevision == null)
                {
                    QuickActionRevision = new cF4sdQuickActionRevision();
                }

                this.QuickActionRevision = QuickActionRevision;
                // Serializes with default Json.NET settings and overwrites any OutputText the
                // passed revision already had.
                string output = JsonConvert.SerializeObject(QuickActionOutput);
                QuickActionRevision.OutputText = output;
            }

            this.MeasureDisplayDefinitions = MeasureDisplayDefinitions;
        }


        public override string GetTypeName()
        {
            return "Demo";
        }
    }

}
