namespace FileRecovery.Classes
{
    public static class StringCut
    {
        /// <summary>
        /// At most length characters of text.
        /// </summary>
        public static string Cut(string text, int length)
        {
            return text.Length > length ? text.Substring(0, length) : text;
        }
    }
}
