/*
 * Shows the outcome of a quick action in this control: a celebration icon on success, an error
 * panel, and a grid built at run time from the output data. SetQuickActionOutputData is the only
 * entry point. It clears the result grid and decides the error panel with CheckError. It then has
 * cQuickActionOutput.GetQuickActionOutput sort the output into single, list or object form, and
 * lays that out as one text box, a header-plus-rows table, or label/value rows.
 * ColumnOutputFormattings, keyed by column name, supplies header names, hiding and per-cell
 * display text. Any exception is logged and swallowed.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using FasdCockpitBase.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace FasdDesktopUi.Basics.UserControls
{
    public partial class QuickActionStatusMonitorResultElement : UserControl
    {
        public QuickActionStatusMonitorResultElement()
        {
            InitializeComponent();
        }

        /// <summary>
        /// May be called again on the same instance, because the result grid is rebuilt on every
        /// call. With ColumnOutputFormattings null, raw keys are used as headers. The formatting
        /// dictionary is also passed on to the GetDisplayValue calls.
        /// </summary>
        public void SetQuickActionOutputData(cF4sdQuickActionRevision.cOutput OutputValue, cDataProviderBase DataProvider, Dictionary<string, cColumnOutputFormatting> ColumnOutputFormattings = null)
        {
            try{
                // Rows, columns and children from an earlier call must all go, or the new layout
                // would stack on top of the old one.
                QuickActionResultGrid.Children.Clear();
                QuickActionResultGrid.RowDefinitions.Clear();
                QuickActionResultGrid.ColumnDefinitions.Clear();

                if (OutputValue == null)
                    return;

                if (OutputValue?.ResultCode == enumQuickActionSuccess.SUCCESS)
                {
                    PartyPopperGif.Visibility = Visibility.Visible;
                }
                else
                    PartyPopperGif.Visibility = Visibility.Collapsed;
                // Inside the error panel, each of the three label/text pairs is shown or collapsed
                // on its own, so only the fields that carry information take up rows.
                if (QuickActionStatusMonitor.cQuickActionOutput.CheckError(OutputValue))
                {
                    // The result code is shown only when it is present and is neither SUCCESS nor
                    // PARTIAL_SUCCESS.
                    if (OutputValue?.ResultCode != null && OutputValue.ResultCode != enumQuickActionSuccess.SUCCESS && OutputValue.ResultCode != enumQuickActionSuccess.PARTIAL_SUCCESS)
                    {
                        ResultCodeLabel.Visibility = Visibility.Visible;
                        ResultCodeText.Visibility = Visibility.Visible;
                        ResultCodeText.Text = OutputValue?.ResultCode?.ToString();
                    }
                    else
                    {
                        ResultCodeLabel.Visibility = Visibility.Collapsed;
                        ResultCodeText.Visibility = Visibility.Collapsed;
                    }

                    // Zero counts as "no error", so it hides the row just like a missing value.
                    if (OutputValue?.ErrorCode != null && OutputValue?.ErrorCode != 0)
                    {
                        ErrorCodeLabel.Visibility = Visibility.Visible;
                        ErrorCodeText.Visibility = Visibility.Visible;
                        var errorCodeText = OutputValue?.ErrorCode?.ToString() ?? "";
                        if (OutputValue?.ErrorCode != null)
                        {
                            // The cast to uint makes a negative code print as its 32-bit bit
                            // pattern. For example, -1 gives "-1 (0xFFFFFFFF)" and 255 gives "255
                            // (0xFF)".
                            var errorCode = (uint)OutputValue.ErrorCode.Value;
                            var errorCodeHex = errorCode.ToString("X");
                            errorCodeText += $" (0x{errorCodeHex})";
                        }
                        ErrorCodeText.Text = errorCodeText;
                    }
                    else
                    {
                        ErrorCodeLabel.Visibility = Visibility.Collapsed;
                        ErrorCodeText.Visibility = Visibility.Collapsed;
                    }

                    if (!string.IsNullOrEmpty(OutputValue?.ErrorDescription))
                    {
                        ErrorDescrLabel.Visibility = Visibility.Visible;
                        ErrorDescrText.Visibility = Visibility.Visible;
                        ErrorDescrText.Text = OutputValue?.ErrorDescription;
                    }
                    else
                    {
                        ErrorDescrLabel.Visibility = Visibility.Collapsed;
                        ErrorDescrText.Visibility = Visibility.Collapsed;
                    }

                    QuickActionErrorContainer.Visibility = Visibility.Visible;
                }
                else
                {
                    QuickActionErrorContainer.Visibility = Visibility.Collapsed;
                }

                // The runtime type of the returned object selects one of the three layouts below.
                // Any other type leaves the grid empty.
                QuickActionStatusMonitor.cQuickActionOutput outputData = QuickActionStatusMonitor.cQuickActionOutput.GetQuickActionOutput(OutputValue, DataProvider);

                if (outputData is QuickActionStatusMonitor.cQuickActionOutputSingle singleOut)
                {
                    if (singleOut.Value == null) return;
                    var text = new TextBox();
                    var textValue = singleOut.GetDisplayValue(ColumnOutputFormattings);
                    // Whitespace-only text becomes null, so the box shows empty instead of blanks.
                    text.Text = !string.IsNullOrWhiteSpace(textValue) ? textValue : null;

                    QuickActionResultGrid.Children.Add(text);
                }
                else if (outputData is QuickActionStatusMonitor.cQuickActionOutputList listOut)
                {
                    // When the list has no rows, the method returns with the grid still empty and
                    // without any header.
                    if (listOut.Values?.Count <= 0) return;
                    var firstValue = listOut.Values[0];

                    // Row 0 holds the headers, and the column set is taken from the keys of the
                    // first data row.
                    QuickActionResultGrid.RowDefinitions.Add(new RowDefinition());
                    for (var i = 0; i < firstValue.Count; i++)
                    {
                        QuickActionResultGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
                        var element = new Border();

                        var headerText = firstValue[i].Key;
                        if (ColumnOutputFormattings != null &&
                            ColumnOutputFormattings.TryGetValue(headerText, out var overrideHeaderText))
                        {
                            // A hidden column keeps its grid column but gets an empty header. A
                            // formatting entry that is not hidden replaces the key with its
                            // configured name, falling back to "".
                            headerText = overrideHeaderText.Hidden ? string.Empty : overrideHeaderText.Names.GetValue(Default: "");
                        }
                        var text = new TextBlock { Text = headerText };

                        Grid.SetRow(element, 0);
                        Grid.SetColumn(element, i);
                        element.Child = text;

                        QuickActionResultGrid.Children.Add(element);
                    }

                    // Data rows go at row + 1 because row 0 is taken by the header. For example,
                    // data row 0 lands in grid row 1.
                    for (var row = 0; row < listOut.Values.Count; row++)
                    {
                        QuickActionResultGrid.RowDefinitions.Add(new RowDefinition());

                        for (var column = 0; column < listOut.Values[row].Count; column++)
                        {
                            var element = new Border();
                            // The display text comes from the output object per row and column,
                            // with the formatting dictionary passed along.
                            var text = listOut.GetDisplayValue(row, column, ColumnOutputFormattings);
                            var textBox = new TextBox { FontWeight = FontWeights.Normal };
                            textBox.Text = !string.IsNullOrWhiteSpace(text) ? text : null;

                            Grid.SetRow(element, row + 1);
                            Grid.SetColumn(element, column);
                            element.Child = textBox;

                            QuickActionResultGrid.Children.Add(element);
                        }
                    }
                }
                else if (outputData is QuickActionStatusMonitor.cQuickActionOutputObject objOut)
                {
                    // Object output is laid out vertically: column 0 holds the labels and column 1
                    // the values, one row per key.
                    if (objOut.Values?.Count <= 0) return;

                    QuickActionResultGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });

                    for (var row = 0; row < objOut.Values.Count; row++)
                    {
                        // The row is added before the hidden check. A skipped key therefore still
                        // takes an Auto-height row with no label, which keeps row indices aligned
                        // with the value loop below.
                        QuickActionResultGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                        var element = new Border();

                        var headerText = objOut.Values[row].Key;
                        if (ColumnOutputFormattings != null &&
                            ColumnOutputFormattings.TryGetValue(headerText, out var overrideHeaderText))
                        {
                            // A hidden key gets no label cell. Whether its value appears depends
                            // only on what GetDisplayValue returns below.
                            if (overrideHeaderText.Hidden) continue;
                            headerText = overrideHeaderText.Names.GetValue(Default: "");
                        }
                        var text = new TextBlock { Text = headerText };

                        Grid.SetColumn(element, 0);
                        Grid.SetRow(element, row);
                        element.Child = text;

                        QuickActionResultGrid.Children.Add(element);
                    }

                    // The value column is added only after all label rows exist, so the labels
                    // stay in column 0.
                    QuickActionResultGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });

                    for (var row = 0; row < objOut.Values.Count; row++)
                    {
                        var element = new Border();
                        var value = objOut.GetDisplayValue(row, ColumnOutputFormattings);
                        // An empty or whitespace value leaves its cell without any control, so
                        // that row shows only its label.
                        if(!string.IsNullOrWhiteSpace(value))
                        {
                            var textBox = new TextBox { FontWeight = FontWeights.Normal, Text = value };

                            Grid.SetRow(element, row);
                            Grid.SetColumn(element, 1);
                            element.Child = textBox;

                            QuickActionResultGrid.Children.Add(element);
                        }
                    }
                }
            } catch(System.Exception ex) {
                // A failure part-way through is logged, and whatever grid content was already
                // built stays in place.
                cLogManager.LogException(ex);
            }

        }
    }
}
