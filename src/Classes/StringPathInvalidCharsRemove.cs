using System.IO;

namespace FileRecovery.Classes
{
    public static class StringPathInvalidCharsRemove
    {
        /// <summary>
        /// The name without the characters that a file name may not hold.
        /// </summary>
        public static string PathInvalidCharsRemove(string name)
        {
            return string.Concat(name.Split(Path.GetInvalidFileNameChars()));
        }
    }
}
