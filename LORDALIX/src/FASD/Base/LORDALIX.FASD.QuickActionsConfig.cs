/*
 * Builds a set of quick actions, keyed by name, from the QuickActions child of a configuration
 * node. Element children are grouped by element name, and each name is mapped to a quick action
 * subtype. Each parsed, named, non-duplicate action is recorded with its position among the
 * children. The parser's element path is entered and left around the block, each group and each
 * child, so its messages point at the right element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using LORDALIX.Logging;
using LORDALIX.XML;

namespace LORDALIX.FASD.Base
{
	public class cFasdQuickActions : IConfigNodeValidation
	{
		public bool IsValid { get; private set; }
		public Dictionary<string, cFasdQuickAction> QuickActions { get; set; }

		private cFasdQuickAction GetQuickActionByName(string quickActionName, XmlElement XNode, cXmlParser Parser)
		{
			// Matching ignores case. An unrecognised element name returns null, and the caller
			// skips it without a message.
			switch (quickActionName.ToLowerInvariant())
			{
				case "quickaction-local-script":
					return new cFasdQuickActionLocalScript(XNode, Parser);
				case "quickaction-local-cmd":
					return new cFasdQuickActionLocalCmd(XNode, Parser);
				case "quickaction-local-webrequest":
					return new cF4sdQuickActionLocalWebRequest(XNode, Parser);
				case "quickaction-remote-user":
					return new cF4sdQuickActionRemoteUser(XNode, Parser);
				case "quickaction-remote-computer":
					return new cF4sdQuickActionRemoteComputer(XNode, Parser);
				case "quickaction-chained":
					return new cF4sdQuickActionChained(XNode, Parser);
				default:
					return null;
			}
		}

		public cFasdQuickActions(XmlElement XNode, cXmlParser Parser)
		{
			MethodBase CurrentMethod = System.Reflection.MethodInfo.GetCurrentMethod();
			cLogManager.LogMethodBegin(CurrentMethod);

			// With no node, IsValid stays false and QuickActions stays null.
			if (XNode == null)
			{
				return;
			}


			try
			{
				Parser.EnterElement("QuickActions");

				XmlNode XQuickActions = XNode.SelectSingleNode("QuickActions");


				if (XQuickActions is XmlElement XQuickActionsElement)
				{
					QuickActions = new Dictionary<string, cFasdQuickAction>();

					List<XmlNode> ChildNodes = XQuickActionsElement.ChildNodes.Cast<XmlNode>().Where(node => node is XmlElement).ToList();
					IEnumerable<IGrouping<string, XmlNode>> NodeNameGroups = ChildNodes.GroupBy(node => node.Name);
					SortedDictionary<int, cFasdQuickAction> SortedSections = new SortedDictionary<int, cFasdQuickAction>();

					foreach (IGrouping<string, XmlNode> NodeNameGroup in NodeNameGroups)
					{
						try
						{
							XmlNodeList QuickActionGroup = XQuickActions.SelectNodes(NodeNameGroup.Key);
							
							Parser.EnterElement(NodeNameGroup.Key);


							foreach (XmlElement XQuickAction in NodeNameGroup)
							{
								try
								{
									cFasdQuickAction QuickAction = GetQuickActionByName(NodeNameGroup.Key, XQuickAction, Parser);
									// Actions that fail their own validation or have no Name are
									// dropped here without a message.
									if ((QuickAction == null) || !QuickAction.IsValid)
									{
										continue;
									}
									if (QuickAction.Name == null)
									{
										continue;
									}

									// For a duplicate name, the first action kept wins and the
									// later one only raises a warning.
									if (QuickActions.ContainsKey(QuickAction.Name))
									{
										Parser.AddDuplicateName(XQuickAction, QuickAction.Name, LogLevels.Warning);
									}
									else
									{
										QuickActions.Add(QuickAction.Name, QuickAction);
										// The rank is the element's index among all element
										// children across every group, so it follows document
										// order.
										int OrderRank = ChildNodes.IndexOf(XQuickAction);
										SortedSections.Add(OrderRank, QuickAction);
									}
								}
								catch (Exception ex)
								{
									cLogManager.LogException(ex);
								}
								finally
								{
									Parser.SelectElementNext();
								}
							}

							// Rebuilt after each group from the sorted ranks, so entries are
							// inserted in document order. For example, children cmd A, chained B
							// and cmd C get ranks 0, 1 and 2 and give A, B, C, not the grouped
							// order A, C, B.
							QuickActions = SortedSections.Values.ToDictionary(quickAction => quickAction.Name, quickAction => quickAction);
						}
						catch (Exception ex)
						{
							cLogManager.LogException(ex);
						}
						finally
						{
							Parser.LeaveElement(NodeNameGroup.Key);
						}
					}
					

					// Set as soon as the QuickActions element exists, even if some or all of its
					// children were dropped.
					IsValid = true;
				}
				else
				{
					// A missing or non-element QuickActions child is reported as an error. The
					// finally block still leaves the entered element.
					Parser.AddMessage(XNode, "The <" + XNode.Name + "> element contains no 'QuickActions' element.", LogLevels.Error);
					return;
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex);
			}
			finally
			{
				Parser.LeaveElement("QuickActions");
				cLogManager.LogMethodEnd(CurrentMethod);
			}
		}
	}
}
