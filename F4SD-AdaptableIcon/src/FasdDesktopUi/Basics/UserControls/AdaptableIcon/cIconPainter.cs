/*
 * Turns a cIconInformation description into a WPF element. The nested cIconInformation records,
 * through IconType, which kind of icon was chosen last, and the caller fills in colours before
 * calling GetIcon. GetIcon then dispatches on IconType to build a two-path vector icon in a
 * Viewbox, a Material icon, an animated GIF image or a flag control. It creates a new element on
 * every call.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using MaterialIcons;
using DormeTra.Enums;
using DormeTra.Flags;
using WpfAnimatedGif;
using System.Windows.Media.Imaging;
using LORDALIX.Logging;

namespace FasdDesktopUi.Basics.UserControls.AdaptableIcon
{
    public class cIconPainter
    {
        #region Variables

        /// <summary>
        /// One converter instance shared by all calls. It is asked for a primary and a secondary
        /// geometry for each built-in icon.
        /// </summary>
        private static readonly InternIconNameToPathConverter internIconConverter = new InternIconNameToPathConverter();

        #endregion

        #region Classes

        /// <summary>
        /// Each UpdateIconInformation overload sets IconType together with its own selection field
        /// and IconName. The other selection fields keep their older values, so IconType alone
        /// decides what GetIcon draws.
        /// </summary>
        public class cIconInformation
        {
            #region Properties

            public enumInternIcons? InternIcon { get; private set; }
            public enumInternGif? InternGif { get; private set; }
            public MaterialIconType? MaterialIcon { get; private set; }
            public enumCountryCode? CountryCode { get; private set; }

            public string IconName { get; private set; }
            public enumIconTypes IconType { get; private set; }

            /// <summary>
            /// Settable from outside, unlike the selection fields, so AdaptableIcon can refresh
            /// colours and sizes without changing the chosen icon.
            /// </summary>
            public Brush PrimaryIconColor { get; set; }
            public Brush SecondaryIconColor { get; set; }

            public double IconHeightInPx { get; set; }
            public double IconWidthInPx { get; set; }

            #endregion

            #region update icon information

            public void UpdateIconInformation(enumInternIcons internIcon)
            {
                IconType = enumIconTypes.intern;
                InternIcon = internIcon;
                IconName = internIcon.ToString();
            }

            public void UpdateIconInformation(enumInternGif internGif)
            {
                IconType = enumIconTypes.gif;
                InternGif = internGif;
                IconName = InternGif.ToString();
            }

            public void UpdateIconInformation(MaterialIconType materialIcon)
            {
                IconType = enumIconTypes.material;
                MaterialIcon = materialIcon;
                IconName = materialIcon.ToString();
            }

            public void UpdateIconInformation(enumCountryCode countryCode)
            {
                IconType = enumIconTypes.flag;
                CountryCode = countryCode;
                IconName = countryCode.ToString();
            }

            #endregion
        }

        #endregion

        #region DrawIcon

        /// <summary>
        /// Returns null for any IconType not listed here, and AdaptableIcon then shows no icon.
        /// </summary>
        public static FrameworkElement GetIcon(cIconInformation IconInformation)
        {
            switch (IconInformation.IconType)
            {
                case enumIconTypes.intern:
                    return GetInternIcon(IconInformation);
                case enumIconTypes.material:
                    return GetMaterialIcon(IconInformation);
                case enumIconTypes.gif:
                    return GetGif(IconInformation);
                case enumIconTypes.flag:
                    return GetFlag(IconInformation);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Stacks two Path elements in one Grid inside a Viewbox, so both scale together to the
        /// available space. The secondary path is added later and is therefore drawn on top. If the
        /// converter yields no PathGeometry for a part, that Path keeps no data and draws nothing.
        /// On an exception the Viewbox is still returned, possibly empty.
        /// </summary>
        private static FrameworkElement GetInternIcon(cIconInformation IconInformation)
        {
            Viewbox icon = new Viewbox();
            try
            {
                Grid iconGrid = new Grid();

                Path primaryColorPath = new Path()
                {
                    Fill = IconInformation.PrimaryIconColor
                };
                if (internIconConverter.Convert(IconInformation.InternIcon, null, "primary", null) is PathGeometry primaryColorPathGeometry)
                {
                    primaryColorPath.Data = primaryColorPathGeometry;
                }
                iconGrid.Children.Add(primaryColorPath);

                Path secondaryColorPath = new Path()
                {
                    Fill = IconInformation.SecondaryIconColor
                };
                if (internIconConverter.Convert(IconInformation.InternIcon, null, "secondary", null) is PathGeometry secondaryColorPathGeometry)
                {
                    secondaryColorPath.Data = secondaryColorPathGeometry;
                }
                iconGrid.Children.Add(secondaryColorPath);

                icon.Child = iconGrid;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return icon;
        }

        private static MaterialIcon GetMaterialIcon(cIconInformation IconInformation)
        {
            MaterialIcon materialIcon = new MaterialIcon();
            try
            {
                // If no Material icon was recorded, Value throws. The exception is logged and the
                // control is returned without an icon set.
                materialIcon.Icon = IconInformation.MaterialIcon.Value;
                materialIcon.Foreground = IconInformation.PrimaryIconColor;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return materialIcon;
        }

        private static Image GetGif(cIconInformation IconInformation)
        {
            BitmapImage image = new BitmapImage();
            // The source must be set between BeginInit and EndInit. Any unlisted value falls back
            // to the party-popper image. Exceptions here are not caught locally and are logged by
            // UpdateIcon's handler.
            image.BeginInit();
            switch (IconInformation.InternGif)
            {
                case enumInternGif.partyPopper:
                    image.UriSource = new Uri("pack://application:,,,/Resources/party-popper.gif");
                    break;
                case enumInternGif.loadingSpinner:
                    image.UriSource = new Uri("pack://application:,,,/Resources/loading_spinner.gif");
                    break;
                case enumInternGif.loadingPoints:
                    image.UriSource = new Uri("pack://application:,,,/Resources/loading_points.gif");
                    break;
                default:
                    image.UriSource = new Uri("pack://application:,,,/Resources/party-popper.gif");
                    break;
            }
            image.EndInit();
            Image gif = new Image();
            // Setting the source through ImageBehavior instead of Image.Source lets WpfAnimatedGif
            // play all of the frames.
            ImageBehavior.SetAnimatedSource(gif, image);
            return gif;
        }

        private static FrameworkElement GetFlag(cIconInformation IconInformation)
        {
            try
            {
                if (IconInformation.CountryCode != null)
                {
                    // Only DE and GB have flag controls. Any other country code returns null,
                    // which leaves the icon area empty.
                    switch (IconInformation.CountryCode)
                    {
                        case enumCountryCode.DE:
                            return new DE();
                        case enumCountryCode.GB:
                            return new GB();                        
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return null;
        }

        #endregion
    }
}
