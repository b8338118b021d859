/*
 * Turns menu configuration XML elements into objects. The abstract base reads the shared Section,
 * Name and Description attributes and their multi-language variants. The section class builds on
 * it and adds a required TechName and an icon. IsValid is true only when both constructors finish
 * their checks.
 */
using System;
using System.Reflection;
using System.Xml;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using LORDALIX.XML;

namespace LORDALIX.FASD.Base
{
	public abstract class cFasdBaseConfigMenuItem : IConfigNodeNamed, IConfigNodeValidation
	{
		public string Section { get; set; }
		public string Name { get; set; }
		public cMultiLanguageDictionary Names { get; set; } = new cMultiLanguageDictionary();
		public string Description { get; set; }
		public cMultiLanguageDictionary Descriptions { get; set; } = new cMultiLanguageDictionary();
		public cMultiLanguageDictionary AlternativeDescriptions { get; set; } = new cMultiLanguageDictionary();
		public bool IsValid { get; set; }

		public cFasdBaseConfigMenuItem(XmlElement XNode, cXmlParser Parser)
		{
			MethodBase CurrentMethod = System.Reflection.MethodInfo.GetCurrentMethod();
			cLogManager.LogMethodBegin(CurrentMethod);
			try
			{
				// Starts false, so a null node or any exception while reading leaves the item
				// invalid. Only reaching the end of the try marks it valid.
				IsValid = false;
				if (XNode == null)
				{
					return;
				}

				Section = cXmlParser.GetStringFromXmlAttribute(XNode, "Section");
				Name = cXmlParser.GetStringFromXmlAttribute(XNode, "Name");
				Names.LoadFromXmlAttributeList(XNode, "Name");

				Description = cXmlParser.GetStringFromXmlAttribute(XNode, "Description");
				Descriptions.LoadFromXmlAttributeList(XNode, "Description");
				AlternativeDescriptions.LoadFromXmlElementList(XNode, "AlternativeDescription");

				IsValid = true;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex);
			}
			finally
			{
				cLogManager.LogMethodEnd(CurrentMethod);
			}
		}
	}

	public class cFasdMenuSection : cFasdBaseConfigMenuItem
	{
		public string TechName { get; set; }
		public cFasdIcon Icon { get; set; }

		public cFasdMenuSection(XmlElement XNode, cXmlParser Parser)
			: base(XNode, Parser)
		{
			MethodBase CurrentMethod = System.Reflection.MethodInfo.GetCurrentMethod();
			cLogManager.LogMethodBegin(CurrentMethod);

			// If the base parse failed, the section stays invalid and nothing more is read.
			if (!IsValid)
			{
				return;
			}

			// Reset so that a missing TechName or an exception below leaves the section invalid.
			IsValid = false;

			try
			{
				TechName = cXmlParser.GetStringFromXmlAttribute(XNode, "TechName");
				if (string.IsNullOrEmpty(TechName))
				{
					// An empty or missing TechName is reported to the parser and the section stays
					// invalid. The finally block still logs the method end.
					Parser.AddInvalidAttribute(XNode, null, "TechName");
					return;
				}

				XmlNode IconXmlNode = XNode.SelectSingleNode("Icon");
				if (IconXmlNode != null)
				{
					if (IconXmlNode is XmlElement IconElement)
					{
						cFasdIcon CheckIcon = new cFasdIcon(IconElement, Parser, cFasdIcon.IsIconValidValidation);

						if (CheckIcon != null && CheckIcon.IsValid)
						{
							Icon = CheckIcon;
						}
						else
						{
							// An Icon child that fails validation falls back to the built-in bolt
							// icon and does not invalidate the section. The two branches below do
							// the same for a non-element node or a missing Icon child.
							Icon = new cFasdIcon(enumInternIcon.misc_functionBolt);
						}
					}
					else
					{
						Icon = new cFasdIcon(enumInternIcon.misc_functionBolt);
					}
				}
				else
				{
					Icon = new cFasdIcon(enumInternIcon.misc_functionBolt);
				}

				IsValid = true;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex);
			}
			finally
			{
				cLogManager.LogMethodEnd(CurrentMethod);
			}
		}
	}
}
