namespace Allalor.Igloo.SaveGame.Serialization
{
    /// <summary>
    /// Entry of a type table being written: the index the type is stored under and its version.
    /// </summary>
    public struct IndexVersionItem
    {
        public int Index;
        public int Version;
    }
}
