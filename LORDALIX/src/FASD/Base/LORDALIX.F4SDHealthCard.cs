/*
 * Builds configured health card computations from XML elements and evaluates them on input values.
 * The abstract base constructor reads a Name and ten ValueTableN/ValueColumnN address pairs into
 * Values. Most derived constructors first check the base's IsValid, reset it to false and set it
 * true again only after their own attributes parse. GetComputationByNodeName maps an element name
 * to the matching constructor and returns null for an unknown name or a constructor that throws.
 * Compute then receives an object array of resolved inputs and returns a formatted string, a
 * number or a selected value, logging exceptions rather than throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using System.Reflection;
using System.Collections.Concurrent;
using System.Xml;
using LORDALIX.XML;
using System.Drawing.Drawing2D;
using Newtonsoft.Json.Linq;
using System.Net.NetworkInformation;

namespace LORDALIX.FASD.Base
{
	// this is the bas class for any computation element. It also defines the object .ctor pattern 
	public  abstract class cHealthCardComputationBase : LORDALIX.XML.IConfigNodeValidation
	{
		public string Name { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// The base constructor sets this false first and true only after the name and addresses
		/// are read, so callers can use it to reject a half-built computation.
		/// </summary>
		public bool IsValid { get; set; }

		/// <summary>
		/// Ten input addresses, index 0 to 9, filled from the ValueTable0 to ValueColumn9
		/// attributes; a missing attribute leaves that table or column null. Some derived
		/// constructors overwrite slots with their own attributes.
		/// </summary>
		public cValueAddress[] Values { get; set; }

		// this is the base ctor for all derived computations 
		// it will read all parameters and set the values 
		public cHealthCardComputationBase(XmlElement XNode, cXmlParser Parser)
		{
			{
				MethodBase TracedMethod = MethodInfo.GetCurrentMethod();
				cLogManager.LogMethodBegin(TracedMethod);
				// Starting invalid means an early return on a null node or a missing name leaves
				// IsValid false.
				IsValid = false;
				if (XNode == null)
				{
					return;
				}
				try
				{
					Name = cXmlParser.GetStringFromXmlAttribute(XNode, "Name", null);
					if (string.IsNullOrEmpty(Name))
					{
						// A missing or empty Name is reported to the parser, and the object stays
						// invalid with Values still null.
						Parser.AddInvalidName(XNode, LogLevels.Error);
						return;
					}
					// There are always ten slots, so once the base has succeeded, derived classes
					// may index Values[0] to Values[9] without bounds checks.
					Values = new cValueAddress[10];
					Values[0] = new cValueAddress()
					{
						ValueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable0", null),
						ValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn0", null)
					};
					Values[1] = new cValueAddress()
					{
						ValueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable1", null),
						ValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn1", null)
					};
					Values[2] = new cValueAddress()
					{
						ValueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable2", null),
						ValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn2", null)
					};
					Values[3] = new cValueAddress()
					{
						ValueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable3", null),
						ValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn3", null)
					};
					Values[4] = new cValueAddress()
					{
						ValueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable4", null),
						ValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn4", null)
					};
					Values[5] = new cValueAddress()
					{
						ValueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable5", null),
						ValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn5", null)
					};
					Values[6] = new cValueAddress()
					{
						ValueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable6", null),
						ValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn6", null)
					};
					Values[7] = new cValueAddress()
					{
						ValueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable7", null),
						ValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn7", null)
					};
					Values[8] = new cValueAddress()
					{
						ValueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable8", null),
						ValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn8", null)
					};
					Values[9] = new cValueAddress()
					{
						ValueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable9", null),
						ValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn9", null)
					};
					IsValid = true;
					return;
				}
				catch (Exception ex)
				{
					// Any exception leaves IsValid false, and the finally block still logs the
					// method end.
					cLogManager.LogException(ex, LogLevels.Error, null, new System.Diagnostics.StackTrace(true));
					return;
				}
				finally
				{
					cLogManager.LogMethodEnd(TracedMethod);
				}
			}
		}


		/// <summary>
		/// This is a factory for all computations. It will run the appropriate ctor
		/// </summary>
		/// <param name="XNode"></param>
		/// <param name="Parser"></param>
		/// <param name="NodeName"></param>
		/// <returns></returns>
		internal static cHealthCardComputationBase GetComputationByNodeName(XmlElement XNode, cXmlParser Parser, String NodeName)
		{
			cHealthCardComputationBase Computation = null;
			try
			{
				// Names are matched exactly and case-sensitively; an unmatched name falls through
				// and null is returned. A constructed object is returned even if its IsValid is
				// false, so the caller must check it.
				switch (NodeName)
				{
					case "Computation-Constant":
						Computation = new cHealthCardComputationConstant(XNode, Parser);
						break;

					case "Computation-Format":
						Computation = new cHealthCardComputationFormat(XNode, Parser);
						break;

					case "Computation-Percent":
						Computation = new cHealthCardComputationPercent(XNode, Parser);
						break;

					case "Computation-LinearAddition":
						Computation = new cHealthCardComputationLinearAddition(XNode, Parser);
						break;

					case "Computation-VersionFormat":
						Computation = new cHealthCardComputationVersionFormat(XNode, Parser);
						break;

					case "Computation-Switch":
						Computation = new cHealthCardComputationSwitch(XNode, Parser);
						break;

					case "Computation-Enumeration":
						Computation = new cHealthCardComputationEnumeration(XNode, Parser);
						break;

					case "Computation-Subnet":
						Computation = new cHealthCardComputationSubnet(XNode, Parser);
						break;

					case "Computation-FilterDistinguishedName":
						Computation = new cHealthCardGetFilterDistinguishedName(XNode, Parser);
						break;

					case "Computation-RegEx":
						Computation = new cHealthCardComputationRegEx(XNode, Parser);
						break;
				}
			}
			catch (Exception ex)
			{
				// A constructor that throws yields null after the exception is logged.
				cLogManager.LogException(ex, LogLevels.Error, null, new System.Diagnostics.StackTrace(true));
			}
			return Computation;
		}

		/// <summary>
		/// Receives the resolved input values; each subclass defines how many inputs it expects and
		/// what it returns.
		/// </summary>
		public abstract object Compute(Object[] values);
	}

	/// <summary>
	/// This computation returns the content attribuite as any type you want
	/// </summary>
	public class cHealthCardComputationConstant : cHealthCardComputationBase
	{
		public String Constant { get; set; }
		/// <summary>
		/// Holds the Value attribute per language as loaded by LoadFromXmlAttributeList; Compute
		/// returns its GetValue result, not Constant.
		/// </summary>
		public cMultiLanguageDictionary Constants { get; set; } = new cMultiLanguageDictionary();

		public cHealthCardComputationConstant(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
		{
			if (!IsValid)
			{
				return;
			}
			IsValid = false;
			try
			{
				Constants.LoadFromXmlAttributeList(XNode, "Value");
				// Constant is read only to require a non-empty plain Value attribute; without it
				// the computation is invalid even if Constants was filled.
				Constant = cXmlParser.GetStringFromXmlAttribute(XNode, "Value", null);
				if (string.IsNullOrEmpty(Constant))
				{
					Parser.AddInvalidAttribute(XNode, null, "Value", LogLevels.Error);
					return;
				}
				IsValid = true;
				return;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error, null, new System.Diagnostics.StackTrace(true));
				return;
			}
		}

		public override object Compute(object[] values)
		{
			// Ignores the inputs entirely.
			return Constants.GetValue();
		}
	}

	/// <summary>
	/// This computation will use .NET format with up to ten placeholders "{0}" to "{9}"
	/// </summary>
	public class cHealthCardComputationFormat : cHealthCardComputationBase
	{
		public String Format { get; set; }
		public bool RemoveDuplicateWords { get; set; }
		public bool HideIfThereIsNullValue { get; set; }
		/// <summary>
		/// Ten display types, one per placeholder index; the attributes Display0 to Display9
		/// default to STRING.
		/// </summary>
		public enumHealthCardDisplayTypes[] DisplayTypes { get; set; }

		public cHealthCardComputationFormat(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
		{
			{
				MethodBase TracedMethod = MethodInfo.GetCurrentMethod();
				cLogManager.LogMethodBegin(TracedMethod);
				if (!IsValid)
				{
					return;
				}
				IsValid = false;
				try
				{
					Format = cXmlParser.GetStringFromXmlAttribute(XNode, "Format", null);
					if (string.IsNullOrEmpty(Format))
					{
						Parser.AddInvalidAttribute(XNode, null, "Format", LogLevels.Error);
						return;
					}
					RemoveDuplicateWords = cXmlParser.GetBoolFromXmlAttribute(XNode, "RemoveDuplicateWords");
					HideIfThereIsNullValue = cXmlParser.GetBoolFromXmlAttribute(XNode, "HideIfThereIsNullValue");
					DisplayTypes = new enumHealthCardDisplayTypes[10];
					DisplayTypes[0] = cXmlParser.GetEnumFromAttribute<enumHealthCardDisplayTypes>(XNode, "Display0", enumHealthCardDisplayTypes.STRING);
					DisplayTypes[1] = cXmlParser.GetEnumFromAttribute<enumHealthCardDisplayTypes>(XNode, "Display1", enumHealthCardDisplayTypes.STRING);
					DisplayTypes[2] = cXmlParser.GetEnumFromAttribute<enumHealthCardDisplayTypes>(XNode, "Display2", enumHealthCardDisplayTypes.STRING);
					DisplayTypes[3] = cXmlParser.GetEnumFromAttribute<enumHealthCardDisplayTypes>(XNode, "Display3", enumHealthCardDisplayTypes.STRING);
					DisplayTypes[4] = cXmlParser.GetEnumFromAttribute<enumHealthCardDisplayTypes>(XNode, "Display4", enumHealthCardDisplayTypes.STRING);
					DisplayTypes[5] = cXmlParser.GetEnumFromAttribute<enumHealthCardDisplayTypes>(XNode, "Display5", enumHealthCardDisplayTypes.STRING);
					DisplayTypes[6] = cXmlParser.GetEnumFromAttribute<enumHealthCardDisplayTypes>(XNode, "Display6", enumHealthCardDisplayTypes.STRING);
					DisplayTypes[7] = cXmlParser.GetEnumFromAttribute<enumHealthCardDisplayTypes>(XNode, "Display7", enumHealthCardDisplayTypes.STRING);
					DisplayTypes[8] = cXmlParser.GetEnumFromAttribute<enumHealthCardDisplayTypes>(XNode, "Display8", enumHealthCardDisplayTypes.STRING);
					DisplayTypes[9] = cXmlParser.GetEnumFromAttribute<enumHealthCardDisplayTypes>(XNode, "Display9", enumHealthCardDisplayTypes.STRING);
					IsValid = true;
					return;
				}
				catch (Exception ex)
				{
					cLogManager.LogException(ex, LogLevels.Error, null, new System.Diagnostics.StackTrace(true));
					return;
				}
				finally
				{
					cLogManager.LogMethodEnd(TracedMethod);
				}
			}
		}

		public override object Compute(object[] values)
		{
			String Result = "";
			try
			{
				// Converts each non-null input in place, writing into the caller's array, using
				// the display type at the same index. An input past index 9 has no display type;
				// the exception goes to the outer catch, which returns the empty string.
				for (int Index = 0; Index < values.Length; Index++)
				{
					if (values[Index] != null)
					{
						values[Index] = cHealthCardStateBase.GetDisplayValue(values[Index], DisplayTypes[Index]);
					}
				}
				try
				{
					// The null test runs after conversion, so an input that was null, or any null
					// returned by GetDisplayValue, hides the whole result when
					// HideIfThereIsNullValue is set.
					if (HideIfThereIsNullValue && values.Any(value => {
						return (value == null);
					}
					))
					{
						return null;
					}
					// Null entries format as empty text. A placeholder index beyond the array
					// length throws FormatException, which the inner catch turns into a null
					// result.
					Result = string.Format(Format, values);
					if (RemoveDuplicateWords)
					{
						// remove dupplicate words (case insensitive)
						String[] Words = Result.Split(' ');
						Result = "";
						List<String> FoundWords = new List<string>();
						foreach (String word in Words)
						{
							if (FoundWords.Any(wordContent => { return (String.Equals(wordContent, word, StringComparison.InvariantCultureIgnoreCase)); }) == false)
							{
								FoundWords.Add(word);
								Result += word + " ";
							}
						}
					}
				}
				catch (Exception ex)
				{
					cLogManager.LogException(ex, LogLevels.Error, null, new System.Diagnostics.StackTrace(true));
					Result = null;
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error, null, new System.Diagnostics.StackTrace(true));
			}
			return Result;
		}
	}

	/// <summary>
	/// This computation will divide one input value by an other input value
	/// </summary>
	public class cHealthCardComputationPercent : cHealthCardComputationBase
	{
		/// <summary>
		/// Alias for Values[0], which the constructor replaces with the Dividend attributes.
		/// </summary>
		public cValueAddress Dividend
		{
			get
			{
				return Values[0];
			}
		}

		/// <summary>
		/// Alias for Values[1], which the constructor replaces with the Divisor attributes.
		/// </summary>
		public cValueAddress Divisor
		{
			get
			{
				return Values[1];
			}
		}

		public cHealthCardComputationPercent(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
		{
			if (!IsValid)
			{
				return;
			}
			IsValid = false;
			try
			{
				// Both dividend attributes must be non-empty; the base ValueTable0/ValueColumn0
				// pair is overwritten here.
				String ValueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "DividendValueTable", null);
				String ValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "DividendValueColumn", null);
				if (string.IsNullOrEmpty(ValueTable) || string.IsNullOrEmpty(ValueColumn))
				{
					Parser.AddMessage(XNode, "<" + XNode.Name + "> has no valid dividend attributes.", LogLevels.Error);
					return;
				}
				Values[0] = new cValueAddress()
				{
					ValueTable = ValueTable,
					ValueColumn = ValueColumn
				};
				// The divisor pair follows the same rule and replaces Values[1].
				String OtherValueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "DivisorValueTable", null);
				String OtherValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "DivisorValueColumn", null);
				if (string.IsNullOrEmpty(OtherValueTable) || string.IsNullOrEmpty(OtherValueColumn))
				{
					Parser.AddMessage(XNode, "<" + XNode.Name + "> has no valid divisor attributes.", LogLevels.Error);
					return;
				}
				Values[1] = new cValueAddress()
				{
					ValueTable = OtherValueTable,
					ValueColumn = OtherValueColumn
				};
				IsValid = true;
				return;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error, null, new System.Diagnostics.StackTrace(true));
				return;
			}
		}

		public override object Compute(Object[] values)
		{
			try
			{
				// Expects exactly two inputs; any other count returns null.
				if (values.Length != 2)
				{
					return null;
				}
				double? Dividend = cF4SDHealthCardRawData.GetDouble(values[0]);
				double? Divisor = cF4SDHealthCardRawData.GetDouble(values[1]);
				// Returns the plain ratio, not multiplied by 100: dividend 50 and divisor 200 give
				// 0.25. A zero divisor, or an input that GetDouble cannot convert, gives null.
				if (Dividend.HasValue && Divisor.HasValue && (Divisor.GetValueOrDefault() != 0.0))
				{
					return Dividend.GetValueOrDefault() / Divisor.GetValueOrDefault();
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error, null, new System.Diagnostics.StackTrace(true));
			}
			return null;
		}
	}

	/// <summary>
	/// Calculates the line a*x+b*y+c. See: https://en.wikipedia.org/wiki/Line_(geometry)#Cartesian_equation_2
	/// </summary>
	public class cHealthCardComputationLinearAddition : cHealthCardComputationBase
	{
		/// <summary>
		/// Represents a*x in the calculation
		/// </summary>
		public double a;
		/// <summary>
		/// Represents b*y in the calculation
		/// </summary>
		public double b;
		/// <summary>
		/// Represents c in the calculation
		/// </summary>
		public double c;
		/// <summary>
		/// When true, both x and y must convert; when false, a single present value is enough.
		/// </summary>
		public bool valuesRequired = false;
		/// <summary>
		/// Unlike most constructors, this one keeps whatever IsValid the base set. Missing a and b
		/// default to 1 and a missing c to 0, so an unconfigured element computes x + y.
		/// </summary>
		public cHealthCardComputationLinearAddition(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
		{
			try
			{
				a = cXmlParser.GetDoubleFromXmlAttribute(XNode, "a", 1.0);
				b = cXmlParser.GetDoubleFromXmlAttribute(XNode, "b", 1.0);
				c = cXmlParser.GetDoubleFromXmlAttribute(XNode, "c", 0.0);
				valuesRequired = cXmlParser.GetBoolFromXmlAttribute(XNode, "ValuesRequired");
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error, null, new System.Diagnostics.StackTrace(true));
			}
		}

		public override object Compute(Object[] values)
		{
			// x comes from the first input, and y from the second, or is null when only one input
			// exists.
			double? x = cF4SDHealthCardRawData.GetDouble(values[0]), y = (values.Length <= 1) ? null : cF4SDHealthCardRawData.GetDouble(values[1]);

			// If both are missing the result is null, whatever ValuesRequired says.
			if (x == null && y == null)
				return null;
			if (valuesRequired == true) {
				if (x == null || y == null)
					return null;
			}

			//Will calucalte a*x or b*y if x or y is null and valuesRequired indicates this.
			if (x == null && valuesRequired == false)
			{
				// Drops the missing term: with a=2, b=3, c=1, a missing x and y=4, the result is
				// 3*4+1 = 13.
				return b * y + c;
			} 
			else if (y == null && valuesRequired == false)
			{
				return a * x + c;
			}
			// With both values present and the same coefficients, x=4 and y=5 give 2*4+3*5+1 = 24.
			return a * x + b * y + c;
		}
	}


	public class cHealthCardComputationVersionFormat : cHealthCardComputationBase
	{
		public String Format { get; set; }

		/// <summary>
		/// Keeps the base IsValid and reads Format with a null default.
		/// </summary>
		public cHealthCardComputationVersionFormat(XmlElement XNode, cXmlParser Parser) :
			base(XNode, Parser)
		{
			Format = cXmlParser.GetStringFromXmlAttribute(XNode, "Format", null);
		}

		public override object Compute(Object[] values)
		{
			try
			{
				// Only one input is accepted; another count, an unconvertible version or a
				// formatting error gives null.
				if (values.Length != 1)
				{
					return null;
				}
				Version Version = cF4SDHealthCardRawData.GetVersion(values[0]);
				if (Version == null)
				{
					return null;
				}
				return string.Format(Format, Version.Major, Version.Minor, Version.Build, Version.Revision);
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error, null, new System.Diagnostics.StackTrace(true));
			}
			return null;
		}
	}

	/// <summary>
	/// Maps one input string to configured text through Computation-Enumeration-Entry children,
	/// falling back to Default.
	/// </summary>
	public class cHealthCardComputationEnumeration : cHealthCardComputationBase
	{
		/// <summary>
		/// Keys are the entries' Value attributes, lower-cased unless IsCaseSensetive is set;
		/// values are the entries' inner text.
		/// </summary>
		public Dictionary<string, string> EnumerationEntries { get; set; } = new Dictionary<string, string>();
		public String Default { get; set; }
		public bool IsCaseSensetive { get; set; }

		public cHealthCardComputationEnumeration(XmlElement XNode, cXmlParser Parser) :
			base(XNode, Parser)
		{
			try
			{
				if (!IsValid)
				{
					return;
				}
				IsValid = false;
				// A single ValueTable/ValueColumn pair replaces Values[0]; names that are only
				// whitespace count as missing.
				String ValueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable", null);
				String ValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn", null);
				if (String.IsNullOrWhiteSpace(ValueTable) || String.IsNullOrWhiteSpace(ValueColumn))
				{
					Parser.AddInvalidAttribute(XNode, null, "ValueTable' or 'ValueColumn", LogLevels.Error);
					return;
				}
				Values[0] = new cValueAddress()
				{
					ValueTable = ValueTable,
					ValueColumn = ValueColumn
				};
				Default = cXmlParser.GetStringFromXmlAttribute(XNode, "Default", null);
				IsCaseSensetive = cXmlParser.GetBoolFromXmlAttribute(XNode, "IsCaseSensetive");
				XmlNodeList EntryNodeList = XNode.SelectNodes("Computation-Enumeration-Entry");
				if (EntryNodeList != null && EntryNodeList.Count > 0)
				{
					// The parser is told to enter the entry elements, advanced once per child and
					// left afterwards; an entry that fails is logged and still advances the
					// parser.
					Parser.EnterElement("Computation-Enumeration-Entry");
					foreach (XmlElement EntryXNode in EntryNodeList)
					{
						try
						{
							String Value = cXmlParser.GetInnerTextFromXmlElement(EntryXNode, "");
							String Key = cXmlParser.GetStringFromXmlAttribute(EntryXNode, "Value", "");
							if (!IsCaseSensetive)
							{
								Key = Key.ToLowerInvariant();
							}
							// A repeated key overwrites the earlier one, so the last entry wins;
							// an entry without a Value attribute gets the empty key.
							EnumerationEntries[Key] = Value;
						}
						catch (Exception ex)
						{
							cLogManager.LogException(ex, LogLevels.Error, null, new System.Diagnostics.StackTrace(true));
						}
						Parser.SelectElementNext();
					}
					Parser.LeaveElement("Computation-Enumeration-Entry");
				}
				IsValid = true;
				return;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error, null, new System.Diagnostics.StackTrace(true));
				return;
			}
		}

		public override object Compute(Object[] values)
		{
			try
			{
				String Result = "";
				// A wrong input count, or an input for which GetString returns null, yields the
				// empty string, not Default.
				if (values.Length != 1)
				{
					return Result;
				}
				String InputValue = cF4SDHealthCardRawData.GetString(values[0]);
				if (InputValue == null)
				{
					return Result;
				}
				if (!IsCaseSensetive)
				{
					InputValue = InputValue.ToLowerInvariant();
				}
				// For example, with IsCaseSensetive false and an entry Value="OK" holding
				// "Healthy", the inputs "ok" and "Ok" both lower to "ok" and return "Healthy". An
				// unknown input returns Default, which is null if that attribute was absent.
				if (!EnumerationEntries.TryGetValue(InputValue, out Result))
				{
					//Value not found, set default
					Result = Default;
				}

				return Result;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error, null, new System.Diagnostics.StackTrace(true));
			}
			return null;
		}
	}

	/// <summary>
	/// Picks one of up to eight candidate inputs by matching a switch input against the
	/// Computation-Switch-Case texts, falling back to a default input.
	/// </summary>
	public class cHealthCardComputationSwitch : cHealthCardComputationBase
	{
		/// <summary>
		/// Keys are lower-cased case texts stored as strings, so lookups match by string equality;
		/// values are 1-based candidate ids.
		/// </summary>
		public Dictionary<Object, int> SwitchCases { get; set; } = new Dictionary<Object, int>();

		/// <summary>
		/// Alias for Values[1]; Values[0] is the switch address, and Values[2] to Values[9] hold
		/// candidates 1 to 8.
		/// </summary>
		public cValueAddress DefaultValue
		{
			get
			{
				return Values[1];
			}
			set
			{
				Values[1] = value;
			}
		}

		public cHealthCardComputationSwitch(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
		{
			if (!IsValid)
			{
				return;
			}
			IsValid = false;
			try
			{
				String SwitchTable = cXmlParser.GetStringFromXmlAttribute(XNode, "SwitchTable", null);
				String SwitchColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "SwitchColumn", null);
				Values[0] = new cValueAddress()
				{
					ValueTable = SwitchTable,
					ValueColumn = SwitchColumn
				};
				String DefaultTable = cXmlParser.GetStringFromXmlAttribute(XNode, "DefaultTable", null);
				String DefaultColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "DefaultColumn", null);
				DefaultValue = new cValueAddress()
				{
					ValueTable = DefaultTable,
					ValueColumn = DefaultColumn
				};
				XmlNodeList SwitchValueNodeList = XNode.SelectNodes("Computation-Switch-Value");
				if (SwitchValueNodeList != null && SwitchValueNodeList.Count > 0)
				{
					Parser.EnterElement("Computation-Switch-Value");
					foreach (XmlElement SwitchValueXNode in SwitchValueNodeList)
					{
						if (SwitchValueXNode != null)
						{
							String ValueTable = cXmlParser.GetStringFromXmlAttribute(SwitchValueXNode, "ValueTable", null);
							String ValueColumn = cXmlParser.GetStringFromXmlAttribute(SwitchValueXNode, "ValueColumn", null);
							// int.MinValue marks an id the parser could not supply, and the
							// element is then skipped.
							int ValueId = cXmlParser.GetIntegerFromXmlAttribute(SwitchValueXNode, "id", int.MinValue);
							if (ValueTable != null && ValueColumn != null && ValueId != int.MinValue)
							{
								if (ValueId > 8)
								{
									Parser.AddMessage(SwitchValueXNode, "Id of <Computation-Switch-Value> is to large. Please try with id between 1 and 8.", LogLevels.Warning);
								}
								else if (ValueId <= 0)
								{
									Parser.AddMessage(SwitchValueXNode, "Id of <Computation-Switch-Value> can not be 0 or negative. Please try with id between 1 and 7.", LogLevels.Warning);
								}
								else
								{
									// Candidate id n goes to Values[n + 1], so id 1 lands in
									// Values[2] and id 8 in Values[9], the last slot.
									Values[ValueId + 1] = new cValueAddress
									{
										ValueTable = ValueTable,
										ValueColumn = ValueColumn
									};
								}
							}
						}
						Parser.SelectElementNext();
					}
					Parser.LeaveElement("Computation-Switch-Value");
				}
				XmlNodeList SwitchCaseValueXNodeList = XNode.SelectNodes("Computation-Switch-Case");
				if (SwitchCaseValueXNodeList != null && SwitchCaseValueXNodeList.Count > 0)
				{
					Parser.EnterElement("Computation-Switch-Case");
					foreach (XmlElement SwitchCaseXNode in SwitchCaseValueXNodeList)
					{
						if (SwitchCaseXNode != null)
						{
							String SwitchCaseValue = cXmlParser.GetInnerTextFromXmlElement(SwitchCaseXNode, null);
							int ValueId = cXmlParser.GetIntegerFromXmlAttribute(SwitchCaseXNode, "ValueId", int.MinValue);
							if (SwitchCaseValue != null && ValueId != int.MinValue)
							{
								// A repeated case text overwrites the earlier ValueId.
								SwitchCases[SwitchCaseValue.ToLowerInvariant()] = ValueId;
								Parser.SelectElementNext();
							}
						}
					}
					Parser.LeaveElement("Computation-Switch-Case");
				}
				IsValid = true;
				return;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error, null, new System.Diagnostics.StackTrace(true));
				return;
			}
		}

		public override object Compute(Object[] values)
		{
			try
			{
				String Result = "";

				// values[1] is the default result and may be null; with fewer than three inputs
				// there are no candidates, and the default is returned unchanged.
				if (values.Length > 1)
				{
					Result = values[1]?.ToString();
				}

				if (values.Length < 3)
				{
					return Result;
				}
				Object SwitchValue = values[0];
				// Candidates start at values[2], so ValueId n reads values[n + 1]. This matches
				// the layout of Values when the inputs arrive in that order.
				var Values = values.Skip(2).ToArray();
				int ValueId;
				// For example, a case text "Yes" with ValueId 2 is stored as "yes". A switch input
				// "YES" lowers to the same key, ValueIndex becomes 1, and the result is values[3]
				// as text. A missing or null candidate leaves the default.
				if (SwitchValue != null && SwitchCases.TryGetValue(SwitchValue.ToString().ToLowerInvariant(), out ValueId))
				{
					int ValueIndex = ValueId - 1;
					if (ValueIndex < Values.Count() && Values[ValueIndex] != null)
					{
						Result = Values[ValueIndex].ToString();
					}
				}
				return Result;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error, null, new System.Diagnostics.StackTrace(true));
			}
			return null;
		}
	}
}
