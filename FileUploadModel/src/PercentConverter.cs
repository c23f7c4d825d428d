using System;

namespace FileUploadModel
{
    /// <summary>
    /// The helpers FileSizeConverter calls. ႰႰ looks up one of the code's hidden strings; their table is
    /// not part of this source and no decoder is written, so it answers string.Empty.
    /// </summary>
    internal static class PercentConverter
    {
        /// <summary>
        /// Rounds value to digits decimals; the last two arguments are not used.
        /// </summary>
        internal static double ႰႷ(double value, int digits, int unused1, int unused2)
        {
            return Math.Round(value, digits);
        }

        internal static string ႰႰ(int id)
        {
            return string.Empty;
        }
    }
}
