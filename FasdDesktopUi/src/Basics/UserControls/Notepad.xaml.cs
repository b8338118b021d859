/*
 * Holds the case notes shown in the rich text box and keeps the toolbar in step with them. Edits
 * restart a shared 0.75 s timer whose tick hands saving to the data provider, and they also
 * refresh the undo/redo icons and report whether the notes are empty. Selection changes re-read
 * the formatting at the caret to highlight the bold, italic, underline, numbering and bullet
 * icons. The IsUndocked and IsLocked properties drive which header icons are shown or enabled.
 * Dock, lock, close and visibility requests are passed to the host through the bool-carrying
 * handler properties.
 */
using LORDALIX.Logging;

using FasdDesktopUi.Basics.Helper;

using DormeTra.Enums;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO;

namespace FasdDesktopUi.Basics.UserControls
{
	/// <summary>
	/// Interaction logic for Notepad.xaml
	/// </summary>
	public partial class Notepad : UserControl
	{
		/// <summary>
		/// These are plain delegate properties rather than events, so assigning one replaces any
		/// handler already set.
		/// </summary>
		public EventHandler<bool> LockStatusChanged { get; set; }
		public EventHandler<bool> NotepadVisibilityChanged { get; set; }
		public EventHandler<bool> IsUndockedChanged { get; set; }
		public EventHandler<bool> IsTextEmptyChanged { get; set; }

		/// <summary>
		/// Each change runs HandleUndockedChanged, which reshows or hides the header icons.
		/// </summary>
		public static readonly DependencyProperty IsUndockedProperty =
			DependencyProperty.Register("IsUndocked", typeof(bool), typeof(Notepad), new PropertyMetadata(HandleUndockedChanged));
		public bool IsUndocked
		{
			get => (bool)GetValue(IsUndockedProperty);
			set => SetValue(IsUndockedProperty, value);
		}
		private static void HandleUndockedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				if (!(d is Notepad c))
				{
					return;
				}

				c.ToggleIconVisibility();
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		//  Notepad attributes
		private bool IsBold = false;
		private bool IsItalic = false;
		private bool IsUnderline = false;
		private bool IsDecimal = false;
		private bool IsBullet = false;
		private bool CanUndo = false;
		private bool CanRedo = false;

		/// <summary>
		/// Each Notepad owns its own timer, which the constructor creates bound to its own
		/// SaveNotes.
		/// </summary>
		private System.Windows.Threading.DispatcherTimer saveTimer;

		/// <summary>
		/// Each change runs HandleLockedChanged, which sets the padlock icon and enables the close
		/// icon only while unlocked.
		/// </summary>
		public static readonly DependencyProperty IsLockedProperty =
			DependencyProperty.Register("IsLocked", typeof(bool), typeof(Notepad), new PropertyMetadata(HandleLockedChanged));
		public bool IsLocked
		{
			get => (bool)GetValue(IsLockedProperty);
			set => SetValue(IsLockedProperty, value);
		}
		private static void HandleLockedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				if (!(d is Notepad c))
				{
					return;
				}

				c.LockNotepadIcon.SelectedInternIcon = c.IsLocked ? enumInternIcons.AB_OpenPadlock : enumInternIcons.AB_ClosedPadlock;
				c.CloseNotepadIcon.IsEnabled = !c.IsLocked;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		public static readonly DependencyProperty IsTicketDialogProperty =
		   DependencyProperty.Register("IsTicketDialog", typeof(bool), typeof(Notepad), new PropertyMetadata(HandleTicketDialogChanged));
		public bool IsTicketDialog
		{
			get => (bool)GetValue(IsTicketDialogProperty);
			set => SetValue(IsTicketDialogProperty, value);
		}
		private static void HandleTicketDialogChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			try
			{
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		cDataProviderBase DataProvider;

		/// <summary>
		/// The timer is only created here and never started; the first text change starts it.
		/// Setting IsLocked from the config runs HandleLockedChanged only when the value differs
		/// from the default false.
		/// </summary>
		public Notepad(cDataProviderBase dataProvider)
		{
			DataProvider = dataProvider;
			InitializeComponent();

			saveTimer = new DispatcherTimer(System.TimeSpan.FromSeconds(0.75), DispatcherPriority.Render, SaveNotes, Dispatcher.CurrentDispatcher);

			IsLocked = cFasdCockpitConfig.Instance.IsNotepadVisibleDocked;
		}

		/// <summary>
		/// The provider's caseNotes FlowDocument is shared, and a WPF FlowDocument can be hosted by
		/// only one RichTextBox at a time. So the box that currently holds it gets an empty
		/// document before this box takes it over. If the current holder is this same box, it is
		/// emptied and then given the notes again.
		/// </summary>
		private void NotepadRichTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			try
			{
				if(this.DataProvider == null)
				{
					return;
				}
				
				var previousRichTextBoxContainer = this.DataProvider?.caseNotes?.Parent as RichTextBox;
				if (previousRichTextBoxContainer != null)
				{
					previousRichTextBoxContainer.Document = new FlowDocument();
				}
				if (!(sender is RichTextBox richTextBox))
				{
					return;
				}
				richTextBox.Document = this.DataProvider.caseNotes;
				// Puts the caret at the end of the notes so typing continues after the existing
				// text.
				richTextBox.CaretPosition = richTextBox.CaretPosition.DocumentEnd;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		/// <summary>
		/// Runs only when the box becomes visible. After a 50 ms wait it takes keyboard focus and
		/// attaches the shared notes directly, with null event args, which the focus handler never
		/// reads.
		/// </summary>
		private async void NotepadRichTextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				if (!(e.NewValue is bool isVisible && isVisible))
				{
					return;
				}

				await System.Threading.Tasks.Task.Delay(50);

				NotepadRichTextBox.Focus();
				Keyboard.Focus(NotepadRichTextBox);

				NotepadRichTextBox_GotKeyboardFocus(sender, null);
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		/// <summary>
		/// Builds one DataObject carrying plain text, HTML and RTF, so the paste target can pick
		/// the richest format it supports. Afterwards the icon shows a check mark for 500 ms.
		/// </summary>
		private async void CopyIcon_Click(object sender)
		{
			try
			{
				var data = new DataObject();

				//  Copy Text
				var textBuilder = new StringBuilder();
				cRichTextBoxHelper.TraverseBlockAsUnicode(NotepadRichTextBox.Document.Blocks, textBuilder, false);
				data.SetData(DataFormats.UnicodeText, textBuilder.ToString());

				//  Copy HTML
				var htmlBuilder = new StringBuilder();
				cRichTextBoxHelper.TraverseBlockAsHtml(NotepadRichTextBox.Document.Blocks, htmlBuilder, false);
				string html = cUtility.GetHtmlFrame(htmlBuilder.ToString());
				data.SetData(DataFormats.Html, html);

				//  Copy RTF
				var range = new TextRange(NotepadRichTextBox.Document.ContentStart, NotepadRichTextBox.Document.ContentEnd);
				using (MemoryStream stream = new MemoryStream())
				{
					range.Save(stream, DataFormats.Rtf);
					// The RTF bytes written by TextRange.Save are turned into a string with the
					// system's default ANSI code page.
					string rtfString = Encoding.Default.GetString(stream.ToArray());
					data.SetData(DataFormats.Rtf, rtfString);
				}
				Clipboard.SetDataObject(data);

				await cUtility.ChangeIconToCheck(CopyIcon, 500);
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		private void CopyIcon_TouchDown(object sender, TouchEventArgs e)
		{
			CopyIcon_Click(sender);
			e.Handled = true;
		}

		private void CopyIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			CopyIcon_Click(sender);
		}
		
		/// <summary>
		/// The property is flipped before the event is raised, so handlers receive the new undocked
		/// state.
		/// </summary>
		private void ToggleDockButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				IsUndocked = !IsUndocked;
				IsUndockedChanged?.Invoke(this, IsUndocked);
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		private void ToggleDockButton_TouchDown(object sender, TouchEventArgs e)
		{
			try
			{
				IsUndocked = !IsUndocked;
				IsUndockedChanged?.Invoke(this, IsUndocked);
				e.Handled = true;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		/// <summary>
		/// Runs as the timer's tick. Stopping the timer first makes a burst of edits produce a
		/// single save.
		/// </summary>
		private void SaveNotes(object sender, EventArgs e)
		{
			try
			{
				saveTimer?.Stop();
				if (this.DataProvider == null)
				{
					return;
				}

				// A DispatcherTimer ticks on its dispatcher thread, so this Invoke runs the save
				// synchronously on that same thread.
				Dispatcher.Invoke(new Action(() =>
				{
					DataProvider.SaveCaseNotes();
				}));
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		/// <summary>
		/// Stopping and then starting the timer restarts its 0.75 s interval. For example, edits at
		/// 0 s, 0.5 s and 1.0 s lead to one save at about 1.75 s.
		/// </summary>
		private void NotepadRichTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			//  For the save timer
			saveTimer?.Stop();
			saveTimer?.Start();

			//  For the undo and redo button
			this.CheckUndo_TextChanged(sender, e);

			// Raised on every change, not only when emptiness flips. The notes count as non-empty
			// when some top-level Paragraph holds a direct Run with non-whitespace text.
			if (e.Changes.Count > 0 && NotepadRichTextBox.Document != null)
			{
				if (NotepadRichTextBox.Document.Blocks.Any(block => block is Paragraph && (block as Paragraph).Inlines.Any(inline => inline is Run && !String.IsNullOrWhiteSpace((inline as Run).Text))))
				{
					IsTextEmptyChanged?.Invoke(this, false);
				}
				else
				{
					IsTextEmptyChanged?.Invoke(this, true);
				}
			}
		}

		/// <summary>
		/// Each bool field caches the state an icon was last set to, so a style is only reassigned
		/// when the formatting at the selection changes.
		/// </summary>
		private void NotepadRichTextBox_SelectionChanged(object sender, RoutedEventArgs e)
		{
			try
			{
				if (NotepadRichTextBox.Selection == null)
				{
					return;
				}

				//  Check bold
				if ((FontWeight)NotepadRichTextBox.Selection.GetPropertyValue(Run.FontWeightProperty) == FontWeights.Bold)
				{
					if (!IsBold)
					{
						SelectedTextIsBold(true);
						IsBold = true;
					}
				}
				else
				{
					if (IsBold)
					{
						SelectedTextIsBold(false);
						IsBold = false;
					}
				}

				//  Check italic
				if ((FontStyle)NotepadRichTextBox.Selection.GetPropertyValue(Run.FontStyleProperty) == FontStyles.Italic)
				{
					if (!IsItalic)
					{
						SelectedTextIsItalic(true);
						IsItalic = true;
					}
				}
				else
				{
					if (IsItalic)
					{
						SelectedTextIsItalic(false);
						IsItalic = false;
					}
				}

				//  Check underline
				if ((TextDecorationCollection)NotepadRichTextBox.Selection.GetPropertyValue(Run.TextDecorationsProperty) == TextDecorations.Underline)
				{
					if (!IsUnderline)
					{
						SelectedTextIsUnderlined(true);
						IsUnderline = true;
					}
				}
				else
				{
					if (IsUnderline)
					{
						SelectedTextIsUnderlined(false);
						IsUnderline = false;
					}
				}

				//  Check decimal
				if (NotepadRichTextBox.Selection.Start != null && NotepadRichTextBox.Selection.Start.Paragraph != null)
				{
					if (NotepadRichTextBox.Selection.Start.Paragraph.Parent is ListItem listItem)
					{
						if (listItem.List != null && listItem.List.MarkerStyle == TextMarkerStyle.Decimal)
						{
							if (!IsDecimal)
							{
								SelectedTextIsDecimal(true);
								IsDecimal = true;
							}
						}
						else
						{
							if (IsDecimal)
							{
								SelectedTextIsDecimal(false);
								IsDecimal = false;
							}
						}
					}
					else
					{
						if (IsDecimal)
						{
							SelectedTextIsDecimal(false);
							IsDecimal = false;
						}
					}
				}

				//  Check disc
				if (NotepadRichTextBox.Selection.Start != null && NotepadRichTextBox.Selection.Start.Paragraph != null)
				{
					if (NotepadRichTextBox.Selection.Start.Paragraph.Parent is ListItem listItem)
					{
						if (listItem.List != null && listItem.List.MarkerStyle == TextMarkerStyle.Disc)
						{
							if (!IsBullet)
							{
								SelectedTextIsDisc(true);
								IsBullet = true;
							}
						}
						else
						{
							if (IsBullet)
							{
								SelectedTextIsDisc(false);
								IsBullet = false;
							}
						}
					}
					else
					{
						if (IsBullet)
						{
							SelectedTextIsDisc(false);
							IsBullet = false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		private void SelectedTextIsBold(Boolean isActive)
		{
			try
			{
				if (isActive == false)
				{
					BoldIcon.Style = (Style)FindResource("Menu.MenuBar.PinnedIcon");
				}
				else
				{
					BoldIcon.Style = (Style)FindResource("Menu.MenuBar.PinnedIcon.Pinned");
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		private void SelectedTextIsItalic(Boolean isActive)
		{
			try
			{
				if (isActive == false)
				{
					ItalicIcon.Style = (Style)FindResource("Menu.MenuBar.PinnedIcon");
				}
				else
				{
					ItalicIcon.Style = (Style)FindResource("Menu.MenuBar.PinnedIcon.Pinned");
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		private void SelectedTextIsUnderlined(Boolean isActive)
		{
			try
			{
				if (isActive == false)
				{
					UnderlineIcon.Style = (Style)FindResource("Menu.MenuBar.PinnedIcon");
				}
				else
				{
					UnderlineIcon.Style = (Style)FindResource("Menu.MenuBar.PinnedIcon.Pinned");
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		private void SelectedTextIsDecimal(Boolean isActive)
		{
			try
			{
				if (isActive == false)
				{
					NumberingIcon.Style = (Style)FindResource("Menu.MenuBar.PinnedIcon");
				}
				else
				{
					NumberingIcon.Style = (Style)FindResource("Menu.MenuBar.PinnedIcon.Pinned");
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		private void SelectedTextIsDisc(Boolean isActive)
		{
			try
			{
				if (isActive == false)
				{
					BulletsIcon.Style = (Style)FindResource("Menu.MenuBar.PinnedIcon");
				}
				else
				{
					BulletsIcon.Style = (Style)FindResource("Menu.MenuBar.PinnedIcon.Pinned");
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		/// <summary>
		/// Formatting icons change the text through their MouseBinding command without moving the
		/// selection, so the icon states are re-read here after the click.
		/// </summary>
		private void TextBoxIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			NotepadRichTextBox_SelectionChanged(sender, e);
		}

		/// <summary>
		/// Called only from TextChanged. It copies the box's CanUndo and CanRedo into each icon's
		/// IsEnabled and its style. The cached flags start false to match the icons, which the XAML
		/// disables.
		/// </summary>
		private void CheckUndo_TextChanged(Object sender, TextChangedEventArgs e)
		{
			if (NotepadRichTextBox.CanUndo && !CanUndo)
			{
				UndoIcon.IsEnabled = true;
				UndoIcon.Style = (Style)FindResource("Menu.MenuBar.PinnedIcon");
				CanUndo = true;
			}
			else if (!NotepadRichTextBox.CanUndo && CanUndo)
			{
				UndoIcon.IsEnabled = false;
				UndoIcon.Style = (Style)FindResource("Menu.MenuBar.PinnedIcon.Disabled");
				CanUndo = false;
			}

			if (NotepadRichTextBox.CanRedo && !CanRedo)
			{
				RedoIcon.IsEnabled = true;
				RedoIcon.Style = (Style)FindResource("Menu.MenuBar.PinnedIcon");
				CanRedo = true;
			}
			else if (!NotepadRichTextBox.CanRedo && CanRedo)
			{
				RedoIcon.IsEnabled = false;
				RedoIcon.Style = (Style)FindResource("Menu.MenuBar.PinnedIcon.Disabled");
				CanRedo = false;
			}
		}

		/// <summary>
		/// When undocked, the dock and lock icons are hidden and close stays enabled whatever the
		/// lock state. When docked, close is enabled only while unlocked.
		/// </summary>
		private void ToggleIconVisibility()
		{
			try
			{
				ToggleDockButton.Visibility = IsUndocked ? Visibility.Collapsed : Visibility.Visible;
				LockNotepadIcon.Visibility = IsUndocked ? Visibility.Collapsed : Visibility.Visible;
				CloseNotepadIcon.IsEnabled = IsUndocked || !IsLocked;
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		private void NotepadIcon_Click(object sender, InputEventArgs e)
		{
			try
			{
				if (!(sender is FrameworkElement element))
				{
					return;
				}

				if(element.Tag is String click)
				{
					switch (click)
					{
						case "lock":
							LockNotepad();
							break;
						case "close":
							CloseNotepad();
							break;
						default:
							break;
					}
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		private void CloseNotepadIcon_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				CloseNotepad();
			}
		}

		private void CloseNotepadIcon_TouchDown(object sender, TouchEventArgs e)
		{
			CloseNotepad();
			e.Handled = true;
		}

		/// <summary>
		/// The icon colour and padlock are set from the state before the flip. Flipping IsLocked
		/// then runs HandleLockedChanged, which sets the padlock again and updates the close icon,
		/// before LockStatusChanged reports the new value.
		/// </summary>
		private void LockNotepad()
		{
			try
			{
				if (IsLocked)
				{
					LockNotepadIcon.SetResourceReference(AdaptableIcon.AdaptableIcon.PrimaryIconColorProperty, "Color.SoftContrast");
					LockNotepadIcon.SelectedInternIcon = enumInternIcons.AB_ClosedPadlock; 
				}
				else
				{
					LockNotepadIcon.SetResourceReference(AdaptableIcon.AdaptableIcon.PrimaryIconColorProperty, "Color.Menu.Icon");
					LockNotepadIcon.SelectedInternIcon = enumInternIcons.AB_OpenPadlock;
				}

                LockNotepadIcon.BorderPadding = new Thickness(5.5);
				IsLocked = !IsLocked;
				LockStatusChanged?.Invoke(this, IsLocked);
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}

		private void LockNotepadIcon_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if(e.ChangedButton == MouseButton.Left)
			{
				LockNotepad();
			}
		}

		private void LockNotepadIcon_TouchDown(object sender, TouchEventArgs e)
		{
			LockNotepad();
			e.Handled = true;
		}

		/// <summary>
		/// Removes the local values set by the lock handlers, so the icon falls back to its style.
		/// </summary>
		private void LockNotepadIcon_MouseLeave(object sender, MouseEventArgs e)
		{
			(sender as AdaptableIcon.AdaptableIcon).ClearValue(AdaptableIcon.AdaptableIcon.PrimaryIconColorProperty);
			(sender as AdaptableIcon.AdaptableIcon).ClearValue(AdaptableIcon.AdaptableIcon.SelectedInternIconProperty);
			(sender as AdaptableIcon.AdaptableIcon).ClearValue(AdaptableIcon.AdaptableIcon.BorderPaddingProperty);
		}

		/// <summary>
		/// An undocked notepad is docked again and reported through IsUndockedChanged. A docked one
		/// only raises NotepadVisibilityChanged with true and leaves the rest to the host.
		/// </summary>
		private void CloseNotepad()
		{
			try
			{
				if (IsUndocked)
				{
					IsUndocked = !IsUndocked;
					IsUndockedChanged?.Invoke(this, IsUndocked);
				}
				else
				{
					NotepadVisibilityChanged?.Invoke(this, true);
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Critical);
			}
		}
	}
}
