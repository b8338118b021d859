/*
 * Code-behind for a control whose XAML layers a rectangle, paths and a viewbox.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DormeTra.Flags
{
    /// <summary>
    /// Interaction logic for GB.xaml
    /// </summary>
    public partial class GB : UserControl
    {
        public GB()
        {
            // Loads that XAML; otherwise the control stays empty.
            InitializeComponent();
        }
    }
}
