/*
 * Turns a built-in icon name and the part asked for ("primary" or "secondary") into the path
 * geometry of that part. The icons' art is not in the tree: every icon gets one shared blank
 * placeholder geometry, a 24 x 24 box that draws nothing, so the icon keeps its square place.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using DormeTra.Enums;

namespace FasdDesktopUi.Basics.UserControls.AdaptableIcon
{
    public class InternIconNameToPathConverter : IValueConverter
    {
        private static readonly PathGeometry placeholderGeometry = CreatePlaceholderGeometry();

        private static PathGeometry CreatePlaceholderGeometry()
        {
            PathFigure box = new PathFigure(new Point(0, 0), new PathSegment[] { new LineSegment(new Point(24, 24), false) }, false) { IsFilled = false };
            PathGeometry geometry = new PathGeometry(new[] { box });
            geometry.Freeze();
            return geometry;
        }

        /// <summary>
        /// Returns the geometry for an enumInternIcons value and the part named by parameter;
        /// null for any other value or part.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is enumInternIcons))
                return null;

            switch (parameter as string)
            {
                case "primary":
                case "secondary":
                    return placeholderGeometry;
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
