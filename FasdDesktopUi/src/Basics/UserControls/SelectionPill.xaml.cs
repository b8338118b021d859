/*
 * Implements a clickable pill that shows a text, at most one kind of icon, and a selected state
 * that turns its background blue. In plain mode a click or touch flips IsSelected. When SelectOne
 * is set and a GroupName is given, a click only selects, and every other live pill with that group
 * name is deselected through a static registry shared by all instances. Each change of IsSelected
 * raises IsSelectedChanged, including changes made to other pills during group deselection. Pills
 * join the registry in the constructor and leave it only through RemovePill.
 */
using LORDALIX.Logging;
using DormeTra.Enums;
using MaterialIcons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;


namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// Interaktionslogik für SelectionPill.xaml
    /// </summary>
    public partial class SelectionPill : UserControl
    {
        public string PillText
        {
            get { return (string)GetValue(PillTextProperty); }
            set { SetValue(PillTextProperty, value); }
        }

        public static readonly DependencyProperty PillTextProperty =
                DependencyProperty.Register("PillText", typeof(string), typeof(SelectionPill), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Shared change callback of all three icon properties. Setting one icon kind clears the
        /// other two, so at most one is non-null. Each clearing re-enters this callback with a null
        /// new value, which matches no icon type and resets nothing. Afterwards PillIcon is shown
        /// when any icon kind is still set. Exceptions are logged rather than thrown out of the property setter.
        /// </summary>
        private static void SelectedIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var selectionPill = d as SelectionPill;
                if (selectionPill == null)
                {
                    return;
                }
                // 1. A null NewValue matches none of the types below, so only the visibility is
                // updated

                // 2. Check the type and handle accordingly
                var o = e.NewValue;

                // Is it an InternIcon?
                if (o is enumInternIcons)
                {
                    // reset the other Icon-Types
                    selectionPill.SelectedMaterialIcon = null;
                    selectionPill.SelectedGif = null;
                }
                // Is it a MaterialIcon?
                else if (o is MaterialIconType)
                {
                    selectionPill.SelectedInternIcon = null;
                    selectionPill.SelectedGif = null;
                }
                // Is it a Gif?
                else if (o is enumInternGif)
                {
                    selectionPill.SelectedInternIcon = null;
                    selectionPill.SelectedMaterialIcon = null;
                }

                // Visibility of Icon by Type
                if (selectionPill.SelectedInternIcon != null || selectionPill.SelectedMaterialIcon != null || selectionPill.SelectedGif != null)
                {
                    selectionPill.PillIcon.Visibility = Visibility.Visible;
                }
                else
                {
                    selectionPill.PillIcon.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        public Nullable<enumInternIcons> SelectedInternIcon
        {
            get { return (Nullable<enumInternIcons>)GetValue(SelectedInternIconProperty); }
            set { SetValue(SelectedInternIconProperty, value); }
        }

        public Nullable<MaterialIconType> SelectedMaterialIcon
        {
            get { return (Nullable<MaterialIconType>)GetValue(SelectedMaterialIconProperty); }
            set { SetValue(SelectedMaterialIconProperty, value); }
        }

        public Nullable<enumInternGif> SelectedGif
        {
            get { return (Nullable<enumInternGif>)GetValue(SelectedGifProperty); }
            set { SetValue(SelectedGifProperty, value); }
        }

        public static readonly DependencyProperty SelectedInternIconProperty =
            DependencyProperty.Register("SelectedInternIcon", typeof(Nullable<enumInternIcons>), typeof(SelectionPill), new PropertyMetadata(null, SelectedIconChanged));

        public static readonly DependencyProperty SelectedMaterialIconProperty =
                DependencyProperty.Register("SelectedMaterialIcon", typeof(Nullable<MaterialIconType>), typeof(SelectionPill), new PropertyMetadata(null, SelectedIconChanged));

        public static readonly DependencyProperty SelectedGifProperty =
            DependencyProperty.Register("SelectedGif", typeof(Nullable<enumInternGif>), typeof(SelectionPill), new PropertyMetadata(null, SelectedIconChanged));


        /// <summary>
        /// Registry of every constructed pill in the process, used to find group members by
        /// GroupName. Entries are held strongly, so a pill stays here, and keeps being deselected
        /// with its group, until RemovePill is called for it.
        /// </summary>
        private static List<SelectionPill> allPills = new List<SelectionPill>();

        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        /// <summary>
        /// When true and GroupName is non-empty, the pills of that group behave like radio buttons;
        /// otherwise each pill toggles on its own.
        /// </summary>
        public bool SelectOne
        {
            get { return (bool)GetValue(SelectOneProperty); }
            set { SetValue(SelectOneProperty, value); }
        }

        public event EventHandler IsSelectedChanged;

        public static readonly DependencyProperty GroupNameProperty =
        DependencyProperty.Register("GroupName", typeof(string), typeof(SelectionPill), new PropertyMetadata(""));

        public static readonly DependencyProperty SelectOneProperty =
        DependencyProperty.Register("SelectOne", typeof(bool), typeof(SelectionPill), new PropertyMetadata(false));

        /// <summary>
        /// Runs only when the value actually changes, whether it was set by a click, by code, or by
        /// group deselection from another pill.
        /// </summary>
        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (d is SelectionPill sp)
                {
                    sp.IsSelectedChanged?.Invoke(sp, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(SelectionPill), new PropertyMetadata(false, OnIsSelectedChanged));

        public SelectionPill()
        {
            InitializeComponent();
            allPills.Add(this);
        }
        public static void RemovePill(SelectionPill pill)
        {
            if (allPills.Contains(pill))
            {
                allPills.Remove(pill);
            }
        }

        /// <summary>
        /// Clears IsSelected on every other registered pill whose GroupName equals this one's. It
        /// does so only while this pill is selected in single-choice mode, so it never empties a
        /// group. Because the registry is static, pills elsewhere with the same group name are
        /// affected too.
        /// </summary>
        private void DeselectOtherPillsInGroup()
        {
            if (!string.IsNullOrEmpty(GroupName) && SelectOne && IsSelected)
            {
                foreach (var pill in allPills.Where(pill => pill.GroupName == GroupName && pill != this))
                {
                    pill.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Click path shared by mouse and touch. Example: with SelectOne true and GroupName "A",
        /// clicking an unselected pill selects it and deselects the rest of "A"; clicking it again
        /// changes nothing, so the group keeps one selection.
        /// </summary>
        private void PillBorder_Click()
        {

            if (!SelectOne || string.IsNullOrEmpty(GroupName))
            {
                IsSelected = !IsSelected; // normal toggle behavior
            }
            else if (!IsSelected) // Only select, never deselect by clicking if group-only
            {
                IsSelected = true;
                // Deselect other pills in the same group
                DeselectOtherPillsInGroup();
            }

            // The lambda runs on the UI thread and returns at its first await, so the click
            // handler is not held for the delay. The opacity goes to 0.7 over 0.1 s and reverses,
            // 0.2 s in all. After 205 ms the animation is removed, so the border's opacity falls
            // back to its base value.
            Dispatcher.Invoke<Task>(async () =>
            {
                // Animation: Opacity to 0.7 and back
                var opacityAnimation = new DoubleAnimation(0.7, TimeSpan.FromSeconds(0.1))
                {
                    AutoReverse = true
                };

                // Apply animation
                PillBorder.BeginAnimation(OpacityProperty, opacityAnimation);
                // Asynchronously wait for the animation to complete
                await Task.Delay(205); // 200ms animation + 5ms buffer

                // Remove animation
                PillBorder.BeginAnimation(OpacityProperty, null);
            });
        }

        private void PillBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PillBorder_Click();
        }

        private void PillBorder_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            PillBorder_Click();
        }
    }
}
