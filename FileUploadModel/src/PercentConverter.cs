namespace FileUploadModel
{
    /// <summary>
    /// The lookup FileSizeConverter calls for the code's hidden strings. Their table is not part of
    /// this source and no decoder is written, so ႰႰ answers string.Empty.
    /// </summary>
    internal static class PercentConverter
    {
        internal static string ႰႰ(int id)
        {
            return string.Empty;
        }
    }
}
