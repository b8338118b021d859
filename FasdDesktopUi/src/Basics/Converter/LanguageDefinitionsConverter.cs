/*
 * Turns a language key (the converter parameter) into the text of the current language. A bound
 * or passed value fills the text's {0} placeholder, so "Searchbar.LessThan.Days" with 2 can read
 * "less than 2 days".
 */
using System;
using System.Globalization;
using System.Windows.Data;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;

namespace FasdDesktopUi.Basics.Converter
{
    public class LanguageDefinitionsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = cMultiLanguageSupport.GetItem(parameter as string);
            try
            {
                if (text != null && value != null)
                    return string.Format(text, value);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
