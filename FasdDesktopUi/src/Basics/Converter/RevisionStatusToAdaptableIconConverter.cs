/*
 * Picks the icon of a quick action step from its revision status. One binding of the status feeds
 * the intern icon, the gif and the material icon of an AdaptableIcon; each target gets a value
 * only when the status is shown with an icon of its kind, the others get null: a running step
 * shows the loading spinner, a finished step a check, a failed step a cross, a cancelled step the
 * close icon, and an unknown (not yet started) step nothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DormeTra.Enums;
using FasdCockpitBase.Models;
using LORDALIX.FASD.Base;

namespace FasdDesktopUi.Basics.Converter
{
    public class RevisionStatusToAdaptableIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is enumQuickActionRevisionStatus status))
                return null;

            if (targetType == typeof(enumInternGif?) || targetType == typeof(enumInternGif))
                return status == enumQuickActionRevisionStatus.inProgress ? enumInternGif.loadingSpinner : (enumInternGif?)null;

            if (targetType == typeof(enumInternIcons?) || targetType == typeof(enumInternIcons))
            {
                switch (status)
                {
                    case enumQuickActionRevisionStatus.finishedSuccessfull:
                        return enumInternIcons.Misc_Check;
                    case enumQuickActionRevisionStatus.finishedWithError:
                        return enumInternIcons.Toggle_Close;
                    case enumQuickActionRevisionStatus.canceled:
                        return enumInternIcons.close;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
