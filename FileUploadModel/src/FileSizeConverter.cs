/*
 * Formats a long byte count for one-way data binding as a size scaled by powers of 1024, rounded
 * to two decimals, with a suffix string from PercentConverter.ႰႰ.
 */
using System;
using System.Windows.Data;

namespace FileUploadModel
{

    public class FileSizeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a boxed long, including null or an int, displays as "-".
            if (!(value is long))
            {
                return "-";
            }

            long size = (long) value;
            string result;
            if (size >= 1073741824L)
            {
                // For example, 1610612736 divided by 1073741824 gives 1.5 before the suffix.
                result = Math.Round(size / 1073741824d, 2) + PercentConverter.ႰႰ(822959692);
            }
            else if (size >= 1048576L)
            {
                result = Math.Round(size / 1048576d, 2) + PercentConverter.ႰႰ(822959683);
            }
            else if (size >= 1024L)
            {
                result = Math.Round(size / 1024d, 2) + PercentConverter.ႰႰ(822959682);
            }
            else
            {
                // Below 1024 the raw count is shown unscaled.
                result = size + PercentConverter.ႰႰ(822959681);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}
