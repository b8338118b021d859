/*
 * Loads custom dialog definitions from an XML configuration and reports which data tables those
 * dialogs need. InstantiateProperties first reads the global computations, then walks each
 * State-Container element and keeps valid, uniquely named containers keyed by name.
 * GetRequiredTables works on those stored containers. It filters them by information class,
 * collects their table names, and replaces computation references with the tables those
 * computations read. It therefore yields results only after InstantiateProperties has filled
 * CustomDialogContainers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using LORDALIX.XML;

namespace FasdDesktopUi.Config
{
	public class cF4SDCustomDialogConfig : cFasdBaseConfig, IXmlNode
	{
		public static cF4SDCustomDialogConfig Instance { get; set; }

		private const string constFileNameFasdConfig = "F4SD-CustomDialog-Configuration.xml";
		private const string constFileNameFasdConfigSchema = "F4SD-CustomDialog-Configuration.xsd";
		private const string constConfigRootElement = "F4SD-CustomDialog-Configuration";

		public IXmlNode ParentNode { get; set; }
		public Dictionary<string, cHealthCardComputationBase> GlobalComputations { get; set; } = new Dictionary<string, cHealthCardComputationBase>();

		public Dictionary<string, cHealthCardStateContainer> CustomDialogContainers { get; set; } = new Dictionary<string, cHealthCardStateContainer>();

		public cF4SDCustomDialogConfig() : base(constFileNameFasdConfig, constFileNameFasdConfigSchema, constConfigRootElement)
		{
		}

		public override bool InstantiateProperties(XmlElement RootElement, cXmlParser Parser)
		{
			bool output = false;

			try
			{
				if (RootElement == null || Parser == null) return false;

				// Assigning here replaces any previously loaded set of global computations rather
				// than merging into it.
				GlobalComputations = cF4SDHealthCardConfig.GetComputationsOfNode(RootElement, Parser, "Global-Computations");

				XmlNode customDialogsNode = RootElement.SelectSingleNode("CustomDialogs");
				if (customDialogsNode != null && customDialogsNode is XmlElement customDialogsNodeElement)
				{
					Parser.EnterElement("CustomDialogs");
					XmlNodeList customDialogElements = customDialogsNodeElement.SelectNodes("State-Container");
					if (customDialogElements != null)
					{
						// The parser's element position must stay in step with the loop, so
						// SelectElementNext runs in the finally block even when a container throws
						// or is skipped.
						Parser.EnterElement("State-Container");

						foreach (object customDialogElement in customDialogElements)
						{
							try
							{
								if (customDialogElement is XmlElement customDialogElementXml)
								{
									cHealthCardStateContainer stateContainer = new cHealthCardStateContainer(customDialogElementXml, Parser, this);
									if (stateContainer != null && stateContainer.IsValid)
									{
										// The name is the dictionary key, so unnamed containers
										// are logged and dropped.
										if (String.IsNullOrEmpty(stateContainer.Name))
										{
											Parser.AddInvalidAttribute(customDialogElementXml, null, "Name", LogLevels.Warning);
										}
										else
										{
											// check whether key already exists
											if (CustomDialogContainers.ContainsKey(stateContainer.Name))
											{
												Parser.AddDuplicateName(customDialogElementXml, stateContainer.Name, LogLevels.Warning);
											}
											else
											{
												CustomDialogContainers.Add(stateContainer.Name, stateContainer);
											}
										}
									}
								}
							}
							catch (Exception infoEx)
							{
								// A failing dialog is logged and skipped so the remaining dialogs
								// still load.
								cLogManager.LogException(infoEx, LogLevels.Error);
							}
							finally
							{
								Parser.SelectElementNext();
							}
						}
						Parser.LeaveElement("State-Container");
					}
					Parser.LeaveElement("CustomDialogs");
				}
				// True even when individual dialogs were skipped; false only for null arguments or
				// an exception outside the per-dialog handling.
				output = true;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error);
			}

			return output;
		}

		/// <summary>
		/// Returns a distinct list of all tables that are required by the passed information classes. 
		/// </summary>
		/// <param name="informationClasses">A list of all information classes used by F4SD</param>
		/// <returns>A list of all table names required by the information classes</returns>
		public HashSet<string> GetRequiredTables(List<enumFasdInformationClass> informationClasses)
		{
			HashSet<string> output = new HashSet<string>();
			try
			{
				// get all dialogs for the required information class or which have no information classes specified
				foreach (cHealthCardStateContainer dialog in CustomDialogContainers.Values.Where(dialog => (dialog.InformationClasses?.Count == 0) || informationClasses.Any(informationClass => dialog.InformationClasses.Contains(informationClass))))
				{
					foreach (IStateContainerElement element in dialog.StateContainerElements)
					{
						element.GetRequiredTables().ForEach(table => { output.Add(table); });
					}
				}
				// we now have a raw list of properties that might contain references to computations. We still need to resolve the computations.
				string computationPrefix = "Computation_";
				// Each pass takes one "Computation_" entry, for example "Computation_X", and looks
				// up the computation "X". It adds that computation's value tables, which may
				// themselves be computation references resolved in later passes, and then removes
				// the entry. An unknown computation is simply removed.
				while (output.Any(tableName => tableName.StartsWith(computationPrefix)))
				{
					string computationTableName = output.First(name => name.StartsWith(computationPrefix));
					string computationName = computationTableName.Substring(computationPrefix.Length);
					cHealthCardComputationBase computation = cF4SDHealthCardConfig.GetComputationsWithName(this, computationName);

					if (computation?.Values?.Length > 0)
					{
						foreach (cValueAddress valueAddress in computation.Values)
						{
							if (valueAddress.ValueTable != null)
								output.Add(valueAddress.ValueTable);
						}
					}
					// once we are done collecting references from the computation, we remove the computation itself
					output.Remove(computationTableName);
				}
			}
			catch (Exception ex)
			{
				// On failure, the tables gathered so far are still returned.
				cLogManager.LogException(ex, LogLevels.Error);
			}

			return output;
		}
	}
}
