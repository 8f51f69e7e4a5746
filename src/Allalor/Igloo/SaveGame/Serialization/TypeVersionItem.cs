using System;

namespace Allalor.Igloo.SaveGame.Serialization
{
    /// <summary>
    /// Entry of a type table read back from a save: the stored type and the version it was written with.
    /// </summary>
    public struct TypeVersionItem
    {
        public int Version;
        public Type Type;
    }
}
