namespace Allalor.Igloo.SaveGame.IO
{
    /// <summary>
    /// Directory operations used by the save game, on the device's file system.
    /// </summary>
    public static class Directory
    {
        public static bool Exists(string aPath)
        {
            return System.IO.Directory.Exists(aPath);
        }

        public static void CreateDirectory(string aPath)
        {
            System.IO.Directory.CreateDirectory(aPath);
        }
    }
}
