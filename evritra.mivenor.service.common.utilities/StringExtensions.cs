namespace evritra.mivenor.service.common.utilities
{
    public static class StringExtensions
    {
        /// <summary>
        /// Same as string.Format: throws FormatException when a placeholder has no matching
        /// argument.
        /// </summary>
        public static string FormatString(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
