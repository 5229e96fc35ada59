namespace FileRecovery.Classes
{
    /// <summary>
    /// The text in the user's language. No translations are shipped, so the text comes back as it is.
    /// </summary>
    public static class StringTranslator
    {
        public static string Translate(string text)
        {
            return text;
        }
    }
}
