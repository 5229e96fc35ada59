using System.IO;

namespace FileRecovery.Classes
{
    public static class StringRemovePathSeparator
    {
        /// <summary>
        /// The path without a trailing separator.
        /// </summary>
        public static string RemoveLastPathSeparator(string path)
        {
            return path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
