/*
 * Runs one remote quick action and shows its progress and results in a cockpit panel. Assigning
 * QuickActionData rebuilds the step list, whose status icons stay bound by index to the model.
 * RunQuickAction snapshots that model, reads the adjustable parameters, awaits the model's own run
 * and raises QuickActionFinished. Each output added to QuickActionOutputs is parsed by the nested
 * cQuickActionOutput types and shown as a result element. MeasureValues fills a grid of before and
 * after values, and the copy button puts the logged result on the clipboard. The running flag and
 * the token source are shared by the execute, cancel and copy paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdDesktopUi.Basics.Converter;
using FasdDesktopUi.Basics.Models;
using DormeTra.Enums;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;
using FasdCockpitBase.Models;

namespace FasdDesktopUi.Basics.UserControls
{
	/// <summary>
	/// Interaction logic for QuickActionStatusMonitor.xaml
	/// </summary>
	public partial class QuickActionStatusMonitor : UserControl, FasdDesktopUi.Basics.Models.IBlurInvoker
	{
		#region member
		/// <summary>
		/// One converter instance serves every step and sub-step status binding built in
		/// SetQuickActionCompletionSteps.
		/// </summary>
		private readonly RevisionStatusToAdaptableIconConverter revisionStatusToIconConverter = new RevisionStatusToAdaptableIconConverter();
		/// <summary>
		/// Replaced at the start of every run, so a cancel only reaches the run in progress.
		/// </summary>
		private CancellationTokenSource tokenSource;
		/// <summary>
		/// Decides whether the execute button starts or cancels a run, and blocks copying while
		/// true.
		/// </summary>
		private bool quickActionIsRunning;
		/// <summary>
		/// Snapshot of QuickActionData taken when a run starts, compared later to tell whether the
		/// model was swapped during the run.
		/// </summary>
		private cQuickActionStatusMonitorModel tempQuickActionData;
		private ObservableCollection<cF4sdQuickActionRevision.cOutput> quickActionOutputs = new ();
		#endregion
		#region properties
		public cDataProviderBase DataProvider { get; set; }

		/// <summary>
		/// True when QuickActionData is no longer equal to the snapshot from the last
		/// RunQuickAction, as decided by the model's Equals. VisualizeQuickActionFinish uses it to
		/// leave the button alone for a replaced model.
		/// </summary>
		public bool HasQuickActionDataChangedSinceRun
		{
			get => !this.QuickActionData.Equals(this.tempQuickActionData);
		}

		/// <summary>
		/// The default model in the metadata is a single instance shared by every control that
		/// never gets a value assigned, as with any WPF metadata default.
		/// </summary>
		public static readonly DependencyProperty QuickActionDataProperty =
		   DependencyProperty.Register(nameof(QuickActionData),
			   typeof(cQuickActionStatusMonitorModel),
			   typeof(QuickActionStatusMonitor),
			   new PropertyMetadata(new cQuickActionStatusMonitorModel(), QuickActionDataChangedCallback));

		public cQuickActionStatusMonitorModel QuickActionData
		{
			get => (cQuickActionStatusMonitorModel)GetValue(QuickActionDataProperty);
			set => SetValue(QuickActionDataProperty, value);
		}

		public static readonly DependencyProperty IsCloseButtonVisibleProperty =
		   DependencyProperty.Register(nameof(IsCloseButtonVisible),
			   typeof(bool),
			   typeof(QuickActionStatusMonitor),
			   new PropertyMetadata(false));

		public bool IsCloseButtonVisible
		{
			get => (bool)GetValue(IsCloseButtonVisibleProperty);
			set => SetValue(IsCloseButtonVisibleProperty, value);
		}

		/// <summary>
		/// Only Add notifications create result elements, so items already in an assigned
		/// collection are not rendered. The setter clears the stack and moves the handler from the
		/// old collection to the new one.
		/// </summary>
		public ObservableCollection<cF4sdQuickActionRevision.cOutput> QuickActionOutputs 
		{ 
			get => this.quickActionOutputs;
			set
			{
				this.QuickActionResultStack.Children.Clear();
				this.quickActionOutputs.CollectionChanged -= this.QuickActionOutputsChanged;
				this.quickActionOutputs = value;
				this.quickActionOutputs.CollectionChanged += this.QuickActionOutputsChanged;
			}
		}

		/// <summary>
		/// Renders outputs as they are appended. Reset clears the stack and Add appends one result
		/// element per new item. Other collection actions leave the stack as it is. Each item has
		/// its own try, so one bad output is logged and skipped without stopping the rest.
		/// </summary>
		private void QuickActionOutputsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			try
			{
				if (e.Action is System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
				{
					this.QuickActionResultStack.Children.Clear();
				}
				if (e.Action is System.Collections.Specialized.NotifyCollectionChangedAction.Add)
				{
					foreach (cF4sdQuickActionRevision.cOutput output in e.NewItems)
					{
						try
						{
							// Error outputs skip these checks and always get an element, so the
							// failure stays visible. Non-error outputs are dropped when they have
							// no values or parse to an empty object or list.
							if (!cQuickActionOutput.CheckError(output))
							{
								if (output?.Values == null)
								{
									continue;
								}
								cQuickActionOutput quickActionOutput = cQuickActionOutput.GetQuickActionOutput(output, this.DataProvider);
								if (quickActionOutput == null)
								{
									continue;
								}
								if (quickActionOutput is cQuickActionOutputObject qaObject && qaObject.Values.Count <= 0)
								{
									continue;
								}
								if (quickActionOutput is cQuickActionOutputList qaList && qaList.Values.Count <= 0)
								{
									continue;
								}
							}
							QuickActionStatusMonitorResultElement resultElement = new();
							// Formattings come from the current definition and may be null. The
							// element then uses only the display types sent with the output.
							resultElement.SetQuickActionOutputData(output, this.DataProvider, this.QuickActionData.QuickActionDefinition?.ColumnOutputFormattings);
							this.QuickActionResultStack.Children.Add(resultElement);
						}
						catch (Exception ex)
						{
							cLogManager.LogException(ex);
						}
					}
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex);
			}
		}

		/// <summary>
		/// Parsed view of one script output. GetQuickActionOutput picks the subclass from the JSON
		/// shape of Values: missing or scalar gives Single, an object gives Object, and an array
		/// gives List.
		/// </summary>
		public abstract class cQuickActionOutput
		{
			public cQuickActionOutput(cF4sdQuickActionRevision.cOutput scriptOutput)
			{
				this.ErrorCode = scriptOutput.ErrorCode;
				this.ErrorDescription = scriptOutput.ErrorDescription;
				// A null ResultCode becomes the enum's default here, while IsError is computed
				// from the raw output, where null counts toward an error.
				this.ResultCode = scriptOutput.ResultCode.GetValueOrDefault();
				this.IsError = QuickActionStatusMonitor.cQuickActionOutput.CheckError(scriptOutput);
			}

			/// <summary>
			/// Set by an object initializer in GetQuickActionOutput, after the subclass constructor
			/// has run. It is therefore still null during Instantiate and only read later in
			/// GetDisplayValue.
			/// </summary>
			public cDataProviderBase DataProvider
			{
				get; private set;
			}

			public enumQuickActionSuccess? ResultCode
			{
				get; set;
			}

			public int? ErrorCode
			{
				get; set;
			}

			public string ErrorDescription
			{
				get; set;
			}

			public bool IsError
			{
				get; private set;
			}

			/// <summary>
			/// Reads a column type token of the form {"Name": ..., "Type": ...}. For example,
			/// {"Name":"FreeSpace","Type":"ByteData"} yields ("FreeSpace", ByteData). A missing or
			/// unparsable Type keeps value 0, a missing Name keeps an empty key, and an exception
			/// returns the default pair with a null key.
			/// </summary>
			internal static KeyValuePair<string, enumHealthCardDisplayTypes> GetDisplayType(dynamic columnTypeObject)
			{
				KeyValuePair<string, enumHealthCardDisplayTypes> result = new();
				try
				{
					// Converting to object turns a JObject token into a dynamic object whose
					// members are JTokens, so Name and Type are checked as JValue before use.
					dynamic Object = columnTypeObject.ToObject<object>();
					string key = string.Empty;
					enumHealthCardDisplayTypes value = 0;
					if (Object.Name != null)
					{
						if (Object.Name is JValue jv)
						{
							key = jv.Value.ToString();
						}
					}
					if (Object.Type != null)
					{
						if (Object.Type is JValue jv && Enum.TryParse<enumHealthCardDisplayTypes>(jv.Value.ToString(), out enumHealthCardDisplayTypes parsedValue))
						{
							value = parsedValue;
						}
					}
					result = new(key, value);
				}
				catch (Exception ex)
				{
					cLogManager.LogException(ex);
				}
				return result;
			}

			/// <summary>
			/// Returns null for a null output, an empty array or a failed parse. Callers treat null
			/// as nothing to show.
			/// </summary>
			public static cQuickActionOutput GetQuickActionOutput(cF4sdQuickActionRevision.cOutput scriptOutput, cDataProviderBase dataProvider)
			{
				if (scriptOutput is null)
				{
					return null;
				}
				try
				{
					
					if (scriptOutput?.Values == null)
					{
						return new cQuickActionOutputSingle(scriptOutput)
						{
							DataProvider = dataProvider
						};
					}

					// Each array element is one table row. Only JObject elements become rows;
					// other elements are dropped, and an element that fails to convert is logged
					// and skipped.
					if (scriptOutput.Values is JArray jArray)
					{
						List<object> valueArray = jArray.ToObject<List<object>>();
						if (valueArray != null && valueArray.Count > 0)
						{
							cQuickActionOutputList qaList = new (scriptOutput)
							{
								DataProvider = dataProvider
							};
							// Row cells keep the property order of the JSON object, and that order
							// becomes the column index used by
							// cQuickActionOutputList.GetDisplayValue.
							foreach (object valueObject in valueArray)
							{
								if (valueObject is JObject valueObj)
								{
									try
									{
										Dictionary<string, object> valueSection = valueObj.ToObject<Dictionary<string, object>>();
										qaList.Values.Add(valueSection.ToList());
									}
									catch (Exception ex)
									{
										cLogManager.LogException(ex);
									}
								}
							}
							return qaList;
						}
						// An empty array gives no output at all rather than an empty list.
						return null;
					}

					if (scriptOutput?.Values is JObject)
					{
						try
						{
							return new cQuickActionOutputObject(scriptOutput)
							{
								DataProvider = dataProvider
							};
						}
						catch (Exception ex)
						{
							cLogManager.LogException(ex);
							return null;
						}
					}
					
					return new cQuickActionOutputSingle(scriptOutput)
					{
						DataProvider = dataProvider
					};
				}
				catch (Exception ex)
				{
					cLogManager.LogException(ex);
				}
				return null;
			}

			/// <summary>
			/// Returns true only when both parts hold. First, the result code is null, Failed or
			/// PartiallySucceeded. Second, the error code is null or nonzero, or an error
			/// description is present. So a Succeeded result is never an error. Failed with error
			/// code 0 and no description is not an error. A null output counts as an error.
			/// </summary>
			public static bool CheckError(cF4sdQuickActionRevision.cOutput quickActionOutput)
			{
				if ((quickActionOutput?.ResultCode == null || (quickActionOutput?.ResultCode is null || quickActionOutput?.ResultCode == enumQuickActionSuccess.Failed) || (quickActionOutput?.ResultCode is not null && quickActionOutput?.ResultCode == enumQuickActionSuccess.PartiallySucceeded)) && (quickActionOutput?.ErrorCode == null || (quickActionOutput?.ErrorCode is not null && quickActionOutput?.ErrorCode != 0) || !string.IsNullOrEmpty(quickActionOutput?.ErrorDescription)))
				{
					return true; ;
				}
				return false;
			}
		}

		/// <summary>
		/// Holds one value, either the raw scalar or the first property of an object.
		/// </summary>
		public class cQuickActionOutputSingle : cQuickActionOutput
		{
			public cQuickActionOutputSingle(cF4sdQuickActionRevision.cOutput scriptOutput) : base(scriptOutput)
			{
				this.Instantiate(scriptOutput);
			}

			public enumHealthCardDisplayTypes DisplayType
			{
				get; set;
			}

			public string Key
			{
				get; set;
			}

			public object Value
			{
				get; set;
			}

			/// <summary>
			/// Value starts as the raw Values token. For a JObject, the first property supplies Key
			/// and Value. An empty object makes the index access throw; that is logged, leaving Key
			/// null and Value as the whole object.
			/// </summary>
			private void Instantiate(cF4sdQuickActionRevision.cOutput scriptOutput)
			{
				try
				{
					this.Value = scriptOutput.Values;
					if (scriptOutput.Values is JObject valuesObj)
					{
						string pickedName = null;
						try
						{
							Dictionary<string, object> values = valuesObj.ToObject<Dictionary<string, object>>();
							pickedName = values.Keys.ToList()[0];
							this.Key = pickedName;
							this.Value = values[pickedName];
						}
						catch (Exception ex)
						{
							cLogManager.LogException(ex);
						}

						// For an array of column types, the entry whose Name equals the picked key
						// sets DisplayType; if several match, the last one wins. A single
						// column-type object is applied without comparing its name.
						if (scriptOutput.ColumnTypes is JArray columnTypesArr)
						{
							List<object> columnTypes = columnTypesArr.ToObject<List<object>>();
							if (columnTypes != null && columnTypes.Count > 0)
							{
								foreach (dynamic columnType in columnTypes)
								{
									dynamic Object = GetDisplayType(columnType);
									if (Object.Key == pickedName)
									{
										this.DisplayType = Object.Value;
									}
								}
							}
						}
						else if (scriptOutput.ColumnTypes is JObject columnTypesObj)
						{
							try
							{
								KeyValuePair<string, enumHealthCardDisplayTypes> columnType = GetDisplayType(columnTypesObj);
								this.DisplayType = columnType.Value;
							}
							catch (Exception ex)
							{
								cLogManager.LogException(ex);
							}
						}
					}
				}
				catch (Exception ex)
				{
					cLogManager.LogException(ex);
				}
			}

			/// <summary>
			/// Steps run in order, each able to override the one before. The value is first
			/// formatted with DisplayType, then with the formatting's own DisplayType, then
			/// replaced by a translation. An exception returns whatever was computed before it,
			/// possibly null.
			/// </summary>
			public string GetDisplayValue(Dictionary<string, cColumnOutputFormatting> columnOutputFormattings)
			{
				String displayValue = null;
				try
				{
					displayValue = cHealthCardStateBase.GetDisplayValue(this.Value, this.DisplayType);
					cColumnOutputFormatting formatting = null;
					// Without a key there is no name to look up, so the first configured
					// formatting is used.
					if (string.IsNullOrEmpty(this.Key)) 
					{
						formatting = columnOutputFormattings?.Values.FirstOrDefault();
					}
					else
					{
						columnOutputFormattings?.TryGetValue(this.Key, out formatting);
					}
					if (formatting is not null)
					{
						if (formatting.DisplayType.HasValue)
						{
							displayValue = cHealthCardStateBase.GetDisplayValue(this.Value, formatting.DisplayType.Value);
						}
						if (formatting.Translation is not null)
						{
							ITranslatorObject translationObject = cF4SDHealthCardConfig.GetTranslationsWithName(this.DataProvider?.HealthCardDataHelper?.SelectedHealthCard, formatting.Translation);
							if (translationObject is not null)
							{
								if (translationObject is cHealthCardTranslator defaultTranslator)
								{
									// Starts from the default translation, or the raw value text
									// when there is none. Any translation listing the value,
									// compared case-insensitively, replaces it, and the last match
									// wins.
									displayValue = defaultTranslator.DefaultTranslation?.Translation.GetValue() ?? this.Value.ToString();
									foreach (var translation in defaultTranslator.Translations)
									{
										if (translation.Values.Any(value => value.Equals(this.Value.ToString(), StringComparison.InvariantCultureIgnoreCase)))
										{
											displayValue = translation.Translation.GetValue();
										}
									}
								}

							}
						}
					}
				}
				catch (Exception ex)
				{
					cLogManager.LogException(ex);
				}
				return displayValue;
			}
		}

		/// <summary>
		/// Holds every property of a JSON object as an ordered key and value pair. Values keep the
		/// JToken values unchanged.
		/// </summary>
		public class cQuickActionOutputObject : cQuickActionOutput
		{
			public Dictionary<string, enumHealthCardDisplayTypes> DisplayTypes { get; set; } = new();
			public List<KeyValuePair<string, object>> Values { get; set; } = new();

			public cQuickActionOutputObject(cF4sdQuickActionRevision.cOutput scriptOutput) : base(scriptOutput)
			{
				try
				{
					this.InstantiateDisplayTypes(scriptOutput);
					this.InstantiateValues(scriptOutput);
				}
				catch (Exception ex)
				{
					cLogManager.LogException(ex);
				}
			}

			private void InstantiateDisplayTypes(cF4sdQuickActionRevision.cOutput scriptOutput)
			{
				try
				{
					if (scriptOutput.ColumnTypes is JArray columnTypesArr)
					{
						List<object> columnTypes = columnTypesArr.ToObject<List<object>>();
						if (columnTypes != null && columnTypes.Count > 0)
						{
							foreach (dynamic columnType in columnTypes)
							{
								dynamic Object = GetDisplayType(columnType);
								// Repeated column names overwrite each other in DisplayTypes, so
								// the last entry for a name wins.
								this.DisplayTypes[Object.Key] = Object.Value;
							}
						}
					}
					else if (scriptOutput.ColumnTypes is JObject columnTypesObj)
					{
						try
						{
							KeyValuePair<string, enumHealthCardDisplayTypes> columnType = GetDisplayType(columnTypesObj);
							this.DisplayTypes[columnType.Key] = columnType.Value;
						}
						catch (Exception ex)
						{
							cLogManager.LogException(ex);
						}
					}
				}
				catch (Exception ex)
				{
					cLogManager.LogException(ex);
				}
			}

			private void InstantiateValues(cF4sdQuickActionRevision.cOutput scriptOutput)
			{
				try
				{
					if (scriptOutput.Values is not JObject valuesObject)
						return;
					
					if (valuesObject.Properties() is null)
						return;
					
					foreach (var jProperty in valuesObject.Properties())
					{
						this.Values.Add(new KeyValuePair<string, object>(jProperty.Name, jProperty.Value));
					}
					
				}
				catch (Exception ex)
				{
					cLogManager.LogException(ex);
				}
			}

			/// <summary>
			/// An index at or past the end returns null, and a Hidden formatting returns an empty
			/// string. Otherwise the value is formatted with the column's display type, which is 0
			/// when the column is not listed. A configured display type and translation then
			/// override it, in the same order as in cQuickActionOutputSingle.
			/// </summary>
			public string GetDisplayValue(int index, Dictionary<string, cColumnOutputFormatting> ColumnOutputFormattings)
			{
				string displayValue = null;
				try
				{
					if (this.Values.Count <= index)
					{
						return null;
					}
					KeyValuePair<string, object> selectedItem = this.Values[index];
					enumHealthCardDisplayTypes displayType = 0;
					this.DisplayTypes.TryGetValue(selectedItem.Key, out displayType);

					displayValue = cHealthCardStateBase.GetDisplayValue(selectedItem.Value, displayType);
					if (ColumnOutputFormattings != null && ColumnOutputFormattings.TryGetValue(selectedItem.Key, out cColumnOutputFormatting formatting))
					{
						if (formatting.Hidden)
						{
							return string.Empty;
						}
						if (formatting.DisplayType.HasValue)
						{
							displayValue = cHealthCardStateBase.GetDisplayValue(selectedItem.Value, formatting.DisplayType.Value);
						}
						if (formatting.Translation is not null)
						{
							ITranslatorObject translationObject = cF4SDHealthCardConfig.GetTranslationsWithName(this.DataProvider?.HealthCardDataHelper?.SelectedHealthCard, formatting.Translation);
							if (translationObject is not null)
							{
								if (translationObject is cHealthCardTranslator defaultTranslator)
								{
									displayValue = defaultTranslator.DefaultTranslation?.Translation.GetValue() ?? selectedItem.Value.ToString();
									foreach (var translation in defaultTranslator.Translations)
									{
										if (translation.Values.Any(value => value.Equals(selectedItem.Value.ToString(), StringComparison.InvariantCultureIgnoreCase)))
										{
											displayValue = translation.Translation.GetValue();
										}
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					cLogManager.LogException(ex);
				}
				return displayValue;
			}
		}

		/// <summary>
		/// Table of rows of key and value cells. Rows are filled by GetQuickActionOutput after
		/// construction; only the display types are read here.
		/// </summary>
		public class cQuickActionOutputList : cQuickActionOutput
		{
			public Dictionary<string, enumHealthCardDisplayTypes> DisplayTypes { get; set; } = new();
			public List<List<KeyValuePair<string, object>>> Values { get; set; } = new();

			public cQuickActionOutputList(cF4sdQuickActionRevision.cOutput scriptOutput) : base(scriptOutput)
			{
				this.InstantiateDisplayTypes(scriptOutput);
			}

			private void InstantiateDisplayTypes(cF4sdQuickActionRevision.cOutput scriptOutput)
			{
				try
				{
					if (scriptOutput.ColumnTypes is JArray columnTypesArr)
					{
						List<object> columnTypes = columnTypesArr.ToObject<List<object>>();
						if (columnTypes != null && columnTypes.Count > 0)
						{
							foreach (dynamic columnType in columnTypes)
							{
								dynamic Object = GetDisplayType(columnType);
								this.DisplayTypes[Object.Key] = Object.Value;
							}
						}
					}
					else if (scriptOutput.ColumnTypes is JObject columnTypesObj)
					{
						try
						{
							KeyValuePair<string, enumHealthCardDisplayTypes> columnType = GetDisplayType(columnTypesObj);
							this.DisplayTypes[columnType.Key] = columnType.Value;
						}
						catch (Exception ex)
						{
							cLogManager.LogException(ex);
						}
					}
				}
				catch (Exception ex)
				{
					cLogManager.LogException(ex);
				}
			}

			/// <summary>
			/// An out-of-range row or column throws inside the try, is logged, and null is
			/// returned. A Hidden column gives an empty string so the cell stays blank.
			/// </summary>
			public string GetDisplayValue(int row, int column, Dictionary<string, cColumnOutputFormatting> ColumnOutputFormattings)
			{
				string displayValue = null;
				try
				{
					enumHealthCardDisplayTypes displayType = 0;
					this.DisplayTypes.TryGetValue(this.Values[row][column].Key,  out displayType);

					displayValue = cHealthCardStateBase.GetDisplayValue(this.Values[row][column].Value, displayType);
					if (ColumnOutputFormattings != null && ColumnOutputFormattings.TryGetValue(this.Values[row][column].Key, out cColumnOutputFormatting formatting))
					{
						if (formatting.Hidden)
						{
							return string.Empty;
						}
						if (formatting.DisplayType.HasValue)
						{
							displayValue = cHealthCardStateBase.GetDisplayValue(this.Values[row][column].Value, formatting.DisplayType.Value);
						}
						if (formatting.Translation is not null)
						{
							ITranslatorObject translationObject = cF4SDHealthCardConfig.GetTranslationsWithName(this.DataProvider?.HealthCardDataHelper?.SelectedHealthCard, formatting.Translation);
							if (translationObject is not null)
							{
								if (translationObject is cHealthCardTranslator defaultTranslator)
								{
									displayValue = defaultTranslator.DefaultTranslation?.Translation.GetValue() ?? this.Values[row].ToList()[column].Value.ToString();
									foreach (var translation in defaultTranslator.Translations)
									{
										if (translation.Values.Any(value => value.Equals(this.Values[row].ToList()[column].Value.ToString(), StringComparison.InvariantCultureIgnoreCase)))
										{
											displayValue = translation.Translation.GetValue();
										}
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					cLogManager.LogException(ex);
				}
				return displayValue;
			}
		}

		/// <summary>
		/// One measured value with its reading before and after the run. Display selects both the
		/// formatting and whether a difference exists.
		/// </summary>
		public class cQuickActionMeasureValue
		{
			public int Id { get; set; }
			public cMultiLanguageDictionary Names { get; set; }
			public object Value { get; set; }
			public object PostValue { get; set; }
			/// <summary>
			/// Only numeric display types produce a difference, computed as post minus pre. For
			/// example, Value 80 and PostValue 95 give 15.0. It is null for other types or when
			/// either side does not convert to a double.
			/// </summary>
			public object Difference
			{
				get
				{
					switch (this.Display)
					{
						case enumHealthCardDisplayTypes.Number:
						case enumHealthCardDisplayTypes.CountSimple:
						case enumHealthCardDisplayTypes.CountDetailed:
						case enumHealthCardDisplayTypes.Percent:
						case enumHealthCardDisplayTypes.ByteData:
							var old = cF4SDHealthCardRawData.GetDouble(this.Value);
							var post = cF4SDHealthCardRawData.GetDouble(this.PostValue);
							if (old.HasValue && post.HasValue)
							{
								return post - old;
							}
							break;
					}
					return null;
				}
			}
			public enumHealthCardDisplayTypes Display { get; set; }
		}

		/// <summary>
		/// A new model rebuilds the step rows, hides the copy button until a run finishes, hands its
		/// parameters to the parameter section and re-enables it, as RunQuickAction disables it.
		/// </summary>
		private static void QuickActionDataChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not QuickActionStatusMonitor statusUc) return;

			if (e.NewValue is cQuickActionStatusMonitorModel quickActionData)
			{
				statusUc.SetQuickActionCompletionSteps(quickActionData.ActionSteps);
				
				statusUc.CopyButton.Visibility = Visibility.Collapsed;
				statusUc.AdjustableParameterSectionUc.AdjustableParameters = quickActionData.QuickActionParameters;
				statusUc.AdjustableParameterSectionUc.ToggleIsActive(true);
				
			}
		}

		/// <summary>
		/// Default null. Assigning a list renders it through QuickActionMeasureValuesChanged, while
		/// assigning null leaves the grid unchanged.
		/// </summary>
		public static readonly DependencyProperty MeasureValuesProperty =
		   DependencyProperty.Register(nameof(MeasureValues),
			   typeof(List<cQuickActionMeasureValue>),
			   typeof(QuickActionStatusMonitor),
			   new PropertyMetadata(null, QuickActionMeasureValuesChanged));

		public List<cQuickActionMeasureValue> MeasureValues
		{
			get => (List<cQuickActionMeasureValue>)GetValue(MeasureValuesProperty);
			set => SetValue(MeasureValuesProperty, value);
		}

		/// <summary>
		/// Invoked by both the mouse and the touch close handlers; nothing happens when it is not
		/// set.
		/// </summary>
		public Action CloseButtonClickedAction { get; set; }
		#endregion
		#region events  
		#endregion
		#region delegates
		public delegate void UiActionEventHandlerDelegate(object sender, QuickActionEventArgs args);
		#endregion
		#region constructor + destructor
		/// <summary>
		/// InitializeComponent must run first so the named elements exist. The handler is attached
		/// to the initial collection because the setter is not used for it.
		/// </summary>
		public QuickActionStatusMonitor()
		{

			this.InitializeComponent();

			this.tokenSource = new CancellationTokenSource();

			this.QuickActionOutputs.CollectionChanged += this.QuickActionOutputsChanged;
		}


		/// <summary>
		/// Wired to IsVisibleChanged in the markup, so BlurInvoker is told each time the control
		/// appears or disappears.
		/// </summary>
		public void BlurInvoker_IsActiveChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			BlurInvoker.InvokeVisibilityChanged(this, new EventArgs());
		}
		public bool BlurInvoker_IsActive
		{
			get
			{
				return this.IsVisible;
			}
		}

		private static void QuickActionMeasureValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not QuickActionStatusMonitor statusUc) return;

			// Rejects null, so UpdateQuickActionMeasureValues is only reached with a real list.
			if (e.NewValue is not List<cQuickActionMeasureValue> measureValues) return;

			statusUc.UpdateQuickActionMeasureValues(measureValues);
		}
		#endregion
		#region public override 
		/// <summary>
		/// Rebuilds the step rows from scratch. Each status icon binds to
		/// QuickActionData.ActionSteps[i].Status, or SubSteps[j].Status, through the named root
		/// element, so icons follow status changes without further calls. The indexes come from
		/// IndexOf, so the list must keep its order while bound.
		/// </summary>
		public void SetQuickActionCompletionSteps(List<cQuickActionStatusMonitorModel.cQuickActionStep> ActionSteps)
		{
			try
			{
				// Also resets the execute button, which unlocks it after a Success or Failed
				// finish disabled hit testing.
				this.ResetExecuteButton();
				foreach (UIElement child in this.CompletionStatusPanel.Children)
				{
					if (child is Panel panel)
					{
						foreach (UIElement icon in panel.Children)
						{
							if (icon is AdaptableIcon.AdaptableIcon adaptableIcon)
							{
								// Bindings on the old icons are cleared before they are discarded,
								// so they stop following the model's step statuses.
								BindingOperations.ClearBinding(adaptableIcon, AdaptableIcon.AdaptableIcon.SelectedInternIconProperty);
								BindingOperations.ClearBinding(adaptableIcon, AdaptableIcon.AdaptableIcon.SelectedInternGifProperty);
								BindingOperations.ClearBinding(adaptableIcon, AdaptableIcon.AdaptableIcon.SelectedMaterialIconProperty);
							}

							if (icon is Panel subPanel)
							{
								foreach (UIElement subIcon in subPanel.Children)
								{
									if (subIcon is AdaptableIcon.AdaptableIcon subAdaptableIcon)
									{
										BindingOperations.ClearBinding(subAdaptableIcon, AdaptableIcon.AdaptableIcon.SelectedInternIconProperty);
										BindingOperations.ClearBinding(subAdaptableIcon, AdaptableIcon.AdaptableIcon.SelectedInternGifProperty);
										BindingOperations.ClearBinding(subAdaptableIcon, AdaptableIcon.AdaptableIcon.SelectedMaterialIconProperty);
									}
								}
							}
						}
					}
				}
				this.CompletionStatusPanel.Children.Clear();
				// With no steps the panel stays empty and nothing else is built.
				if (ActionSteps == null || ActionSteps.Count < 1)
				{
					return;
				}
				foreach (cQuickActionStatusMonitorModel.cQuickActionStep step in ActionSteps)
				{
					DockPanel stepPanel = new ()
					{
						Margin = new Thickness(0, 2.5, 0, 2.5),
						LastChildFill = false
					};
					DockPanel.SetDock(stepPanel, Dock.Top);

					AdaptableIcon.AdaptableIcon stepStatusIcon = new ()
					{
						IconHeight = 12,
						IconWidth = 12,
						BorderPadding = new (0)
					};
					Binding stepIconBinding = new ($"QuickActionData.ActionSteps[{ActionSteps.IndexOf(step)}].Status")
					{
						ElementName = "QuickActionStatusMonitorUc",
						Converter = this.revisionStatusToIconConverter
					};
					stepStatusIcon.SetBinding(AdaptableIcon.AdaptableIcon.SelectedInternIconProperty, stepIconBinding); 
					stepStatusIcon.SetBinding(AdaptableIcon.AdaptableIcon.SelectedInternGifProperty, stepIconBinding); 
					stepStatusIcon.SetBinding(AdaptableIcon.AdaptableIcon.SelectedMaterialIconProperty, stepIconBinding);
					TextBlock stepNameBlock = new ()
					{
						Text = step.DisplayName,
						Margin = new Thickness(5, 0, 5, 0)
					};

					DockPanel.SetDock(stepStatusIcon, Dock.Left);
					DockPanel.SetDock(stepNameBlock, Dock.Left);
					stepPanel.Children.Add(stepStatusIcon);
					stepPanel.Children.Add(stepNameBlock);
					this.CompletionStatusPanel.Children.Add(stepPanel);

					// Sub-steps get an indented panel that starts collapsed and carries the step's
					// QuickActionName in Tag.
					if (step.SubSteps?.Count > 0)
					{
						StackPanel subStepPanel = new ()
						{
							Margin = new Thickness(25, 0, 0, 0),
							Visibility = Visibility.Collapsed,
							Tag = step.QuickActionName
						};
						DockPanel.SetDock(subStepPanel, Dock.Top);
						foreach (cQuickActionStatusMonitorModel.cQuickActionStep subStep in step.SubSteps)
						{
							DockPanel subStepRowPanel = new ()
							{
								Margin = new Thickness(0, 2.5, 0, 2.5),
								LastChildFill = false
							};
							DockPanel.SetDock(subStepRowPanel, Dock.Top);

							AdaptableIcon.AdaptableIcon subStatusIcon = new ()
							{
								IconHeight = 12,
								IconWidth = 12,
								BorderPadding = new (0)
							};
							Binding subStepIconBinding = new ($"QuickActionData.ActionSteps[{ActionSteps.IndexOf(step)}].SubSteps[{step.SubSteps.IndexOf(subStep)}].Status")
							{
								ElementName = "QuickActionStatusMonitorUc",
								Converter = this.revisionStatusToIconConverter
							};
							subStatusIcon.SetBinding(AdaptableIcon.AdaptableIcon.SelectedInternIconProperty, subStepIconBinding);
							subStatusIcon.SetBinding(AdaptableIcon.AdaptableIcon.SelectedInternGifProperty, subStepIconBinding);
							subStatusIcon.SetBinding(AdaptableIcon.AdaptableIcon.SelectedMaterialIconProperty, subStepIconBinding);
							TextBlock subStepNameBlock = new ()
							{
								Text = subStep.DisplayName,
								Margin = new Thickness(5, 0, 5, 0)
							};

							DockPanel.SetDock(subStatusIcon, Dock.Left);
							DockPanel.SetDock(subStepNameBlock, Dock.Left);
							subStepRowPanel.Children.Add(subStatusIcon);
							subStepRowPanel.Children.Add(subStepNameBlock);
							
							subStepPanel.Children.Add(subStepRowPanel);
						}
						this.CompletionStatusPanel.Children.Add(subStepPanel);
					}
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex);
			}
		}

		/// <summary>
		/// Builds one grid row per measure value: name, pre value, arrow, bold post value, and a
		/// delta when Difference is not null. For example, Value 80 and PostValue 95 with Number
		/// display show both values and a delta of 15, each formatted by GetDisplayValue.
		/// </summary>
		private void UpdateQuickActionMeasureValues(List<cQuickActionMeasureValue> measureValues)
		{
			try
			{
				this.MeasureValueGrid.Children.Clear();
				this.MeasureValueGrid.RowDefinitions.Clear();
				// An empty list leaves the grid cleared.
				if (measureValues?.Count <= 0)
				{
					return;
				}
				for (int i = 0; i < measureValues.Count; i++)
				{
					var measureValue = measureValues[i];
					this.MeasureValueGrid.RowDefinitions.Add(new());

					WrapPanel measureValueWrapPanel = new ()
					{
						Orientation = Orientation.Horizontal
					};

					Border measureValueNameBlockBorder = new ()
					{
						Padding = new Thickness(5, 2.5, 5, 2.5)
					};
					// FindResource throws if the style is missing. The catch logs it and stops the
					// remaining rows, leaving the rows already added.
					TextBlock measureValueNameBlock = new ()
					{
						Text = measureValue.Names.GetValue(),
						TextWrapping = TextWrapping.Wrap, 
						VerticalAlignment = VerticalAlignment.Center,
						Style = (Style)this.FindResource("DetailsPage.DataHistory.TitleColumn.OverviewTitle")
					};
					measureValueNameBlockBorder.Child = measureValueNameBlock;
					measureValueWrapPanel.Children.Add(measureValueNameBlockBorder);
					TextBlock measureValuePreValueBlock = new ()
					{
						Text = cHealthCardStateBase.GetDisplayValue(measureValue.Value, measureValue.Display),
						Margin = new Thickness(5, 2.5, 5, 2.5), 
						VerticalAlignment = VerticalAlignment.Center, 
						FontWeight = FontWeights.Normal,
						Style = (Style)this.FindResource("DetailsPage.DataHistory.TitleColumn.OverviewTitle")
					};
					measureValueWrapPanel.Children.Add(measureValuePreValueBlock);
					TextBlock measureValueArrowBlock = new ()
					{
						Text = "➜", 
						VerticalAlignment = VerticalAlignment.Center,
						Style = (Style)this.FindResource("DetailsPage.DataHistory.TitleColumn.OverviewTitle")
					};
					measureValueWrapPanel.Children.Add(measureValueArrowBlock);
					TextBlock measureValuePostValueBlock = new ()
					{
						Text = cHealthCardStateBase.GetDisplayValue(measureValue.PostValue, measureValue.Display),
						Margin = new Thickness(5, 2.5, 5, 2.5), 
						VerticalAlignment = VerticalAlignment.Center, 
						FontWeight = FontWeights.Bold,
						Style = (Style)this.FindResource("DetailsPage.DataHistory.TitleColumn.OverviewTitle")
					};
					measureValueWrapPanel.Children.Add(measureValuePostValueBlock);
					if (measureValue.Difference != null)
					{
						TextBlock measureValueDifferenceBlock = new ()
						{
							Text = "(∆ " + cHealthCardStateBase.GetDisplayValue(measureValue.Difference, measureValue.Display) + ")",
							VerticalAlignment = VerticalAlignment.Center, 
							FontWeight = FontWeights.Normal,
							Style = (Style)this.FindResource("DetailsPage.DataHistory.TitleColumn.OverviewTitle")
						};
						measureValueWrapPanel.Children.Add(measureValueDifferenceBlock);
					}

					Grid.SetRow(measureValueWrapPanel, i);
					this.MeasureValueGrid.Children.Add(measureValueWrapPanel);
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex);
			}
		}

		/// <summary>
		/// Bubbling routed event raised once a run has returned, carrying the result in
		/// QuickActionEventArgs.
		/// </summary>
		public event RoutedEventHandler QuickActionFinished
		{
			add => AddHandler(QuickActionFinishedEvent, value);
			remove => RemoveHandler(QuickActionFinishedEvent, value);
		}
		public static readonly RoutedEvent QuickActionFinishedEvent =
			EventManager.RegisterRoutedEvent(nameof(QuickActionFinished),
				RoutingStrategy.Bubble,
				typeof(UiActionEventHandlerDelegate),
				typeof(QuickActionStatusMonitor));
		#endregion

		#region eventhandler
		#region buttons
		private void CloseButton_Click()
		{
			CloseButtonClickedAction?.Invoke();
		}

		private void CloseButton_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.CloseButton_Click();
		}

		private void CloseButton_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
		{
			this.CloseButton_Click();
			e.Handled = true;
		}
		#endregion
		#endregion

		#region private override
		/// <summary>
		/// Restores the run arrow. Clearing the local values of color, cursor and hit testing lets
		/// the style values apply again and makes the button clickable.
		/// </summary>
		private void ResetExecuteButton()
		{
			try
			{
				this.ExecuteButton.SelectedInternIcon = enumInternIcons.Arrow_Right_A2_16x26;
				this.ExecuteButton.SelectedMaterialIcon = null;
				this.ExecuteButton.BorderPadding = new(2.5);

				this.ExecuteButton.ClearValue(AdaptableIcon.AdaptableIcon.PrimaryIconColorProperty);
				this.ExecuteButton.ClearValue(CursorProperty);
				this.ExecuteButton.ClearValue(IsHitTestVisibleProperty);
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex);
			}
		}

		/// <summary>
		/// Signals the current token and resets the button at once. The awaited run still completes
		/// in RunQuickAction, which then raises the finished event.
		/// </summary>
		public void CancelQuickAction()
		{
			try
			{
				this.tokenSource.Cancel();
				this.quickActionIsRunning = false;
				this.ResetExecuteButton();
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex);
			}
		}

		/// <summary>
		/// Shows the cancel icon and marks every step Running, so all bound status icons switch
		/// before the remote call starts.
		/// </summary>
		private void VisualizeQuickActionStart()
		{
			try
			{
				this.ExecuteButton.ClearValue(AdaptableIcon.AdaptableIcon.PrimaryIconColorProperty);
				this.ExecuteButton.SelectedInternIcon = null;
				this.ExecuteButton.SelectedMaterialIcon = MaterialIcons.MaterialIconType.round_cancel;
				this.ExecuteButton.BorderPadding = new(0);
				cQuickActionStatusMonitorModel.cQuickActionStep.SetAllQuickActionStepStatuses(this.QuickActionData.ActionSteps, enumQuickActionRevisionStatus.Running);
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex);
			}
		}

		/// <summary>
		/// Leaves the button alone if the model was replaced during the run, because these statuses
		/// would then describe another action. Priority is Failed, then Canceled, then all Success.
		/// For example, [Success, Canceled] gives Canceled and [Success, Running] gives 0, and both
		/// reset the button. An empty step list counts as all Success.
		/// </summary>
		public void VisualizeQuickActionFinish()
		{
			if (this.HasQuickActionDataChangedSinceRun)
			{
				return;
			}
			enumQuickActionRevisionStatus resultStatus = 0;
			if (this.QuickActionData.ActionSteps.Any(step => step.Status == enumQuickActionRevisionStatus.Failed))
			{
				resultStatus = enumQuickActionRevisionStatus.Failed;
			}
			else if (this.QuickActionData.ActionSteps.Any(step => step.Status == enumQuickActionRevisionStatus.Canceled))
			{
				resultStatus = enumQuickActionRevisionStatus.Canceled;
			}
			else if (this.QuickActionData.ActionSteps.All(step => step.Status == enumQuickActionRevisionStatus.Success))
			{
				resultStatus = enumQuickActionRevisionStatus.Success;
			}

			switch (resultStatus)
			{
				// Success and Failed show a colored final icon and disable hit testing, so the
				// action cannot be started again until the steps are rebuilt.
				case enumQuickActionRevisionStatus.Success:
					this.ExecuteButton.SelectedMaterialIcon = null;
					this.ExecuteButton.SelectedInternIcon = enumInternIcons.Toggle;
					this.ExecuteButton.PrimaryIconColor = (SolidColorBrush)this.FindResource("Color.Green");
					this.ExecuteButton.IsHitTestVisible = false;
					break;
				case enumQuickActionRevisionStatus.Failed:
					this.ExecuteButton.SelectedMaterialIcon = null;
					this.ExecuteButton.SelectedInternIcon = enumInternIcons.Toggle_Close;
					this.ExecuteButton.PrimaryIconColor = (SolidColorBrush)this.FindResource("Color.Red");
					this.ExecuteButton.IsHitTestVisible = false;
					break;
				default:
					this.ResetExecuteButton();
					break;
			}
		}

		/// <summary>
		/// Steps: new token source, running flag set, start visuals, snapshot of the model, then
		/// parameters read and the section disabled when the action has parameters. Only after the
		/// awaited model run are the finished event, copy button and cleared flag applied.
		/// Exceptions are logged, and the finish visuals run in finally while this run is still
		/// the current one.
		/// </summary>
		public async Task RunQuickAction()
		{
			CancellationTokenSource runTokenSource = null;
			try
			{
				// The old source is disposed and replaced, so a cancel from an earlier run cannot
				// stop this one.
				this.tokenSource.Dispose();
				this.tokenSource = new CancellationTokenSource();
				runTokenSource = this.tokenSource;
				this.quickActionIsRunning = true;
				this.VisualizeQuickActionStart();
				// Must be taken before awaiting so HasQuickActionDataChangedSinceRun can detect a
				// model swapped during the run.
				this.tempQuickActionData = this.QuickActionData;
				Dictionary<cAdjustableParameter, object> DynamicParameterValues = null;
				if (this.QuickActionData.QuickActionParameters != null)
				{
					DynamicParameterValues = this.AdjustableParameterSectionUc.ParameterValues;
					this.AdjustableParameterSectionUc.ToggleIsActive(false);
				}
				var quickActionResult = await this.QuickActionData.RunQuickAction(this.tokenSource.Token, DynamicParameterValues);
				if (runTokenSource != this.tokenSource)
				{
					return;
				}

				this.RaiseEvent(new QuickActionEventArgs(QuickActionFinishedEvent, this)
				{
					QuickActionResult = quickActionResult
				});
				this.CopyButton.Visibility = Visibility.Visible;
				this.quickActionIsRunning = false;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex);
				if (runTokenSource == this.tokenSource)
				{
					this.quickActionIsRunning = false;
				}
			}
			finally
			{
				if (runTokenSource == this.tokenSource)
				{
					this.VisualizeQuickActionFinish();
				}

			}
		}

		/// <summary>
		/// The same button starts a run or cancels the running one, depending on
		/// quickActionIsRunning. Being async void, it is only an entry point from the input
		/// handlers; RunQuickAction catches its own exceptions.
		/// </summary>
		private async void ExecuteButton_Click()
		{
			if (quickActionIsRunning)
			{
				this.CancelQuickAction();
			}
			else
			{
				await this.RunQuickAction();
			}
		}

		private void ExecuteButton_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.ExecuteButton_Click();
		}

		private void ExecuteButton_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
		{
			this.ExecuteButton_Click();
			e.Handled = true;
		}

		/// <summary>
		/// Copies the logged result of the last run. It does nothing while a run is active, without
		/// a data provider, or while the check icon from the previous copy is still shown.
		/// </summary>
		private async Task CopyButton_Click()
		{
			try
			{
				if (this.quickActionIsRunning || this.DataProvider == null)
				{
					return;
				}

				// The check icon shows for 500 ms after a copy, so repeated clicks in that time
				// are ignored.
				if (this.CopyButton.SelectedInternIcon is enumInternIcons.Misc_Check)
				{
					return;
				}

				DataObject result = null;
				if (this.QuickActionData.QuickActionDefinition is cF4sdQuickActionChained)
				{
					// Counts successful steps and includes the next step unless it was canceled.
					// For example, [Success, Failed, Pending] gives 1, then 2 because the failed
					// step's log is included. [Success, Canceled] stays at 1. Three successes out
					// of three stay at 3.
					int lastFinishedStepIndex = this.QuickActionData.ActionSteps.Count(step => step.Status == enumQuickActionRevisionStatus.Success);
					if (this.QuickActionData.ActionSteps.Count > lastFinishedStepIndex && this.QuickActionData.ActionSteps[lastFinishedStepIndex].Status != enumQuickActionRevisionStatus.Canceled)
					{
						lastFinishedStepIndex++;
					}
					result = this.DataProvider.QuickActionProtocollHelper.GetLastProtocolledQuickActionResults(lastFinishedStepIndex);
				}
				else
				{
					result = this.DataProvider.QuickActionProtocollHelper.GetLastProtocolledQuickActionResult();
				}

				// The Windows Forms clipboard API takes the DataObject returned by the protocol
				// helper.
				System.Windows.Forms.Clipboard.SetDataObject(result);
				await cUtility.ChangeIconToCheck(this.CopyButton, 500);

			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex);
			}
		}

		/// <summary>
		/// Mouse and touch both route to the same copy logic, which guards against running and
		/// repeated clicks itself.
		/// </summary>
		private async void CopyButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			await this.CopyButton_Click();
		}

		private async void CopyButton_TouchDown(object sender, TouchEventArgs e)
		{
			e.Handled = true;
			await this.CopyButton_Click();
		}
		#endregion
	}
}
