/*
 * Loads one of several XML configuration kinds and, for copy templates, parses the document into a
 * name-keyed template set. A configuration type picks a concrete subclass, whose LoadFromFile
 * finds the XML (a given string, a given folder, or a search of the user folder and the program
 * folders). It refreshes the user-folder copies of the XML and its schema, then opens the XML with
 * the schema and passes the root to the subclass's InstantiateProperties. The copy-template
 * classes nest from template set to template to per-format content, report problems through the
 * shared cXmlParser, and set IsValid only as their last step.
 */
using LORDALIX.Logging;
using LORDALIX.XML;
using MaterialIcons;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using static System.Net.Mime.MediaTypeNames;

namespace LORDALIX.FASD.Base
{
	/// <summary>
	/// Base for every configuration kind: subclasses only supply the three names through the
	/// constructor and implement InstantiateProperties, while loading, copying to the user folder
	/// and schema handling live here.
	/// </summary>
	public abstract class cFasdBaseConfig :IConfigNodeValidation
	{
		/// <summary>
		/// Bare file name, combined with a folder or a location type when the XML is searched for.
		/// </summary>
		public readonly string _fileNameConfig;
		private readonly string _fileNameConfigSchema;
		private readonly string _configRootElement;

		public cFasdBaseConfig(string fileNameConfig, string fileNameConfigSchema, string configRootElement)
		{
			this._fileNameConfig = fileNameConfig;
			this._fileNameConfigSchema = fileNameConfigSchema;
			this._configRootElement = configRootElement;
		}

		/// <summary>
		/// Maps each of the five handled configuration types to a new, not yet loaded instance; any
		/// other value falls through to null.
		/// </summary>
		public static cFasdBaseConfig CreateConfigByType(enumFasdConfigurationType configType)
		{
			switch(configType)
			{
				case enumFasdConfigurationType.commonIcons:
					return new cFasdIconConfiguration();
				case enumFasdConfigurationType.menuSections:
					return new cFasdMenuSectionConfiguration();
				case enumFasdConfigurationType.quickActions:
					return new cFasdQuickActionConfig();
				case enumFasdConfigurationType.copyTemplates:
					return new cFasdCopyTemplateConfiguration();
				case enumFasdConfigurationType.healthCard:
					return new cF4SDHealthCardConfig();
				// no default
			}

			return null;
		}

		/// <summary>
		/// Creates and loads a configuration in one call. The object is returned even when
		/// LoadFromFile failed, so callers must check IsValid; null comes back only for an unmapped
		/// type or an exception. Parser messages are appended to Messages only when the caller
		/// passed a list.
		/// </summary>
		public static cFasdBaseConfig GetConfigByType(enumFasdConfigurationType configType, string xmlContent = null, List<cXmlParserNodeMessage> Messages = null)
		{
			MethodBase method = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(method);

			try
			{
				cFasdBaseConfig baseConfig = CreateConfigByType(configType);
				if (baseConfig != null)
				{
					baseConfig.LoadFromFile(out var messages, xmlContent);
					if (messages != null && Messages != null)
					{
						Messages.AddRange(messages);
					}
					return baseConfig;
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex);
			}
			finally
			{
				cLogManager.LogMethodEnd(method);
			}
			return null;
		}

		/// <summary>
		/// False from the start of each LoadFromFile call until the whole load succeeds.
		/// </summary>
		public bool IsValid { get; set; }
		/// <summary>
		/// Path the parser actually read from; set only on a successful load.
		/// </summary>
		public string FilePath { get; private set; }

		/// <summary>
		/// Source precedence: xmlContent wins over Folder, and with neither the user folder and the
		/// program folders are searched. ParsingMessages is always non-null on return, but it is
		/// replaced by the parser's own list once a parser was created, even on failure.
		/// </summary>
		public bool LoadFromFile(out List<cXmlParserNodeMessage> ParsingMessages, string xmlContent = null, string Folder = null)
		{
			MethodBase method = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(method);

			IsValid = false;
			ParsingMessages = new List<cXmlParserNodeMessage>();
			try
			{
				List<cXmlFileLocation> locations;
				cXmlFileLocation locUserConfig = null;
				// An in-memory string skips the user-copy and search logic, because locUserConfig
				// stays null.
				if (xmlContent != null)
					locations = new List<cXmlFileLocation>() { new cXmlFileLocation() { LocationType = cXmlFileLocation.enumXmlLocationType.StringContent, StringContent = xmlContent } };
				else if (Folder != null)
					locations = new List<cXmlFileLocation>() { new cXmlFileLocation() { LocationType = cXmlFileLocation.enumXmlLocationType.FilePath, Location = Path.Combine(Folder, _fileNameConfig) } };
				else
				{
					// The user-folder location is listed first, followed by Config beside the
					// program and Config one level above it.
					locUserConfig = new cXmlFileLocation() { LocationType = cXmlFileLocation.enumXmlLocationType.LocalAppData, SubFolder = "", Location = _fileNameConfig };
					locations = new List<cXmlFileLocation>()
					{
						locUserConfig,// User-folder
						new cXmlFileLocation() { LocationType = cXmlFileLocation.enumXmlLocationType.ProgramFolder, SubFolder = "Config", Location =_fileNameConfig, ExecutingAssembly = Assembly.GetExecutingAssembly() }, // Folder of program-begin/ config
						new cXmlFileLocation() { LocationType = cXmlFileLocation.enumXmlLocationType.ProgramFolder, SubFolder = @"..\Config", Location =_fileNameConfig, ExecutingAssembly = Assembly.GetExecutingAssembly() },// Folder above of program-begin/ config
					};
				}

				// Only the search case keeps a user-folder copy up to date; the string and folder
				// cases never write files.
				if (locUserConfig != null)
				{
					// This first open passes no schema name, so the document is read only to
					// decide whether a user copy must be written.
					var configRoot = cXmlParser.OpenXmlDocument(locations.ToList(), out var pC, _configRootElement, null);

					// The non-short-circuit | makes DoXmlUpdates run on every loaded document,
					// even when the file already differs from the user copy. The document is saved
					// to the user path when it was read from elsewhere or when the subclass
					// reports that it changed it.
					if ((!string.IsNullOrEmpty(locUserConfig.FullPath)) && (configRoot != null) && ((pC.FilePath != locUserConfig.FullPath) | (DoXmlUpdates(configRoot))))
					{
						var xmlWriterSettings = new XmlWriterSettings()
						{
							OmitXmlDeclaration = false, // <?xml version="1.0" encoding="utf-8"?>
							Indent = true,
							IndentChars = "\t",
							NewLineHandling = NewLineHandling.Entitize,
							NewLineOnAttributes = false,
							Encoding = Encoding.UTF8
						};
						// The user folder may not exist yet on first run.
						Directory.CreateDirectory(Path.GetDirectoryName(locUserConfig.FullPath));
						using (var xmlWriter = XmlWriter.Create(locUserConfig.FullPath, xmlWriterSettings))
						{
							configRoot.OwnerDocument.Save(xmlWriter);
						}
					}
				}

				// Prepare Schema-File in UserFolder.
				var cLocationSchemaFile = new cXmlFileLocation() { LocationType = cXmlFileLocation.enumXmlLocationType.ProgramFolder, SubFolder = "Config", Location = _fileNameConfigSchema, ExecutingAssembly = Assembly.GetExecutingAssembly() };
				var FileSchemaSource = cLocationSchemaFile.GetFullPath(true);
				if (FileSchemaSource == null)// Folder above of program-begin/ config
				{
					FileSchemaSource = new cXmlFileLocation() { LocationType = cXmlFileLocation.enumXmlLocationType.ProgramFolder, SubFolder = @"..\Config", Location = _fileNameConfigSchema, ExecutingAssembly = Assembly.GetExecutingAssembly() }.GetFullPath(true);
				}
				if (FileSchemaSource != null)
				{
					var schemaDateSource = new FileInfo(FileSchemaSource).LastWriteTimeUtc;
					var FileSchemaTarget = new cXmlFileLocation() { LocationType = cXmlFileLocation.enumXmlLocationType.LocalAppData, SubFolder = "", Location = _fileNameConfigSchema }.GetFullPath(false);
					// A missing target keeps DateTime.MinValue, so any existing source counts as
					// newer and gets copied.
					var schemaDateTarget = DateTime.MinValue;
					if (File.Exists(FileSchemaTarget))
					{
						schemaDateTarget = new FileInfo(FileSchemaTarget).LastWriteTimeUtc;
					}
					// Copies only when the program-folder schema is strictly newer (UTC write
					// times), so an unchanged schema is not rewritten on every load.
					if (schemaDateSource > schemaDateTarget)
					{
						try
						{
							// Any exception from the copy is swallowed and loading continues.
							File.Copy(FileSchemaSource, FileSchemaTarget, true);
						}
						catch
						{
							;
						}
					}
				}

				cXmlParser linkParser = null;
				// Second open, this time with the schema name, over the same location list as
				// before.
				var xConfigRoot = cXmlParser.OpenXmlDocument(locations, out linkParser, _configRootElement, _fileNameConfigSchema);
				try
				{
					// An invalid parser result or a missing root makes the load fail before any
					// subclass parsing.
					if ((linkParser == null) || (!linkParser.IsValid) || (xConfigRoot == null))
						return false;

					// The subclass decides whether the parsed content is acceptable; returning
					// false leaves IsValid false and FilePath unchanged.
					if (!InstantiateProperties(xConfigRoot, linkParser))
						return false;

					FilePath = linkParser.FilePath;
					IsValid = true;
					return true;
				}
				catch (Exception ex)
				{
					cLogManager.LogException(ex);
				}
				finally
				{
					// Runs after the early returns as well, so failure messages still reach the
					// caller.
					if (linkParser != null)
						ParsingMessages = linkParser.LogMessages;
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex);
			}
			finally
			{
				cLogManager.LogMethodEnd(method);
			}
			return false;
		}

		/// <summary>
		/// Hook for subclasses to change the freshly read document; returning true forces the
		/// user-folder copy to be rewritten.
		/// </summary>
		public virtual bool DoXmlUpdates(XmlElement XmlRoot)
		{
			return false;
		}

		/// <summary>
		/// Builds the typed content from the validated root; returns false to make the whole load
		/// fail.
		/// </summary>
		public abstract bool InstantiateProperties(XmlElement RootElement, cXmlParser Parser);
	}

	/// <summary>
	/// Copy-template configuration, accepted only when the cCopyTemplates built from its root is
	/// valid.
	/// </summary>
	public class cFasdCopyTemplateConfiguration : cFasdBaseConfig
	{
		const string constFileNameFasdConfig = "F4SD-CopyTemplate-Configuration.xml";
		const string constFileNameFasdSchema = "F4SD-CopyTemplate-Configuration.xsd";
		const string constConfigRootElement = "F4SD-CopyTemplate-Configuration";

		public cCopyTemplates CopyTemplates { get; set; }

		public cFasdCopyTemplateConfiguration() : base(constFileNameFasdConfig, constFileNameFasdSchema, constConfigRootElement)
		{
		}
		public override bool InstantiateProperties(XmlElement RootElement, cXmlParser Parser)
		{
			var copyTemplates = new cCopyTemplates(RootElement, Parser);
			if (!copyTemplates.IsValid)
				return false;
			this.CopyTemplates = copyTemplates;
			return true;
		}
	}

	/// <summary>
	/// Name-keyed set of copy templates read from the single CopyTemplates child, plus the template
	/// used by default.
	/// </summary>
	public class cCopyTemplates : IConfigNodeValidation
	{
		public bool IsValid { get; set; }

		public Dictionary<string, cCopyTemplate> CopyTemplates { get; set; }

		public cCopyTemplate DefaultTemplate { get; set; }

		/// <summary>
		/// A null XNode leaves IsValid false and CopyTemplates null.
		/// </summary>
		public cCopyTemplates(XmlElement XNode, cXmlParser Parser) // No IsValid!
		{
			MethodBase method = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(method);
			if (XNode == null)
				return;
			try
			{
				Parser.EnterElement("CopyTemplates");
				var xCopyTemplateNodes = XNode.SelectSingleNode("CopyTemplates") as XmlElement;
				// A missing CopyTemplates element is an error and leaves IsValid false.
				if (xCopyTemplateNodes == null)
				{
					string elementName = XNode.Name;
					Parser.AddMessage(XNode, "The <" + elementName + "> element contains no 'CopyTemplates' element.", LogLevels.logERROR);
					return;
				}

				this.CopyTemplates = new Dictionary<string, cCopyTemplate>();

				var xCopyTemplates = xCopyTemplateNodes.SelectNodes("CopyTemplate");
				Parser.EnterElement("CopyTemplate");
				foreach (var xCopyTemplateNode in xCopyTemplates)
				{
					var xCopyTemplate = xCopyTemplateNode as XmlElement;
					if (xCopyTemplate == null) continue;
					try
					{
						var copyTemplate = new cCopyTemplate(xCopyTemplate, Parser);
						// Invalid or unnamed templates are dropped silently; their own
						// constructors have already reported why.
						if ((copyTemplate == null) || !copyTemplate.IsValid || (copyTemplate.Name == null)) continue;
						// For a repeated name the first template is kept and the later one only
						// produces a warning.
						if (CopyTemplates.ContainsKey(copyTemplate.Name))
							Parser.AddDuplicateName(xCopyTemplate, copyTemplate.Name, Logging.LogLevels.logWARNING);
						else
							this.CopyTemplates.Add(copyTemplate.Name, copyTemplate);
					}
					catch (Exception ex)
					{
						cLogManager.LogException(ex, caller: ".ctor");
					}
					// Called once per loop item, including items that were skipped by continue or
					// threw an exception.
					Parser.SelectElementNext();
				}

				// Process Default
				string defaultName = cXmlParser.GetStringFromXmlAttribute(xCopyTemplateNodes, "Default");
				// Example: Default="Mail" with no template named Mail gives a warning, and
				// DefaultTemplate becomes the first template the dictionary yields, or null when
				// none was accepted.
				if (defaultName != null && CopyTemplates.ContainsKey(defaultName))
					DefaultTemplate = CopyTemplates[defaultName];
				else
				{
					Parser.AddInvalidAttribute(xCopyTemplateNodes, null, "Default", LogLevels.logWARNING);
					DefaultTemplate = CopyTemplates.Values.FirstOrDefault();
				}
				Parser.LeaveElement("CopyTemplate");

				// Reached even with zero templates, so a valid set can be empty.
				IsValid = true;
				return;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, caller: ".ctor");
			}
			finally
			{
				Parser.LeaveElement("CopyTemplates");
				cLogManager.LogMethodEnd(method);
			}
		}
	}

	/// <summary>
	/// One copy template, whose name, section and base validity come from cFasdBaseConfigMenuItem;
	/// it adds section lists, an icon and per-format content.
	/// </summary>
	public class cCopyTemplate : cFasdBaseConfigMenuItem
	{
		public bool HiddenInTicketDialog { get; set; } = false;

		public List<string> Sections { get; set; } = new List<string>(); // Section where this item belongs to.

		/// <summary>
		/// Fallback icon kept whenever no valid Icon element is present.
		/// </summary>
		public cFasdIcon Icon { get; set; } = new cFasdIcon() { IconType = enumIconType.intern, Name = "none" };

		public Dictionary<enumCopyContentFormat, cCopyContent> CopyContentList { get; set; }

		public cCopyTemplate(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
		{
			MethodBase method = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(method);

			// A failure in the base constructor ends parsing here. IsValid is then reset so that
			// only a full pass through this constructor sets it again.
			if (!IsValid)
				return;
			IsValid = false;

			try
			{
				// The single section from the base comes first, followed by the text of each
				// Section child element; empty texts are skipped.
				if (Section != null)
					Sections.Add(Section);
				var sectionList = XNode.SelectNodes("Section");
				if (sectionList.Count > 0)
				{
					Parser.EnterElement("Section");
					foreach (var sectionNode in sectionList)
					{
						try
						{
							var section = sectionNode as XmlElement;
							if (section == null) continue;
							string sectionText = cXmlParser.GetInnerTextFromXmlElement(section);
							if (!string.IsNullOrEmpty(sectionText))
								Sections.Add(sectionText);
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
					Parser.LeaveElement("Section");
				}

				// Read as an attribute of the template element itself.
				HiddenInTicketDialog = cXmlParser.GetBoolFromXmlAttribute(XNode, "HiddenInTicketDialog");

				var XiconNode = XNode.SelectSingleNode("Icon");
				if (XiconNode != null)
				{
					var XIcon = XiconNode as XmlElement;
					if (XIcon != null)
					{
						// An invalid icon is only reported by cFasdIcon, and the default icon
						// stays in place.
						cFasdIcon icon = new cFasdIcon(XIcon, Parser, cFasdIcon.IsIconValidValidation);
						if ((icon != null) && icon.IsValid)
							Icon = icon;
					}
				}

				CopyContentList = new Dictionary<enumCopyContentFormat, cCopyContent>();

				Parser.EnterElement("CopyContent");
				foreach (var XCopyContentnode in XNode.SelectNodes("CopyContent"))
				{
					var XCopyContent = XCopyContentnode as XmlElement;
					if (XCopyContent != null)
					{
						var CopyContent = new cCopyContent(XCopyContent, Parser);
						if (CopyContent.IsValid)
						{
							// Keyed by format, so at most one content per format; a second one
							// with the same format is warned about and dropped.
							if (CopyContentList.ContainsKey(CopyContent.Format))
								Parser.AddDuplicateName(XCopyContent, CopyContent.Format.ToString(), LogLevels.logWARNING);
							else
								CopyContentList.Add(CopyContent.Format, CopyContent);
						}
					}
					Parser.SelectElementNext();
				}

				// Must be last calls.
				IsValid = true;
				return;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, caller: ".ctor");
			}
			finally
			{
				Parser.LeaveElement("CopyContent");
				cLogManager.LogMethodEnd(method);
			}
		}
	}

	/// <summary>
	/// Text of one template in one format.
	/// </summary>
	public class cCopyContent : IConfigNodeValidation
	{
		public bool IsValid { get; set; }

		public enumCopyContentFormat Format { get; set; }

		public string Content { get; set; }

		public cCopyContent(XmlElement XNode, cXmlParser Parser)
		{
			MethodBase method = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(method);

			IsValid = false;

			if (XNode == null)
				return;

			try
			{
				// A missing or unrecognised Format attribute yields Unknown, which marks the
				// content invalid with a warning.
				Format = cXmlParser.GetEnumFromAttribute<enumCopyContentFormat>(XNode, "Format", enumCopyContentFormat.Unknown);
				if (Format == enumCopyContentFormat.Unknown)
				{
					Parser.AddMessage(XNode, "The <CopyContent> element has no valid 'Format' attribute.", LogLevels.logWARNING);
					return;
				}

				// InnerText joins the text of all descendant nodes, so markup inside the element
				// is flattened to plain text.
				Content = XNode.InnerText;

				// Must be last calls.
				IsValid = true;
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
}
