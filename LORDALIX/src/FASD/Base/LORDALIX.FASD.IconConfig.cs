/*
 * Loads the icon configuration and parses icon references. cFasdIconConfiguration uses the shared
 * base loading and builds cFasdIconDefinitions from the root. That class collects named
 * image-based icon definitions, each holding any number of sized, base64-decoded images. cFasdIcon
 * is a separate lightweight icon reference used by other configuration items. It is built from an
 * enum value or from an Icon element, which is checked through a caller-supplied delegate such as
 * IsIconValidValidation.
 */
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using LORDALIX.XML;
using MaterialIcons;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Xml;
using static System.Net.Mime.MediaTypeNames;

namespace LORDALIX.FASD.Base
{
	public class cFasdIconConfiguration : cFasdBaseConfig
	{
		const string constFileNameFasdConfig = "F4SD-Icon-Configuration.xml";
		const string constFileNameFasdConfigSchema = "F4SD-Icon-Configuration.xsd";
		const string constConfigRootElement = "F4SD-Icon-Configuration";

		public cFasdIconDefinitions IconDefinitions { get; set; }

		public cFasdIconConfiguration() : base(constFileNameFasdConfig, constFileNameFasdConfigSchema, constConfigRootElement)
		{
		}

		/// <summary>
		/// The load fails only when the IconDefinitions container itself is invalid; single bad
		/// definitions are skipped.
		/// </summary>
		public override bool InstantiateProperties(XmlElement RootElement, cXmlParser Parser)
		{
			var iconDefinitions = new cFasdIconDefinitions(RootElement, Parser);
			if (!iconDefinitions.IsValid)
				return false;
			this.IconDefinitions = iconDefinitions;
			return true;
		}
	}

	public class cFasdIconDefinitions : IConfigNodeValidation
	{
		public bool IsValid { get; set; }

		/// <summary>
		/// Keyed by definition name; for duplicates the first definition wins.
		/// </summary>
		public Dictionary<string, cFasdIconDefinitionImage> IconDefinitionsImage { get; set; }

		public cFasdIconDefinitions(XmlElement XNode, cXmlParser Parser)
		{
			MethodBase method = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(method);

			IsValid = false;
			if (XNode == null)
				return;

			try
			{
				// Created before the container check, so even a failed parse leaves an empty
				// dictionary rather than null.
				this.IconDefinitionsImage = new Dictionary<string, cFasdIconDefinitionImage>();

				Parser.EnterElement("IconDefinitions");
				var xIconDefinitionsNode = XNode.SelectSingleNode("IconDefinitions");
				// A missing IconDefinitions element, or a node that is not an element, is an error
				// and leaves IsValid false.
				if ((xIconDefinitionsNode == null) || !(xIconDefinitionsNode is XmlElement))
				{
					string elementName = XNode.Name;
					Parser.AddMessage(XNode, "The <" + elementName + "> element contains no 'IconDefinitions' element.", LogLevels.logERROR);
					return;
				}
				var xIconDefinitions = xIconDefinitionsNode.SelectNodes("IconDefinition-Image");
				if (xIconDefinitions != null)
				{
					Parser.EnterElement("IconDefinition-Image");
					foreach (var xIconDefinitionNode in xIconDefinitions)
					{
						var xIconDefinition = xIconDefinitionNode as XmlElement;
						if (xIconDefinition != null)
						{
							try
							{
								var iconDefinitionImage = new cFasdIconDefinitionImage(xIconDefinition, Parser);
								// Null, invalid or unnamed definitions are dropped; the finally
								// below still advances the parser.
								if ((iconDefinitionImage == null) || !iconDefinitionImage.IsValid || (iconDefinitionImage.Name == null))
									continue;
								if (IconDefinitionsImage.ContainsKey(iconDefinitionImage.Name))
								{
									Parser.AddDuplicateName(xIconDefinition, iconDefinitionImage.Name, LogLevels.logWARNING);
									continue;
								}
								this.IconDefinitionsImage.Add(iconDefinitionImage.Name, iconDefinitionImage);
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
					Parser.LeaveElement("IconDefinition-Image");
					// Valid even when no IconDefinition-Image element was accepted.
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
				Parser.LeaveElement("IconDefinitions");
				cLogManager.LogMethodEnd(method);
			}
		}

	}

	/// <summary>
	/// Reference to one icon by type and name; the parameterless form is used for defaults set in
	/// code.
	/// </summary>
	public class cFasdIcon : IConfigNodeValidation
	{
		public bool IsValid { get; set; }

		public enumIconType IconType { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// Checks whether a name exists for an icon type; supplied by the caller so that each
		/// context can choose its own rules.
		/// </summary>
		public delegate bool IsValidIcon(enumIconType IconType, string Name);

		public cFasdIcon()
		{
		}

		public cFasdIcon(enumInternIcon internIcon)
		{
			IconType = enumIconType.intern;
			Name = internIcon.ToString();
		}

		public cFasdIcon(MaterialIconType materialIcon)
		{
			IconType = enumIconType.material;
			Name = materialIcon.ToString();
		}

		public cFasdIcon(XmlElement XNode, cXmlParser Parser, IsValidIcon IconValidation) // No IsValid!
		{
			MethodBase method = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(method);

			IsValid = false;
			if (XNode == null)
				return;
			try
			{
				Parser.EnterElement("Icon");
				// A missing or empty Name is an error and stops parsing before the type is read.
				Name = cXmlParser.GetStringFromXmlAttribute(XNode, "Name");
				if (string.IsNullOrEmpty(Name))
				{
					Parser.AddInvalidName(XNode, LogLevels.logERROR);
					return;
				}
				// Defaults to intern when the IconType attribute is absent.
				IconType = cXmlParser.GetEnumFromAttribute<enumIconType>(XNode, "IconType", enumIconType.intern);

				// A name the validator rejects only produces a warning, but it still leaves
				// IsValid false.
				if (IconValidation(IconType, Name))
					IsValid = true;
				else
					Parser.AddMessage(XNode, $"'{Name}' is no valid icon for icontype {IconType}.", LogLevels.logWARNING);
				return;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, caller: ".ctor");
			}
			finally
			{
				Parser.LeaveElement("Icon");
				cLogManager.LogMethodEnd(method);
			}
		}

		/// <summary>
		/// intern and material names must parse as their enums. byImage is accepted unchecked, and
		/// any other type is rejected.
		/// </summary>
		public static bool IsIconValidValidation(enumIconType IconType, string Name)
		{
			bool bResult = false;

			switch (IconType)
			{
				case enumIconType.intern:
					if (Enum.TryParse(Name, out enumInternIcon i))
						bResult = true;
					break;
				case enumIconType.material:
					if (Enum.TryParse(Name, out MaterialIconType m))
						bResult = true;
					break;
				case enumIconType.byImage:
					bResult = true; // Must be validated later.
					break;
			}

			return bResult;
		}
	}


	public class cFasdIconDefinitionImage : IConfigNodeNamed, IConfigNodeValidation
	{
		public bool IsValid { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// Set only when the Description attributes include an EN entry; otherwise it stays null.
		/// </summary>
		public string Description { get; set; } // Descriptions['EN'] by alias

		public cMultiLanguageDictionary Descriptions { get; set; } = new cMultiLanguageDictionary();

		public List<cFasdIconImage> IconImages { get; set; } = new List<cFasdIconImage>();

		public cFasdIconDefinitionImage(XmlElement XNode, cXmlParser Parser)
		{
			MethodBase method = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(method);

			try
			{
				IsValid = false;
				Name = cXmlParser.GetStringFromXmlAttribute(XNode, "Name");
				if (string.IsNullOrEmpty(Name))
				{
					Parser.AddInvalidName(XNode, LogLevels.logERROR);
					return;
				}
				// Fills the language dictionary from the element's Description attributes.
				Descriptions.LoadFromXmlAttributeList(XNode, "Description");
				if (Descriptions.ContainsKey("EN"))
					Description = Descriptions["EN"];

				var iconImages = XNode.SelectNodes("IconImage");
				if ((iconImages != null) && (iconImages.Count > 0))
				{
					Parser.EnterElement("IconImage");
					foreach (var node in iconImages)
					{
						try
						{
							var xIconImageNode = node as XmlElement;
							if (xIconImageNode == null)
								continue;
							var iconImage = new cFasdIconImage(xIconImageNode, Parser);
							// Invalid images are dropped, and their constructor has already logged
							// the reason.
							if ((iconImage == null) || !iconImage.IsValid)
								continue;
							// Duplicate names allowed here (there can be different sizes or alikes) ...

							IconImages.Add(iconImage);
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
					Parser.LeaveElement("IconImage");
				}
				// No vaildation possible.
				IsValid = true;
				return;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, caller: ".ctor");
			}
			finally
			{
				cLogManager.LogMethodEnd(method);
			}
		}
	}

	/// <summary>
	/// One image of an icon definition, with its declared size and decoded bytes.
	/// </summary>
	public class cFasdIconImage : IConfigNodeValidation
	{
		public bool IsValid { get; set; }

		public int SizeX { get; set; }

		public int SizeY { get; set; }

		public byte[] ImageContent { get; set; }

		/// <summary>
		/// Logs no method begin or end, unlike the other parsing constructors.
		/// </summary>
		public cFasdIconImage(XmlElement XNode, cXmlParser Parser)
		{
			try
			{
				IsValid = false;
				if (XNode == null)
					return;

				// -1 marks a missing or unreadable size. Example: SizeX="16" with no SizeY gives
				// SizeY -1, so the image is rejected with an error.
				SizeX = cXmlParser.GetIntegerFromXmlAttribute(XNode, "SizeX", -1);
				SizeY = cXmlParser.GetIntegerFromXmlAttribute(XNode, "SizeY", -1);
				if ((SizeX == -1) || (SizeY == -1))
				{
					Parser.AddInvalidAttribute(XNode, null, "SizeX/SizeY", LogLevels.logERROR);
					return;
				}
				string InnerText = cXmlParser.GetInnerTextFromXmlElement(XNode);
				// Text that is not valid base64 makes FromBase64String throw; the catch logs it
				// and IsValid stays false.
				ImageContent = Convert.FromBase64String(InnerText);
				IsValid = true;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex);
			}

		}

	}
}
