/*
 * Builds the shortcut help window's content in code and draws it into the ContentPanel from the
 * XAML. Once the window is initialized, a fixed list of three categories of shortcuts is built and
 * assigned to the HotKeyCategories dependency property. Its change callback then redraws the
 * panel: a title for each category, followed by a rounded box holding a two-column grid with the
 * action name on the left and the key combination on the right. The window reports its visibility
 * to BlurInvoker whenever that visibility changes. Any exception while building or drawing is
 * logged, and the window keeps whatever had been drawn so far.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdDesktopUi.Basics.Models;

namespace FasdDesktopUi.Pages.ShortCutPage
{
    /// <summary>
    /// Interaction logic for ShortCutPageView.xaml
    /// </summary>
    public partial class ShortCutPageView : Window, IBlurInvoker
    {
        /// <summary>
        /// Data source for the drawn content. Only assigning a different list instance raises the
        /// change callback and redraws the panel; adding to or removing from the current list in
        /// place does not update the UI.
        /// </summary>
        public List<cHotKeyCategoryInformation> HotKeyCategories
        {
            // GetValue returns object, so the stored value is cast back to the list type.
            get { return (List<cHotKeyCategoryInformation>)GetValue(HotKeyCategoriesProperty); }
            set { SetValue(HotKeyCategoriesProperty, value); }
        }
        
        /// <summary>
        /// Hot keys defined in HotKeyCategories changed event
        /// </summary>
        private static void HotKeyCategoriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by the property system, so it gets the owning
            // object as a DependencyObject. The `as` cast with a null check simply ignores any
            // sender that is not this window type.
            ShortCutPageView senderControl = d as ShortCutPageView;
            if (senderControl == null)
                return;
            
            senderControl.DrawHotKeyCategories();
        }
        
        /// <summary>
        /// The default value is an empty list and the change callback is HotKeyCategoriesChanged.
        /// Since the default is empty, nothing is drawn until a new list is assigned.
        /// </summary>
        public static readonly DependencyProperty HotKeyCategoriesProperty = DependencyProperty.Register(
            "HotKeyCategories",
            typeof(List<cHotKeyCategoryInformation>),
            typeof(ShortCutPageView),
            new PropertyMetadata(new List<cHotKeyCategoryInformation>(), HotKeyCategoriesChanged));
        
        #region Constructor

        /// <summary>
        /// Loads the XAML, which creates CloseButton and ContentPanel, before any drawing can reach
        /// ContentPanel.
        /// </summary>
        public ShortCutPageView()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Events

        /// <summary>
        /// Runs after the XAML content has been set up, so ContentPanel exists when the property
        /// assignment inside InitializeHotKeyInformation triggers drawing. The base call comes
        /// first so that the Initialized event is raised as usual.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            InitializeHotKeyInformation();
        }

        /// <summary>
        ///  Add the lists containing the view's hot key information to the according properties
        /// </summary>
        private void InitializeHotKeyInformation()
        {
            try
            {
                // The whole list is built locally and assigned in one step, so the change callback
                // fires once with complete data rather than once per category.
                List<cHotKeyCategoryInformation> newCategoryList = new List<cHotKeyCategoryInformation>();
                
                // First category, with five entries. Entries without Modifiers show only their
                // key; an AlternativeKey adds a second key after a slash. For example, the Up/Down
                // entry is drawn as "Up / Down", with the texts coming from GetKeyDisplayString.
                newCategoryList.Add(new cHotKeyCategoryInformation()
                {
                    Names = new cMultiLanguageDictionary()
                    {
                        {"EN", "Initial search"},
                        {"DE", "Initiale Suche"}
                    },
                    HotKeyInformation = new List<cHotKeyInformation>()
                    {
                        new cHotKeyInformation()
                        {
                            // Each name holds an EN and a DE text. Which one is shown is decided
                            // by GetValue(null) when drawing.
                            Names = new cMultiLanguageDictionary()
                            {
                                {"EN", "Start new empty search"},
                                {"DE", "Neue leere Suche starten"}
                            },
                            Modifiers = new List<ModifierKeys>()
                            {
                                ModifierKeys.Control
                            },
                            HotKey = Key.F3,
                        },
                        new cHotKeyInformation()
                        {
                            Names = new cMultiLanguageDictionary()
                            {
                                {"EN", "Start new search with highlighted text"},
                                {"DE", "Neue Suche nach markiertem Text starten"}
                            },
                            Modifiers = new List<ModifierKeys>()
                            {
                                ModifierKeys.Control,
                                ModifierKeys.Alt
                            },
                            HotKey = Key.F3,
                        },
                        new cHotKeyInformation()
                        {
                            Names = new cMultiLanguageDictionary()
                            {
                                {"EN", "Select previous/next result"},
                                {"DE", "Vorheriges/Nächstes Ergebnis auwählen"}
                            },
                            HotKey = Key.Up,
                            AlternativeKey = Key.Down
                        },
                        new cHotKeyInformation()
                        {
                            Names = new cMultiLanguageDictionary()
                            {
                                {"EN", "Confirm selection"},
                                {"DE", "Auswahl bestätigen"}
                            },
                            HotKey = Key.Return
                        },
                        new cHotKeyInformation()
                        {
                            Names = new cMultiLanguageDictionary()
                            {
                                {"EN", "Cancel search"},
                                {"DE", "Suche abbrechen"}
                            },
                            HotKey = Key.Escape
                        }
                    }
                });
                // Second category, with a single entry. Its EN and DE titles are the same text.
                newCategoryList.Add(new cHotKeyCategoryInformation()
                {
                    Names = new cMultiLanguageDictionary()
                    {
                        {"EN", "Slim View"},
                        {"DE", "Slim View"}
                    },
                    HotKeyInformation = new List<cHotKeyInformation>()
                    {
                        new cHotKeyInformation()
                        {
                            // Same key as the "Confirm selection" entry in the first category; the
                            // two are listed under different screens.
                            Names = new cMultiLanguageDictionary()
                            {
                                {"EN", "Open Details Page"},
                                {"DE", "Details Page öffnen"}
                            },
                            HotKey = Key.Return
                        }
                    }
                });
                // Third category, with five entries. Three of them are key pairs shown with a
                // slash, and one uses Control with NumPad0.
                newCategoryList.Add(new cHotKeyCategoryInformation()
                {
                    Names = new cMultiLanguageDictionary()
                    {
                        {"EN", "Details Page"},
                        {"DE", "Details Page"}
                    },
                    HotKeyInformation = new List<cHotKeyInformation>()
                    {
                        new cHotKeyInformation()
                        {
                            // Up and Down appear here as well as in the first category; each
                            // category's grid lists only its own rows.
                            Names = new cMultiLanguageDictionary()
                            {
                                {"EN", "Open previous/next category"},
                                {"DE", "Vorherige/nächste Kategorie öffnen"}
                            },
                            HotKey = Key.Up,
                            AlternativeKey = Key.Down
                        },
                        new cHotKeyInformation()
                        {
                            Names = new cMultiLanguageDictionary()
                            {
                                {"EN", "Fold in/out history"},
                                {"DE", "Historie ein-/ausklappen"}
                            },
                            HotKey = Key.Left,
                            AlternativeKey = Key.Right
                        },
                        new cHotKeyInformation()
                        {
                            Names = new cMultiLanguageDictionary()
                            {
                                {"EN", "Opens/closes all categories at once"},
                                {"DE", "Alle Kateogrien auf einmal öffnen/schließen"}
                            },
                            HotKey = Key.OemPlus,
                            AlternativeKey = Key.OemMinus
                        },
                        new cHotKeyInformation()
                        {
                            Names = new cMultiLanguageDictionary()
                            {
                                {"EN", "Open Quick Action menu"},
                                {"DE", "Quick Action Menü öffnen"}
                            },
                            HotKey = Key.Q
                        },
                        new cHotKeyInformation()
                        {
                            Names = new cMultiLanguageDictionary()
                            {
                                {"EN", "Reset zoom"},
                                {"DE", "Zoom zurücksetzen"}
                            },
                            Modifiers = new List<ModifierKeys>()
                            {
                                ModifierKeys.Control
                            },
                            HotKey = Key.NumPad0
                        }
                    }
                });

                // Assigning a new list instance differs from the default, so
                // HotKeyCategoriesChanged runs and calls DrawHotKeyCategories on this window.
                HotKeyCategories = newCategoryList;
            }
            catch (Exception e)
            {
                // A failure is logged and no list is assigned, so the panel stays empty.
                cLogManager.LogException(e);
            }
        }
        #endregion Events

        #region Methods

        /// <summary>
        /// Draws the list HotKeyCategories to the UI
        /// </summary>
        private void DrawHotKeyCategories()
        {
            // If an exception is thrown partway through, only the categories and rows added before
            // it remain visible.
            try
            {
                // Clearing first makes each redraw replace the earlier content instead of adding
                // to it. A null list therefore leaves an empty panel.
                ContentPanel.Children.Clear();
                if (HotKeyCategories == null)
                    return;
                
                foreach(cHotKeyCategoryInformation currentCategory in HotKeyCategories)
                {
                    // Category title text from the multi-language names, placed directly in the
                    // stack panel above its box.
                    TextBlock categoryTitle = new TextBlock()
                    {
                        Text = currentCategory.Names.GetValue(null)
                    };
                    ContentPanel.Children.Add(categoryTitle);
                    
                    // One rounded box per category. Padding and margin set the spacing around the
                    // grid of rows.
                    Border hotKeyRowContainer = new Border()
                    {
                        CornerRadius = new CornerRadius(7.5),
                        Margin = new Thickness(5),
                        Padding = new Thickness(10,5,10,5),
                        Style = null
                    };
                    
                    // A resource reference rather than a fixed value, so the background follows
                    // the resource named by that key and updates if the resource changes.
                    hotKeyRowContainer.SetResourceReference(Control.BackgroundProperty, "BackgroundColor.Menu.MainCategory");
                    
                    // Column 0 has a fixed width of 250 for action names. Column 1 takes the
                    // remaining width for the key display, which is centered inside it.
                    Grid hotKeyRowContainerGrid = new Grid();
                    hotKeyRowContainerGrid.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = new GridLength(250)
                    });
                    hotKeyRowContainerGrid.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    });
                    
                    // Each entry gets its own auto-height row, and both of its cells use index i.
                    // For example, the first category's five entries fill rows 0 to 4.
                    for (int i = 0; i < currentCategory.HotKeyInformation.Count; i++)
                    {
                        cHotKeyInformation currentInformationObject = currentCategory.HotKeyInformation[i];
                        
                        hotKeyRowContainerGrid.RowDefinitions.Add(new RowDefinition()
                        {
                            Height = new GridLength(1, GridUnitType.Auto)
                        });
                        
                        // The action name in the first column, using a font color taken from a
                        // resource.
                        TextBlock actionNameTextBlock = new TextBlock()
                        {
                            Text = currentInformationObject.Names.GetValue(null),
                            FontWeight = FontWeights.Regular
                        };
                        actionNameTextBlock.SetResourceReference(Control.ForegroundProperty, "FontColor.Menu.Categories");
                        Grid.SetColumn(actionNameTextBlock, 0);
                        Grid.SetRow(actionNameTextBlock, i);
                        hotKeyRowContainerGrid.Children.Add(actionNameTextBlock);


                        // Collects the modifiers, the key and an optional alternative key left to
                        // right for the second column.
                        StackPanel hotKeyStackPanel = new StackPanel()
                        {
                            Orientation = Orientation.Horizontal,
                            HorizontalAlignment = HorizontalAlignment.Center
                        };
                        // Every modifier is followed by a "+", so the main key always comes after
                        // the last plus. For Control and Alt with F3 the sequence is: Ctrl text,
                        // "+", "Alt", "+", then the F3 display text.
                        foreach (ModifierKeys currentModifier in currentInformationObject.Modifiers)
                        {
                            Border hotKeyContainer = new Border();
                            
                            // Control is shown with the localized text stored under
                            // "Global.KeyBoard.Ctrl". Any other modifier is shown by its enum
                            // name, for example "Alt".
                            string modifierToDisplay = currentModifier.Equals(ModifierKeys.Control)
                                ? cMultiLanguageSupport.GetItem("Global.KeyBoard.Ctrl")
                                : currentModifier.ToString();
                                
                            // Key labels use a fixed foreground color parsed from a hex string,
                            // not a resource, so they do not follow resource changes the way the
                            // action names do.
                            hotKeyContainer.Child = new TextBlock()
                            {
                                Text = modifierToDisplay,
                                TextAlignment = TextAlignment.Center,
                                FontSize = 11,
                                Margin = new Thickness(0),
                                TextWrapping = TextWrapping.NoWrap,
                                Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#3D3C3C")
                            };
                            hotKeyStackPanel.Children.Add(hotKeyContainer);
                            
                            // display "+" after every modifier container
                            TextBlock plusDisplay = new TextBlock()
                            {
                                Text = "+",
                                Margin = new Thickness(10, 0, 10, 0),
                                FontWeight = FontWeights.Regular
                            };
                            hotKeyStackPanel.Children.Add(plusDisplay);
                        }

                        //key container
                        Border finalHotKeyContainer = new Border();
                        // The key's text comes from GetKeyDisplayString on the entry, not from
                        // Key.ToString, so keys such as OemPlus are shown in whatever form that
                        // method returns.
                        finalHotKeyContainer.Child = new TextBlock()
                        {
                            Text = currentInformationObject.GetKeyDisplayString(currentInformationObject.HotKey),
                            TextAlignment = TextAlignment.Center,
                            FontSize = 11,
                            Margin = new Thickness(0),
                            TextWrapping = TextWrapping.NoWrap,
                            Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#3D3C3C")
                        };
                        // The main key always follows any modifiers and comes before any
                        // alternative.
                        hotKeyStackPanel.Children.Add(finalHotKeyContainer);
                        
                        //display slash if there is an alternative hotkey 
                        if (currentInformationObject.AlternativeKey != null)
                        {
                            //slash
                            TextBlock altKeyDisplay = new TextBlock()
                            {
                                Text = "/",
                                Margin = new Thickness(10, 0, 10, 0),
                                FontWeight = FontWeights.Regular
                            };
                            
                            // The slash separates the main key from the alternative. Modifiers are
                            // not repeated before the alternative key.
                            hotKeyStackPanel.Children.Add(altKeyDisplay);
                            
                            //alternative key container
                            Border alternativeHotKeyContainer = new Border();
                            // AlternativeKey can be null, so it is cast to Key here, inside the
                            // branch that has already checked it is not null.
                            alternativeHotKeyContainer.Child = new TextBlock()
                            {
                                Text = currentInformationObject.GetKeyDisplayString((Key)currentInformationObject.AlternativeKey),
                                FontSize = 11,
                                TextAlignment = TextAlignment.Center,
                                Margin = new Thickness(0),
                                TextWrapping = TextWrapping.NoWrap,
                                Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#3D3C3C")
                            };
                            hotKeyStackPanel.Children.Add(alternativeHotKeyContainer);
                        }
                        
                        // finish
                        Grid.SetColumn(hotKeyStackPanel, 1);
                        // Same row index as the action name, which places the key display next to
                        // its action.
                        Grid.SetRow(hotKeyStackPanel, i);
                        hotKeyRowContainerGrid.Children.Add(hotKeyStackPanel);
                    }
                    
                    // The grid is attached to the box only after all rows are added, and the box
                    // is placed in the panel right after its title.
                    hotKeyRowContainer.Child = hotKeyRowContainerGrid;
                    ContentPanel.Children.Add(hotKeyRowContainer);
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
        }

        #endregion

        #region IBlurInvoker

        /// <summary>
        /// Wired to IsVisibleChanged in the XAML, so it runs on both show and hide and passes this
        /// window to BlurInvoker. Exceptions are logged instead of being thrown back into WPF's
        /// event dispatch.
        /// </summary>
        public void BlurInvoker_IsActiveChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try 
                {
                    BlurInvoker.InvokeVisibilityChanged(this, new EventArgs());
                }
                catch (Exception ex)
                {
                    cLogManager.LogException(ex);
                }
        }
        
        /// <summary>
        /// Reports the window's current visibility as its active state. It therefore matches the
        /// state that has just changed when BlurInvoker_IsActiveChanged runs.
        /// </summary>
        public bool BlurInvoker_IsActive
        {
            get { return this.IsVisible; }
        }

        #endregion IBlurInvoker

        #region Click Events

        /// <summary>
        /// Both input handlers below lead here, so mouse and touch close the window the same way.
        /// </summary>
        private void CloseButton_Click()
        {
            Close();
        }
        private void CloseButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CloseButton_Click();
        }
        /// <summary>
        /// Closes the window as soon as a touch starts on the icon, whereas the mouse path waits
        /// for the left button to be released.
        /// </summary>
        private void CloseButton_TouchDown(object sender, TouchEventArgs e)
        {
            CloseButton_Click();
            e.Handled = true;
        }

        #endregion
    }
}
