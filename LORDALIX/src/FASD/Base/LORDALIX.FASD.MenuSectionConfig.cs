/*
 * Loads the menu-section configuration through the shared base loading, then builds a dictionary
 * of menu sections from the Sections element. Sections are keyed by TechName and checked one by
 * one. For a repeated key only the first section is kept, and the parser is advanced for each item
 * whether or not it was accepted.
 */
using LORDALIX.Logging;
using LORDALIX.XML;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace LORDALIX.FASD.Base
{
	public class cFasdMenuSectionConfiguration : cFasdBaseConfig
	{
		const string constFileNameFasdConfig = "F4SD-MenuSection-Configuration.xml";
		const string constFileNameFasdConfigSchema = "F4SD-MenuSection-Configuration.xsd";
		const string constConfigRootElement = "F4SD-MenuSection-Configuration";

		public cFasdMenuSections Sections { get; set; }

		public cFasdMenuSectionConfiguration() : base(constFileNameFasdConfig, constFileNameFasdConfigSchema, constConfigRootElement)
		{
		}

		/// <summary>
		/// Fails the load only when the Sections container is invalid; single bad sections are just
		/// skipped.
		/// </summary>
		public override bool InstantiateProperties(XmlElement RootElement, cXmlParser Parser)
		{
			var menuSections = new cFasdMenuSections(RootElement, Parser);
			if (!menuSections.IsValid)
				return false;
			this.Sections = menuSections;
			return true;
		}

	}

	public class cFasdMenuSections : IConfigNodeValidation
	{
		public bool IsValid { get; private set; }

		/// <summary>
		/// Keyed by each section's TechName.
		/// </summary>
		public Dictionary<string, cFasdMenuSection> MenuSections { get; set; }

		public cFasdMenuSections(XmlElement XNode, cXmlParser Parser) // No IsValid!
		{
			MethodBase method = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(method);

			IsValid = false;
			if (XNode == null)
				return;

			try
			{
				this.MenuSections = new Dictionary<string, cFasdMenuSection>();

				Parser.EnterElement("Sections");
				var xSectionsNode = XNode.SelectSingleNode("Sections");
				// A missing Sections element, or a node that is not an element, is an error and
				// leaves IsValid false.
				if ((xSectionsNode == null) || !(xSectionsNode is XmlElement))
				{
					string elementName = XNode.Name;
					Parser.AddMessage(XNode, "The <" + elementName + "> element contains no 'Sections' element.", LogLevels.logERROR);
					return;
				}

				var xSections = xSectionsNode.SelectNodes("Section");
				if (xSections != null)
				{
					Parser.EnterElement("Section");
					foreach (var xSectionNode in xSections)
					{
						var xSection = xSectionNode as XmlElement;
						if (xSection != null)
						{
							try
							{
								var section = new cFasdMenuSection(xSection, Parser);
								// Invalid sections and sections without a Name are dropped.
								if ((section == null) || !section.IsValid || (section.Name == null)) continue;
								// Duplicates are detected by TechName, and only the first section
								// with that key is stored.
								if (MenuSections.ContainsKey(section.TechName))
								{
									Parser.AddDuplicateName(xSection, section.TechName, Logging.LogLevels.logWARNING);
									continue;
								}
								this.MenuSections.Add(section.TechName, section);
							}
							catch (Exception ex)
							{
								cLogManager.LogException(ex, caller: ".ctor");
							}
							finally
							{
								Parser.SelectElementNext();
							}
						}
					}
					Parser.LeaveElement("Section");
					// Valid even when the Sections element has no accepted Section children.
					IsValid = true;
				}
				return;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, caller: ".ctor");
			}
			finally
			{
				Parser.LeaveElement("Sections");
				cLogManager.LogMethodEnd(method);
			}
		}
	}
}
