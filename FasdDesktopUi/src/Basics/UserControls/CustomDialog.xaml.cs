/*
 * Builds a dialog's content from a cContainerData collection: each time ContainerData is set, the
 * property callback rebuilds MainStack. The rebuild asks cUiElementHelper to turn each
 * IContainerData entry into an element, passing this dialog along with it. Entries whose draw call
 * does not succeed are skipped, so the stack can hold fewer children than the collection has
 * entries. Exceptions raised during a rebuild are logged and not rethrown.
 */
using FasdDesktopUi.Basics.Helper;
using FasdDesktopUi.Basics.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// Interaction logic for CustomDialog.xaml
    /// </summary>
    public partial class CustomDialog : UserControl, IFocusInvoker
    {
        /// <summary>
        /// ParentIndex and ParentElement are plain CLR properties, so unlike the dependency
        /// properties below they raise no change callbacks and cannot be bound.
        /// </summary>
        public int? ParentIndex
        {
            get;
            set;
        }

        public UIElement ParentElement
        {
            get;
            set;
        }

        public bool HasYesNoButtons
        {
            get { return (bool)GetValue(HasYesNoButtonsProperty); }
            set { SetValue(HasYesNoButtonsProperty, value); }
        }

        public bool HasYesNoText
        {
            get { return (bool)GetValue(HasYesNoTextProperty); }
            set { SetValue(HasYesNoTextProperty, value); }
        }


        public cContainerData ContainerData
        {
            get { return (cContainerData)GetValue(ContainerDataProperty); }
            set { SetValue(ContainerDataProperty, value); }
        }



        #region DependencyProperty

        public static readonly DependencyProperty HasYesNoButtonsProperty =
            DependencyProperty.Register("HasYesNoButtons", typeof(bool), typeof(CustomDialog), new PropertyMetadata(true));

        public static readonly DependencyProperty HasYesNoTextProperty =
            DependencyProperty.Register("HasYesNoText", typeof(bool), typeof(CustomDialog), new PropertyMetadata(true));

        public static readonly DependencyProperty ContainerDataProperty =
            DependencyProperty.Register("ContainerData", typeof(cContainerData), typeof(CustomDialog), new PropertyMetadata(new cContainerData(), ContainerDataHasChanged));


        /// <summary>
        /// Runs only when a different collection reference is assigned; adding to or removing from
        /// the same collection in place does not rebuild the dialog.
        /// </summary>
        private static void ContainerDataHasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                CustomDialog dialogObject = d as CustomDialog;
                if (dialogObject == null) return;

                dialogObject.UpdateDialogContent();
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }



        #endregion


        public CustomDialog()
        {
            InitializeComponent();
        }


        /// <summary>
        /// A null ContainerData returns before clearing, so the previous content stays on screen;
        /// otherwise clearing first stops old and new elements from piling up.
        /// </summary>
        private void UpdateDialogContent()
        {
            try
            {
                if (ContainerData == null) return;

                MainStack.Children.Clear();
                foreach (IContainerData containerData in ContainerData)
                {
                    FrameworkElement parsedElement;
                    // Only elements whose draw call returned true are added, each with 5 units
                    // above and below, so neighbouring entries end up 10 units apart.
                    bool result = cUiElementHelper.DrawCustomizableContainerComponent(containerData, this, out parsedElement);
                    if (result)
                    {
                        parsedElement.Margin = new Thickness(0, 5, 0, 5);

                        MainStack.Children.Add(parsedElement);
                    }
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        private void YesNoButton_ButtonHasBeenClicked(object sender, BooleanEventArgs e)
        {
        }
    }
}
