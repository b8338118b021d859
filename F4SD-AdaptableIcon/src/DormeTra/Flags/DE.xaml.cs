/*
 * Code-behind for a control whose XAML draws three flag paths.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DormeTra.Flags
{
    /// <summary>
    /// Interaction logic for DE.xaml
    /// </summary>
    public partial class DE : UserControl
    {
        public DE()
        {
            // Loads the XAML canvas; otherwise nothing renders.
            InitializeComponent();
        }
    }
}
