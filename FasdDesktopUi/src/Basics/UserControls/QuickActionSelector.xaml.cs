/*
 * Shows a headed list of menu entries as a side panel, with a pin button that locks it open and a
 * close button that is disabled while it is locked. The pin button toggles the IsLocked dependency
 * property, whose change callback enables or disables the close button, and then reports the new
 * state through LockStatusChanged. Closing clears the list, collapses the panel and calls
 * CloseButtonClickedAction. Going back copies the heading and list saved in the Temp properties
 * into the shown ones and then nulls the saved copies. The panel counts as an active blur invoker
 * exactly while it is visible.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UserControls;
using FasdDesktopUi.Basics.UserControls.AdaptableIcon;
using DormeTra.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FasdDesktopUi.Basics.UserControls
{
	/// <summary>
	/// Routed event arguments that carry the results of a quick action as a loosely typed list of
	/// objects.
	/// </summary>
	public class QuickActionEventArgs : RoutedEventArgs
	{
		public List<object> QuickActionResult { get; set; }
		public QuickActionEventArgs(RoutedEvent routedEvent, object source)
			: base(routedEvent, source)
		{ }
	}

	/// <summary>
	/// Interaction logic for QuickActionSelector.xaml
	/// </summary>
	public partial class QuickActionSelector : UserControl, IBlurInvoker
	{
		public Action CloseButtonClickedAction { get; set; }
		public Action<bool> LockStatusChanged { get; set; }

		public bool IsLocked { get { return (bool)GetValue(IsLockedProperty); } set { SetValue(IsLockedProperty, value); } }

		public static readonly DependencyProperty IsLockedProperty =
			DependencyProperty.Register("IsLocked", typeof(bool), typeof(QuickActionSelector), new PropertyMetadata(new PropertyChangedCallback(HandleLockedChanged)));

		/// <summary>
		/// Runs on every change of IsLocked, including changes made by bindings or code, so the
		/// close button always follows the property and not only the pin button's clicks.
		/// </summary>
		private static void HandleLockedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				var quickActionSelectorView = d as QuickActionSelector;
				if (quickActionSelectorView == null) return;
				quickActionSelectorView.CloseButton.IsEnabled = !quickActionSelectorView.IsLocked;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error);
			}
		}

		public string QuickActionSelectorHeading { get { return (string)GetValue(QuickActionSelectorHeadingProperty); } set { SetValue(QuickActionSelectorHeadingProperty, value); } }
		public static readonly DependencyProperty QuickActionSelectorHeadingProperty =
			DependencyProperty.Register("QuickActionSelectorHeading", typeof(string), typeof(QuickActionSelector), new PropertyMetadata(default(string)));

		public List<cMenuDataBase> QuickActionList { get { return (List<cMenuDataBase>)GetValue(QuickActionListProperty); } set { SetValue(QuickActionListProperty, value); } }
		public static readonly DependencyProperty QuickActionListProperty =
			DependencyProperty.Register("QuickActionList", typeof(List<cMenuDataBase>), typeof(QuickActionSelector), new PropertyMetadata(default(List<cMenuDataBase>)));

		/// <summary>
		/// Holds the heading and list that a nested view replaced. BackButton_Click restores both
		/// and then clears them, so a second back press sets the heading and list to null.
		/// </summary>
		public string TempQuickActionSelectorHeading { get; set; }
		public List<cMenuDataBase> TempQuickActionList { get { return (List<cMenuDataBase>)GetValue(TempQuickActionListProperty); } set { SetValue(TempQuickActionListProperty, value); } }
		public static readonly DependencyProperty TempQuickActionListProperty =
			DependencyProperty.Register("TempQuickActionList", typeof(List<cMenuDataBase>), typeof(QuickActionSelector), new PropertyMetadata(default(List<cMenuDataBase>)));

		public QuickActionSelector()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Tells BlurInvoker that visibility changed so it can read BlurInvoker_IsActive again,
		/// which is true only while the control is visible.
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

		/// <summary>
		/// Removes the local colour, icon and padding values that LockButton_Click set, so the icon
		/// falls back to its style. A sender that is not an AdaptableIcon throws here, and the
		/// exception is only logged.
		/// </summary>
		private void LockButton_MouseLeave(object sender, MouseEventArgs e)
		{
			try
			{
				(sender as AdaptableIcon.AdaptableIcon).ClearValue(AdaptableIcon.AdaptableIcon.PrimaryIconColorProperty);
				(sender as AdaptableIcon.AdaptableIcon).ClearValue(AdaptableIcon.AdaptableIcon.SelectedInternIconProperty);
				(sender as AdaptableIcon.AdaptableIcon).ClearValue(AdaptableIcon.AdaptableIcon.BorderPaddingProperty);
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error);
			}
		}
		/// <summary>
		/// The colour and symbol are chosen from IsLocked before it is toggled. For example,
		/// pressing while locked shows pinLocked in Color.SoftContrast and then sets IsLocked to
		/// false. MouseLeave clears these values again.
		/// </summary>
		private void LockButton_Click(object sender)
		{
			try
			{
				var adaptableIconUc = sender as AdaptableIcon.AdaptableIcon;
				if (adaptableIconUc != null)
				{
					if (IsLocked)
					{
						adaptableIconUc.SetResourceReference(AdaptableIcon.AdaptableIcon.PrimaryIconColorProperty, "Color.SoftContrast");
						adaptableIconUc.SelectedInternIcon = enumInternIcons.pinLocked;
					}
					else
					{
						adaptableIconUc.SetResourceReference(AdaptableIcon.AdaptableIcon.PrimaryIconColorProperty, "Color.Menu.Icon");
						adaptableIconUc.SelectedInternIcon = enumInternIcons.pinUnlocked;
					}
					adaptableIconUc.BorderPadding = new Thickness(5.5);
				}

				// Setting the property runs HandleLockedChanged first, so the close button is
				// already updated when LockStatusChanged receives the new value.
				IsLocked = !IsLocked;
				LockStatusChanged?.Invoke(IsLocked);
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error);
			}
		}

		private void LockButton_TouchDown(object sender, TouchEventArgs e) { LockButton_Click(sender); e.Handled = true; }
		private void LockButton_MouseUp(object sender, MouseButtonEventArgs e) { LockButton_Click(sender); }

		private void CloseButton_Click()
		{
			try
			{
				// Close requests are ignored while the panel is locked, which matches the disabled
				// close button.
				if (IsLocked) return;

				// remove all item from view
				QuickActionList = null;
				Visibility = Visibility.Collapsed;

				// The callback runs only after the list is cleared and the panel collapsed, so it
				// sees the panel already closed.
				if (CloseButtonClickedAction != null)
				{
					CloseButtonClickedAction();
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error);
			}
		}

		private void CloseButton_TouchDown(object sender, TouchEventArgs e) { CloseButton_Click(); e.Handled = true; }
		private void CloseButton_MouseUp(object sender, MouseButtonEventArgs e) { CloseButton_Click(); }

		private void BackButton_Click()
		{
			// go back to list view
			QuickActionSelectorHeading = TempQuickActionSelectorHeading;
			TempQuickActionSelectorHeading = null;

			QuickActionList = TempQuickActionList;
			TempQuickActionList = null;
		}

		private void BackButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) { BackButton_Click(); }
		private void BackButton_TouchDown(object sender, TouchEventArgs e) { BackButton_Click(); e.Handled = true; }
	}
}
