using System.IO;

namespace Allalor.Igloo.SaveGame.Serialization
{
    /// <summary>
    /// A type that writes itself to a binary save stream and reads itself back, with a version so
    /// older layouts can still be read.
    /// </summary>
    public interface ISerializable<T>
    {
        /// <summary>Version written with the data; ReadBinary receives the version it was written with.</summary>
        int CurVersion { get; }

        T ReadBinary(BinaryReader aBinReader, int aVersion);

        void WriteBinary(BinaryWriter aBinWriter);
    }
}
