namespace Allalor.Igloo.SaveGame.IO
{
    /// <summary>
    /// Path operations used by the save game, on the device's file system.
    /// </summary>
    public static class Path
    {
        public static string Combine(string aPath1, string aPath2)
        {
            return System.IO.Path.Combine(aPath1, aPath2);
        }

        public static string GetDirectoryName(string aPath)
        {
            return System.IO.Path.GetDirectoryName(aPath);
        }
    }
}
