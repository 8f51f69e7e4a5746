namespace Allalor.Igloo.SaveGame.IO
{
    /// <summary>
    /// File operations used by the save game, on the device's file system.
    /// </summary>
    public static class File
    {
        public static bool Exists(string aPath)
        {
            return System.IO.File.Exists(aPath);
        }

        public static void Delete(string aPath)
        {
            System.IO.File.Delete(aPath);
        }

        public static void Move(string aSourceFileName, string aDestFileName)
        {
            System.IO.File.Move(aSourceFileName, aDestFileName);
        }
    }
}
