/*
 * Reads the quick-action configuration and patches its XML in place. The constructor gives the
 * base class the configuration file, schema and root element names. InstantiateProperties reads
 * the root's translations and builds the quick-action set from the parsed root. DoXmlUpdates first
 * fills any missing Id, ExecutionType and ResultType attributes on a fixed list of known actions,
 * then gives a random Id to each remaining QuickAction- element that still has none. It reports
 * whether anything changed. Errors are logged and swallowed, so the result covers only the changes
 * made before a failure.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using LORDALIX.Logging;
using LORDALIX.XML;

namespace LORDALIX.FASD.Base
{
	public class cFasdQuickActionConfig : cFasdBaseConfig, ITranslationConfigNode, IXmlNode
	{
		private const string constFileNameFasdConfig = "F4SD-QuickAction-Configuration.xml";
		private const string constFileNameFasdSchema = "F4SD-QuickAction-Configuration.xsd";
		private const string constConfigRootElement = "F4SD-QuickAction-Configuration";

		public cFasdQuickActions F4SDQuickActions { get; set; }

		public Dictionary<string, ITranslatorObject> Translations { get; set; }

		public IXmlNode ParentNode { get; set; }

		public cFasdQuickActionConfig()
			: base(constFileNameFasdConfig, constFileNameFasdSchema, constConfigRootElement)
		{
		}

		public override bool InstantiateProperties(XmlElement RootElement, cXmlParser Parser)
		{
			// Translations are stored before the validity check, so this.Translations is set even
			// when the method then returns false.
			Dictionary<string, ITranslatorObject> Translations = cF4SDHealthCardConfig.GetTranslationsOfNode(RootElement, Parser, "Translations");
			this.Translations = Translations;

			cFasdQuickActions QuickActions = new cFasdQuickActions(RootElement, Parser);
			// On an invalid set the method returns false, and F4SDQuickActions keeps its previous
			// value, which is null on a fresh instance.
			if (!QuickActions.IsValid)
			{
				return false;
			}

			F4SDQuickActions = QuickActions;

			return true;
		}

		private bool UpdateDeliveryStateQuickAction(XmlElement RootElement, string Name, Guid Id, enumQuickActionExecutionType ExecutionType, enumQuickActionResultType ResultType)
		{
			bool ModificationsMade = false;

			try
			{
				// Guid.ToString() yields the lowercase hyphenated form, and XPath '=' compares
				// strings exactly. An Id written in upper case or in braces therefore doesn't
				// match, and the lookup falls back to Name. The '*' matches any element name, and
				// the first match in document order is used.
				XmlNode XNode = RootElement.SelectSingleNode(String.Format("QuickActions/*[@Id='{0}']", Id));
				if (XNode == null)
				{
					// The name fallback finds an element that was written without an Id, so the
					// fixed Id below can be added to it.
					XNode = RootElement.SelectSingleNode("QuickActions/*[@Name='" + Name + "']");
				}

				// Covers both a missing element and a non-element node: nothing is created, and
				// false is returned.
				if (!(XNode is XmlElement XElement))
				{
					return ModificationsMade;
				}

				// Only empty or absent attributes are written; existing values are kept even when
				// they differ from the arguments. For example, an element with an Id but no
				// ResultType gets only ResultType and returns true, and a second run over it
				// returns false.
				if (String.IsNullOrEmpty(XElement.GetAttribute("Id")))
				{
					XElement.SetAttribute("Id", Id.ToString());
					ModificationsMade = true;
				}

				if (String.IsNullOrEmpty(XElement.GetAttribute("ExecutionType")))
				{
					// Enum ToString writes the member name, for example "RemoteScript".
					XElement.SetAttribute("ExecutionType", ExecutionType.ToString());
					ModificationsMade = true;
				}

				if (String.IsNullOrEmpty(XElement.GetAttribute("ResultType")))
				{
					XElement.SetAttribute("ResultType", ResultType.ToString());
					ModificationsMade = true;
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error);
			}

			return ModificationsMade;
		}

		private bool UpdateDeliveryStateQuickActions(XmlElement RootElement)
		{
			bool ModificationsMade = false;

			try
			{
				// '|=' evaluates every call, where '||' would stop after the first true. That way
				// every listed action is patched, and the flag is true if any call changed
				// something.
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Edit AD computer object", Guid.Parse("62734411-7cf9-4de2-b467-929858b0f993"), enumQuickActionExecutionType.ExternalApplication, enumQuickActionResultType.ExternalApplication);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Edit AD user object", Guid.Parse("6ed3e4b6-49ff-4dbd-bbb4-68537972a901"), enumQuickActionExecutionType.ExternalApplication, enumQuickActionResultType.ExternalApplication);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Open MS Teams chat (web)", Guid.Parse("8e8a5fc3-bbb0-4f8d-a31b-2b0c20148242"), enumQuickActionExecutionType.ExternalApplication, enumQuickActionResultType.ExternalApplication);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Open MS Teams chat", Guid.Parse("2be9bdef-8034-453e-848a-8da6d4377282"), enumQuickActionExecutionType.ExternalApplication, enumQuickActionResultType.ExternalApplication);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Get User AD Groups", Guid.Parse("7e0909e7-7e5d-4cc8-911f-a036724a51c2"), enumQuickActionExecutionType.LocalScript, enumQuickActionResultType.Information);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Open Support Website", Guid.Parse("98efa040-4a91-46dc-9cc3-a9f063fd789a"), enumQuickActionExecutionType.ExternalApplication, enumQuickActionResultType.ExternalApplication);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Start TeamViewer session", Guid.Parse("0624072b-ca07-43d4-92b7-7de197fd5858"), enumQuickActionExecutionType.ExternalApplication, enumQuickActionResultType.ExternalApplication);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Start remote control", Guid.Parse("2a50e033-062f-4ccb-87cf-5dce27102265"), enumQuickActionExecutionType.ExternalApplication, enumQuickActionResultType.ExternalApplication);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Clear recycle bin", Guid.Parse("e548d125-9d4a-451c-89e7-5503ed143c67"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Repair);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Show connected printers", Guid.Parse("f7009cfc-d9eb-4c73-a35c-02a6a1ad5d18"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Information);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Disk cleanup", Guid.Parse("f26e1172-410d-4c8f-a970-7aafbb42a06d"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Repair);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Start Empirum polling", Guid.Parse("c259747c-3307-4400-85dd-ecb6ea0e46c7"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.ExternalApplication);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Update group policy", Guid.Parse("29bf4f83-16b5-42a1-b933-18ba8ff246a4"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Repair);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Return PowerSchemes", Guid.Parse("9bf38517-1e8e-4eeb-bde1-7803577de260"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Information);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Clear DNS Cache", Guid.Parse("8f21d849-3395-43e7-b937-f8b57c764ec5"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Repair);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Clear Teams Cache", Guid.Parse("0f795cd5-e61a-4c5a-b13a-a7e1ba04fbaa"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Repair);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Clear Browser Cache", Guid.Parse("c9c524df-5504-41eb-9b72-b9f202a842e0"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Repair);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Repair MS Teams", Guid.Parse("70585f80-e5b3-43d2-acd9-64b4567c41de"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Repair);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Repair Outlook OST", Guid.Parse("70585f80-e5b3-43c2-acd9-64b4567b41de"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Repair);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Reboot device", Guid.Parse("711a5e97-78b5-47da-990f-7eb06303c3f9"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Undefined);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Get Status of fast boot", Guid.Parse("b2fefb92-f41f-4286-8e38-8c13172fa891"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Information);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Activate fast boot", Guid.Parse("79e6d65e-b50e-4cb1-b114-46438bed27de"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Repair);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Deactivate fast boot", Guid.Parse("71c76581-5d9a-4a37-9388-1680aa8f0da5"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Repair);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Get Reboot Pending Info", Guid.Parse("24d0b12f-e9ea-401b-8f1b-ced313355e81"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Information);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Calculate Performance Index", Guid.Parse("ca9d6363-fa6d-443b-8ea7-a48097cdc2fa"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Information);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Read out Performance Index", Guid.Parse("87166846-1955-4a4e-a1a5-212a752a36a6"), enumQuickActionExecutionType.RemoteScript, enumQuickActionResultType.Information);

				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Create ticket", Guid.Parse("5f12bd1f-23b0-4d6a-a145-a6b828f3e06f"), enumQuickActionExecutionType.ExternalApplication, enumQuickActionResultType.ExternalApplication);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Ticket preview", Guid.Parse("bd820174-ccbb-4353-9daf-3445101eed3b"), enumQuickActionExecutionType.ExternalApplication, enumQuickActionResultType.ExternalApplication);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Edit ticket", Guid.Parse("3b4b53ca-1955-443e-b1c1-370cd41af10f"), enumQuickActionExecutionType.ExternalApplication, enumQuickActionResultType.ExternalApplication);
				ModificationsMade |= UpdateDeliveryStateQuickAction(RootElement, "Close ticket", Guid.Parse("f5d40a0f-95cf-4054-b781-61a9a21b1e58"), enumQuickActionExecutionType.ExternalApplication, enumQuickActionResultType.ExternalApplication);
			}
			catch (Exception ex)
			{
				// Each UpdateDeliveryStateQuickAction catches its own errors, so this catch only
				// sees failures outside them, such as from Guid.Parse. Such a failure skips the
				// remaining calls and keeps the flag gathered so far.
				cLogManager.LogException(ex, LogLevels.Error);
			}

			return ModificationsMade;
		}

		public override bool DoXmlUpdates(XmlElement XmlRoot)
		{
			// The method is captured once so that the begin and end entries name it; the finally
			// block logs the end even after an exception.
			MethodBase CurrentMethod = System.Reflection.MethodInfo.GetCurrentMethod();
			cLogManager.LogMethodBegin(CurrentMethod);

			bool ModificationsMade = false;

			try
			{
				// This has to run before the loop below. Otherwise a known action whose element
				// name starts with "QuickAction-" and lacks an Id would get a random Id first. The
				// Id lookup would then miss, and the name match would keep the random Id, because
				// only empty attributes are filled.
				ModificationsMade = UpdateDeliveryStateQuickActions(XmlRoot);

				// Enumerating the XmlNodeList yields object, hence the type test on the next line.
				foreach (var XQuickAction in XmlRoot.SelectNodes("QuickActions/*"))
				{
					if (XQuickAction is XmlElement XQuickActionElement)
					{
						// Only elements whose name has this prefix get a generated Id; other
						// children without an Id are left as they are.
						if (XQuickActionElement.Name.StartsWith("QuickAction-"))
						{
							if (String.IsNullOrEmpty(XQuickActionElement.GetAttribute("Id")))
							{
								// A fresh random Id is made for each element missing one; later
								// calls over the same XML skip it because the attribute is no
								// longer empty.
								XQuickActionElement.SetAttribute("Id", Guid.NewGuid().ToString());
								ModificationsMade = true;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// ModificationsMade keeps any true set before the failure, including the result of
				// UpdateDeliveryStateQuickActions.
				cLogManager.LogException(ex, LogLevels.Error);
			}
			finally
			{
				cLogManager.LogMethodEnd(CurrentMethod);
			}

			return ModificationsMade;
		}
	}
}
