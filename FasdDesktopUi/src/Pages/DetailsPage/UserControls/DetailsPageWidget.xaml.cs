/*
 * Shows a list of widget values as a two-column grid: titles with optional action markers on the
 * left, and values on the right, each paired with a hidden in-place editor. Changing the geometry
 * rebuilds the row controls from the title and detail counts. Changing the data first grows the
 * rows if needed and sets margins and editors (UpdateWidgetControls), then writes texts, markers
 * and colours (RefreshData). Row i of every control list serves WidgetData[i]. Rows are added but
 * never removed on a data change, so rows beyond the data count are hidden instead. SetEditMode
 * later swaps values and editors for the rows that carry edit information.
 */
using LORDALIX.Logging;
using DormeTra.Enums;
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UiActions;
using FasdDesktopUi.Basics.UserControls;
using FasdDesktopUi.Pages.DetailsPage.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace FasdDesktopUi.Pages.DetailsPage.UserControls
{
    /// <summary>
    /// Interaction logic for DetailsPageWidget.xaml
    /// </summary>
    public partial class DetailsPageWidget : UserControl
    {
        /// <summary>
        /// Cached in UserControl_Initialized and given to every title or value text block created
        /// afterwards.
        /// </summary>
        private Style widgetTitleStyle;
        private Style widgetValueStyle;

        public DetailsPageWidget()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty WidgetGeometryProperty = DependencyProperty.Register(
            nameof(WidgetGeometry),
            typeof(DetailsPageWidgetGeometryModel),
            typeof(DetailsPageWidget),
            new PropertyMetadata(
                new DetailsPageWidgetGeometryModel(),
                new PropertyChangedCallback(GeometryChangedCallback)));

        /// <summary>
        /// The change counts only when a row count differs, so assigning a new geometry with the
        /// same counts keeps the existing controls. A null old or new value always counts as a
        /// change.
        /// </summary>
        private static bool DidGeometryDataChange(DependencyPropertyChangedEventArgs e)
        {
            bool isChanged = false;

            if (e.OldValue != null && e.NewValue != null)
            {
                var OldGeometryModel = e.OldValue as DetailsPageWidgetGeometryModel;
                var NewGeometryModel = e.NewValue as DetailsPageWidgetGeometryModel;

                isChanged |= !(NewGeometryModel.WidgetTitleCount == OldGeometryModel.WidgetTitleCount);
                isChanged |= !(NewGeometryModel.WidgetDetailCount == OldGeometryModel.WidgetDetailCount);
            }
            else
            {
                isChanged = true;
            }


            return isChanged;
        }

        /// <summary>
        /// On a real change, the four control lists and the grid's row definitions are cleared
        /// first, and then the rows are built for the new counts, so the lists and rows start again
        /// from index 0.
        /// </summary>
        private static void GeometryChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!DidGeometryDataChange(e)) return;

            var widget = d as DetailsPageWidget;

            widget.ClearControls();
           
            widget.InitializeWidgetGeometry();
        }

        public DetailsPageWidgetGeometryModel WidgetGeometry
        {
            get { return (DetailsPageWidgetGeometryModel)GetValue(WidgetGeometryProperty); }
            set { SetValue(WidgetGeometryProperty, value); }
        }


        /// <summary>
        /// The default list instance is created once at registration and is shared by every widget
        /// that never sets WidgetData.
        /// </summary>
        public static readonly DependencyProperty WidgetDataProperty = DependencyProperty.Register(
            nameof(WidgetData),
            typeof(List<cWidgetValueModel>),
            typeof(DetailsPageWidget),
            new PropertyMetadata(
                new List<cWidgetValueModel>(), 
                new PropertyChangedCallback(RefreshDataCallback)));

        /// <summary>
        /// The order matters: the row controls must exist before RefreshData writes into them by
        /// index.
        /// </summary>
        private static void RefreshDataCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var widget = d as DetailsPageWidget;

            widget?.UpdateWidgetControls();
            widget?.RefreshData();
        }

        public List<cWidgetValueModel> WidgetData
        {
            get { return (List<cWidgetValueModel>)GetValue(WidgetDataProperty); }
            set { SetValue(WidgetDataProperty, value); }
        }

        /// <summary>
        /// Each Update step catches and logs its own exceptions, so a failure in one step does not
        /// stop the steps after it.
        /// </summary>
        private void UpdateWidgetControls()
        {
            var logMethod = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(logMethod);

            try
            {
                // A null list leaves every existing control as it was.
                if (WidgetData == null) return;

                UpdateWidgetTitleControls();
                UpdateWidgetValueControls();
                UpdateEditControls();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                cLogManager.LogMethodEnd(logMethod);
            }
        }
        
        /// <summary>
        /// Both lists are index-aligned with WidgetData and with the grid rows. Entry i is the
        /// title text block and function marker of row i, and both sit in the same StackPanel.
        /// </summary>
        private readonly List<FrameworkElement> TitleControls = new List<FrameworkElement>();
        private readonly List<FunctionMarker> TitleFunctionMarkerControls = new List<FunctionMarker>();

        /// <summary>
        /// The controls only grow, to at least WidgetData.Count. Extra rows left from larger data
        /// stay in place, and RefreshWidgetTitles hides them.
        /// </summary>
        private void UpdateWidgetTitleControls()
        {
            try
            {
                // Make sure to have exact as many Widget title controls as we have to show
                if (TitleControls.Count < WidgetData.Count)
                {
                    SetUpTitleRows(WidgetData.Count - TitleControls.Count);
                }

                // The margin goes on the parent StackPanel rather than on the text block, so it
                // also shifts the function marker of that row.
                foreach (var titleControl in TitleControls)
                {
                    var grid = titleControl.Parent as FrameworkElement;

                    if (grid != null)
                    {
                        grid.Margin = new Thickness(0, 0, 10, 0);
                    }
                }

                // The first row gets an extra 15 of top space. If there are no title rows, First
                // throws, and the catch below logs the exception.
                var firstTitleControl = TitleControls.First().Parent as FrameworkElement;

                if (firstTitleControl != null)
                {
                    firstTitleControl.Margin = new Thickness(0, 15, 10, 0);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// Index i holds the value text block for WidgetData[i]. It shares grid row i and column 1
        /// with EditControls[i].
        /// </summary>
        private readonly List<FrameworkElement> ValueControls = new List<FrameworkElement>();

        private void UpdateWidgetValueControls()
        {
            try
            {
                // Make sure to have exact as many Widget value controls as we have to show
                if (ValueControls.Count < WidgetData.Count)
                {
                    SetUpValueRows(WidgetData.Count - ValueControls.Count);
                }

                // The top margin of 15 matches the first title row, so the first value lines up
                // with its title.
                if (ValueControls.FirstOrDefault() != null)
                {
                    ValueControls.First().Margin = new Thickness(10, 15, 10, 0);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// One editor per value row, created together with the value text block in SetUpValueRows.
        /// The editors start hidden and are only shown by SetEditMode.
        /// </summary>
        private readonly List<EditWidgetValueControl> EditControls = new List<EditWidgetValueControl>();

        /// <summary>
        /// This loop runs on every data change. It hides every editor and resets its margin, so a
        /// data refresh always leaves the widget showing values and not editors.
        /// </summary>
        private void UpdateEditControls()
        {
            try
            {
                for (int i = 0; i < EditControls.Count; i++)
                {
                    var editControl = EditControls[i];

                    // Editors without a matching data entry are left untouched.
                    if (WidgetData.Count <= i) continue;

                    // Make sure to set the correct margins

                    if (i == 0)
                    {
                        editControl.Margin = new Thickness(10, 15, 10, 0);
                    }
                    else
                    {
                        editControl.Margin = new Thickness(10, 0, 10, 0);
                    }
                    
                    // Update and show edit controls
                    var widgetValueData = WidgetData[i];

                    editControl.Visibility = Visibility.Hidden;

                    // If the entry has no edit information, the editor keeps whatever information
                    // it was given before. SetEditMode ignores such rows anyway.
                    if (widgetValueData.EditValueInformation != null)
                    {
                        editControl.EditableValueInformation = widgetValueData.EditValueInformation;
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// Runs after UpdateWidgetControls, so each control list has at least WidgetData.Count
        /// entries.
        /// </summary>
        private void RefreshData()
        {
            var logMethod = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(logMethod);

            try
            {
                if (WidgetData == null) return;

                RefreshWidgetTitles();

                RefreshWidgetFunctionMarkers();

                RefreshWidgetValues();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                cLogManager.LogMethodEnd(logMethod);
            }
        }

        private delegate void RefreshDelegate();

        private void RefreshWidgetTitles()
        {
            try
            {
                // The enumerator walks the data in step with the control index. Once it runs out,
                // the remaining controls are blanked.
                var widgetData = WidgetData.GetEnumerator();

                for (int i = 0; i < TitleControls.Count; i++)
                {
                    // Is there Widget data for this Title element?
                    if (widgetData.MoveNext())
                    {
                        var currentWidgetValue = widgetData.Current;
                        var titleTextBlock = TitleControls[i] as TextBlock;

                        if (titleTextBlock != null)
                        {
                            titleTextBlock.Text = currentWidgetValue.Title;

                            titleTextBlock.Visibility = Visibility.Visible;
                        }
                    }
                    // No, clear and hide this Title element.
                    else
                    {
                        var titleTextBlock = TitleControls[i] as TextBlock;

                        if (titleTextBlock != null)
                        {
                            titleTextBlock.Text = null;
                            // Hidden rather than Collapsed, so the unused row still takes up its
                            // space.
                            titleTextBlock.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// The marker shows only when the row has a UiAction whose Display is enabled. Rows that
        /// have data but no enabled action collapse their marker, and rows past the end of the data
        /// only hide it.
        /// </summary>
        private void RefreshWidgetFunctionMarkers()
        {
            try
            {
                var widgetData = WidgetData.GetEnumerator();

                for (int i = 0; i < TitleFunctionMarkerControls.Count; i++)
                {
                    // Is there Widget data for this Title element?
                    if (widgetData.MoveNext())
                    {
                        var currentWidgetValue = widgetData.Current;
                        var functionMarker = TitleFunctionMarkerControls[i];

                        if (currentWidgetValue.UiAction != null && 
                            currentWidgetValue.UiAction.Display == enumActionDisplayType.enabled)
                        {
                            // The model is stored in Tag so that WidgetDetailsFunctionMarker_Click
                            // can recover the clicked row's action.
                            functionMarker.Tag = currentWidgetValue;

                            string toolTip = currentWidgetValue.UiAction.Name;

                            if (!string.IsNullOrEmpty(currentWidgetValue.UiAction.Description))
                            {
                                // For example, an action with a name and a description yields the
                                // tooltip "Name: " followed by a line break and the description.
                                // With an empty description, the tooltip is just the name.
                                toolTip += ": \n" + currentWidgetValue.UiAction.Description;
                            }

                            functionMarker.ToolTip = toolTip;
                            functionMarker.Visibility = Visibility.Visible;

                            // Action depending icon
                            if (currentWidgetValue.UiAction is cShowDetailedDataAction)
                            {
                                functionMarker.SelectedIcon = enumInternIcons.Magnifier;
                            }
                            else if (currentWidgetValue.UiAction is cUiQuickAction || 
                                     currentWidgetValue.UiAction is cSubMenuAction)
                            {
                                functionMarker.SelectedIcon = enumInternIcons.Plus;
                            }
                        }
                        else
                        {
                            functionMarker.Tag = null;
                            functionMarker.ToolTip = null;
                            functionMarker.Visibility = Visibility.Collapsed;
                        }
                    }
                    // No, clear and hide this Title element.
                    else
                    {
                        var functionMarker = TitleFunctionMarkerControls[i];

                        functionMarker.Tag = null;
                        functionMarker.ToolTip = null;
                        functionMarker.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// Walks the data in step with ValueControls, like RefreshWidgetTitles. It sets the text,
        /// hit testing and foreground colour for each row.
        /// </summary>
        private void RefreshWidgetValues()
        {
            try
            {
                var widgetData = WidgetData.GetEnumerator();

                for (int i = 0; i < ValueControls.Count; i++)
                {
                    // Is there Widget data for this Value element?
                    if (widgetData.MoveNext())
                    {
                        var currentWidgetValue = widgetData.Current;
                        var valueTextBlock = ValueControls[i] as TextBlock;

                        if (valueTextBlock != null)
                        {
                            valueTextBlock.Text = currentWidgetValue.Value;
                            valueTextBlock.Visibility = Visibility.Visible;
                            
                            // Make value clickable if its not empty
                            valueTextBlock.IsHitTestVisible = !string.IsNullOrWhiteSpace(currentWidgetValue.Value);

                            // A null HighlightIn, none, or any other value clears the local
                            // Foreground, so the brush from widgetValueStyle applies again.
                            // FindResource throws if one of the colour keys is missing, and the
                            // catch below logs it.
                            if (currentWidgetValue.HighlightIn != null)
                            {
                                switch (currentWidgetValue.HighlightIn)
                                {
                                    case enumHighlightColor.blue:
                                        valueTextBlock.Foreground = (SolidColorBrush)FindResource("Color.Blue");
                                        break;
                                    case enumHighlightColor.green:
                                        valueTextBlock.Foreground = (SolidColorBrush)FindResource("Color.Green");
                                        break;
                                    case enumHighlightColor.none:
                                        valueTextBlock.ClearValue(ForegroundProperty);
                                        break;
                                    case enumHighlightColor.orange:
                                        valueTextBlock.Foreground = (SolidColorBrush)FindResource("Color.Orange");
                                        break;
                                    case enumHighlightColor.red:
                                        valueTextBlock.Foreground = (SolidColorBrush)FindResource("Color.Red");
                                        break;
                                    default:
                                        valueTextBlock.ClearValue(ForegroundProperty);
                                        break;
                                }
                            }
                            else
                            {
                                valueTextBlock.ClearValue(ForegroundProperty);
                            }
                        }
                    }
                    // No, clear and hide this Title element.
                    else
                    {
                        var valueTextBlock = ValueControls[i] as TextBlock;

                        if (valueTextBlock != null)
                        {
                            valueTextBlock.Text = null;
                            valueTextBlock.Visibility = Visibility.Hidden;
                            // In this case the Foreground is set locally to null instead of being
                            // cleared, so the style brush does not apply to this row until a later
                            // refresh clears the value.
                            valueTextBlock.Foreground = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// The default height is 50.0. No other member in this class reads WidgetHeight.
        /// </summary>
        public static readonly DependencyProperty WidgetHeightProperty = DependencyProperty.Register(
            nameof(WidgetHeight),
            typeof(double),
            typeof(DetailsPageWidget),
            new PropertyMetadata(
                50.0,
                new PropertyChangedCallback(RefreshWidgetHeightCallback)));

        /// <summary>
        /// Writes the new value back to the same property. Since the value is equal, the property
        /// system raises no further change, so this does not recurse.
        /// </summary>
        private static void RefreshWidgetHeightCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var widget = d as DetailsPageWidget;

            if (widget != null)
            {
                widget.WidgetHeight = (double)e.NewValue;
            }
        }

        public double WidgetHeight
        {
            get { return (double)GetValue(WidgetHeightProperty); }
            set { SetValue(WidgetHeightProperty, value); }
        }

        #region row setup

        /// <summary>
        /// Empties the four control lists and the grid's row definitions. This makes the next
        /// SetUpTitleRows call add the filler row again.
        /// </summary>
        private void ClearControls()
        {
            TitleControls.Clear();
            TitleFunctionMarkerControls.Clear();
            ValueControls.Clear();
            EditControls.Clear();

            WidgetGrid.RowDefinitions.Clear();
        }

        /// <summary>
        /// Title rows are created first, because only SetUpTitleRows adds the row definitions that
        /// the value rows are placed into.
        /// </summary>
        private void InitializeWidgetGeometry()
        {
            try
            {
                SetUpTitleRows(WidgetGeometry.WidgetTitleCount);
                SetUpValueRows(WidgetGeometry.WidgetDetailCount);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// Keeps one star-sized filler row as the last row definition, so auto-sized rows stack at
        /// the top and the filler takes up the remaining height.
        /// </summary>
        private void SetUpTitleRows(int rowsToAdd)
        {
            try
            {
                if (TitleControls.Count == 0)
                {
                    // Insert first "space holder" definition
                    WidgetGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                }

                // Then insert actual row definitions
                for (int i = 0; i < rowsToAdd; i++)
                {
                    // Each new auto row is inserted at the current title count, which is just
                    // before the filler row. For example, starting from an empty list the rows are
                    // [filler]; adding two gives [auto, filler] and then [auto, auto, filler]. The
                    // new panel then goes into row Count - 1, the row just inserted.
                    WidgetGrid.RowDefinitions.Insert(TitleControls.Count, new RowDefinition { Height = GridLength.Auto });

                    var panel = new StackPanel { Orientation = Orientation.Horizontal };

                    // The marker is created inside the panel ahead of the text block, so it
                    // appears to the left of the title. Its click is routed to
                    // WidgetDetailsFunctionMarker_Click.
                    var functionMarker = FunctionMarker.SetUpFunctionMarker(
                        panel,
                        WidgetDetailsFunctionMarker_Click,
                        false,
                        enumInternIcons.Magnifier);
                
                    TitleFunctionMarkerControls.Add(functionMarker);
                    
                    var textBlock = new TextBlock { Style = widgetTitleStyle };

                    panel.Children.Add(textBlock);
                    TitleControls.Add(textBlock);

                    Grid.SetRow(panel, TitleControls.Count - 1);
                    Grid.SetColumn(panel, 0);
                    WidgetGrid.Children.Add(panel);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// No row definitions are added here; value row i reuses grid row i created by
        /// SetUpTitleRows. The value text block and its editor occupy the same cell, and only one
        /// of them is meant to be visible at a time.
        /// </summary>
        private void SetUpValueRows(int rowsToAdd)
        {
            try
            {
                for (int i = 0; i < rowsToAdd; i++)
                {
                    var textBlock = new TextBlock { Style = widgetValueStyle };

                    ValueControls.Add(textBlock);

                    Grid.SetRow(textBlock, ValueControls.Count - 1);
                    Grid.SetColumn(textBlock, 1);
                    WidgetGrid.Children.Add(textBlock);

                    var editControl = new EditWidgetValueControl
                    {
                        Visibility = Visibility.Hidden,
                        Margin = new Thickness(10, 0, 10, 0),
                        ParentElement = WidgetGrid
                    };

                    // FindResource throws when the key is missing, so the checks here only guard
                    // against a null value or a value that is not a double.
                    var widgetWidth = this.FindResource("DetailsPage.Widget.Value.MaxWidth");

                    if ((widgetWidth != null) && (widgetWidth is double))
                    {
                        var resourceMaxWidth = (double)widgetWidth;

                        // For example, a resource value of 300 gives the editor a MaxWidth of 285.
                        editControl.MaxWidth = (resourceMaxWidth - 7.5 - 7.5); // we need to remove the margin
                    }

                    EditControls.Add(editControl);

                    Grid.SetRow(editControl, EditControls.Count - 1);
                    Grid.SetColumn(editControl, 1);
                    WidgetGrid.Children.Add(editControl);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        #endregion

        /// <summary>
        /// FindResource throws if either style key is missing. Text blocks created before this runs
        /// get a null style.
        /// </summary>
        private void SetStyles()
        {
            widgetTitleStyle = (Style)FindResource("DetailsPage.Widget.Title");
            widgetValueStyle = (Style)FindResource("DetailsPage.Widget.Value");
        }

        private void UserControl_Initialized(object sender, EventArgs e)
        {
            SetStyles();
        }

        #region ActionButton

        /// <summary>
        /// Raises the routed UiActionClickedEvent from this widget and does nothing else, so
        /// handling the action is left to an ancestor that listens for the event. Markers with no
        /// model in Tag, or a model without an action, are ignored.
        /// </summary>
        private void WidgetDetailsFunctionMarker_Click(object sender)
        {
            var clicked = sender as FrameworkElement;

            if (clicked == null) return;

            var widgetValueData = clicked.Tag as cWidgetValueModel;

            if (widgetValueData == null) return;

            if (widgetValueData.UiAction == null) return;

            this.RaiseEvent(new UiActionEventArgs(cUiActionBase.UiActionClickedEvent, this)
            {
                UiAction = widgetValueData.UiAction
            });
        }

        private void WidgetDetailsFunctionMarker_MouseUp(object sender, MouseButtonEventArgs e)
        {
            WidgetDetailsFunctionMarker_Click(sender);
        }

        private void WidgetDetailsFunctionMarker_TouchDown(object sender, TouchEventArgs e)
        {
            WidgetDetailsFunctionMarker_Click(sender);
        }

        #endregion

        #region EditMode

        /// <summary>
        /// Only rows whose data has EditValueInformation switch; all other rows keep their value
        /// shown. Turning edit mode on shows the editor and collapses the value, and turning it off
        /// does the reverse. The editor is Collapsed afterwards, rather than Hidden as at creation.
        /// </summary>
        public void SetEditMode(bool isActive)
        {
            try
            {
                if (WidgetData == null) return;
                
                for (int i = 0; i < WidgetData.Count; i++)
                {
                    var widgetValueData = WidgetData[i];

                    if (widgetValueData.EditValueInformation != null)
                    {
                        // The count checks keep rows without a matching control from throwing when
                        // the data has more entries than the grid has controls.
                        if (EditControls.Count > i)
                        {
                            EditControls[i].Visibility = isActive ? Visibility.Visible : Visibility.Collapsed;
                        }

                        if (ValueControls.Count > i)
                        {
                            ValueControls[i].Visibility= isActive ? Visibility.Collapsed : Visibility.Visible;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        #endregion

    }   // class
}   // namespace
