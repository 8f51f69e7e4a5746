namespace Allalor.Igloo.SaveGame.IO
{
    /// <summary>
    /// Checks and clean-up for the path and file names given to a storage file.
    /// </summary>
    public static class PathStringExtensions
    {
        private static readonly char[] SEPARATORS = { '/', '\\' };

        /// <summary>
        /// Whether the string holds a character of <see cref="System.IO.Path.GetInvalidPathChars()"/>.
        /// </summary>
        public static bool ContainsInvalidPathChars(this string aPath)
        {
            return aPath.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0;
        }

        /// <summary>
        /// Whether the string holds a character of <see cref="System.IO.Path.GetInvalidFileNameChars()"/>.
        /// </summary>
        public static bool ContainsInvalidFileNameChars(this string aFileName)
        {
            return aFileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0;
        }

        /// <summary>
        /// Makes a relative sub-path: surrounding white space is trimmed, both separator kinds become
        /// the platform's, and empty segments (leading, trailing or doubled separators) are dropped,
        /// so the result is never rooted and combines under the base folder. An empty string stays
        /// empty.
        /// </summary>
        public static string Sanitize(this string aPath)
        {
            string[] parts = aPath.Trim().Split(SEPARATORS, System.StringSplitOptions.RemoveEmptyEntries);
            return string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), parts);
        }
    }
}
