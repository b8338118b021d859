// Stand-in for the MaterialIcons icon library (not served by any registry here): the icon
// control, with the one member the icon painter sets. It draws no glyph (the art is not here);
// Foreground comes from Control.
using System.Windows;
using System.Windows.Controls;

namespace MaterialIcons
{
    public class MaterialIcon : Control
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(MaterialIconType), typeof(MaterialIcon));

        public MaterialIconType Icon
        {
            get { return (MaterialIconType)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
    }
}
