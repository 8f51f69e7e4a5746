/*
 * Struct counterpart of SerializerClass. Its header is only the writer's CurVersion as a 4-byte
 * int, because the struct's type is fixed by T and needs no name. Read takes that version back and
 * passes it to ReadBinary, which is called on a default-initialised T.
 */
using System;
using System.IO;

namespace Allalor.Igloo.SaveGame.Serialization
{
    public sealed class SerializerStruct<T> : Serialization
        where T : struct, ISerializable<T>, IEquatable<T>
    {
        public static T Read(BinaryReader aBinReader, out T aValue)
        {
            int lVersion;

            ReadTypeHeader(aBinReader, out lVersion);
            return ReadData(aBinReader, lVersion, out aValue);
        }

        public static void Write(BinaryWriter aBinWriter, T aValue)
        {
            WriteTypeHeader(aBinWriter, aValue.CurVersion);
            WriteData(aBinWriter, aValue);
        }

        internal static void ReadTypeHeader(BinaryReader aBinReader, out int aVersion)
        {
            aVersion = SerializerValue<int>.Read(aBinReader, out aVersion);
        }

        internal static T ReadData(BinaryReader aBinReader, int version, out T aValue)
        {
            // Starts from default(T). Callers should use the returned value, which is whatever
            // ReadBinary produces.
            aValue = default(T);
            return aValue.ReadBinary(aBinReader, version);
        }

        internal static void WriteTypeHeader(BinaryWriter aBinWriter, int aVersion)
        {
            SerializerValue<int>.Write(aBinWriter, aVersion);
        }

        internal static void WriteData(BinaryWriter aBinWriter, T aValue)
        {
            aValue.WriteBinary(aBinWriter);
        }
    }
}
