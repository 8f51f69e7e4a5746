/*
 * Reads and writes reference-type objects behind a header that names their exact runtime type, so
 * a value stored through a base type T comes back as the same derived class. Write emits the
 * header, which holds the type name and the object's CurVersion, and then the object's own
 * WriteBinary data. Read consumes the header first, creates that runtime type, and passes the
 * stored version to ReadBinary.
 */
using System;
using System.IO;

namespace Allalor.Igloo.SaveGame.Serialization
{
    public sealed class SerializerClass<T> : Serialization
        where T : class, ISerializable<T>, new()
    {
        public static T Read(BinaryReader aBinReader, out T aValue)
        {
            int lVersion;
            Type lCurType;

            ReadTypeHeader(aBinReader, out lVersion, out lCurType);
            return ReadData(aBinReader, lVersion, lCurType, out aValue);
        }

        public static void Write(BinaryWriter aBinWriter, T aValue)
        {
            WriteTypeHeader(aBinWriter, aValue);
            WriteData(aBinWriter, aValue);
        }

        internal static void ReadTypeHeader(BinaryReader aBinReader, out int aVersion, out Type aCurrentType)
        {
            // Throws if the stored type name cannot be resolved, so aCurrentType is not null when
            // this path reaches ReadData.
            aCurrentType = Type.GetType(aBinReader.ReadString(), true);
            aVersion = SerializerValue<int>.Read(aBinReader, out aVersion);
        }

        internal static T ReadData(BinaryReader aBinReader, int aVersion, Type aCurrentType, out T aValue)
        {
            // Rejects a stored type that is neither T nor derived from it, such as a header naming
            // an unrelated class.
            if (aCurrentType == null || !typeof(T).IsAssignableFrom(aCurrentType))
                throw new SerializationException(string.Format("Type {0} is not compatible with {1}", aCurrentType, typeof(T).Name));
            // Created from the stored runtime type, not from T, so that type needs its own public
            // parameterless constructor.
            aValue = (T)Activator.CreateInstance(aCurrentType);
            return aValue.ReadBinary(aBinReader, aVersion);
        }

        internal static void WriteTypeHeader(BinaryWriter aBinWriter, T aValue)
        {
            // Uses the runtime type, so aValue must not be null.
            aBinWriter.Write(aValue.GetType().AssemblyQualifiedName);
            SerializerValue<int>.Write(aBinWriter, aValue.CurVersion);
        }

        internal static void WriteData(BinaryWriter aBinWriter, T aValue)
        {
            aValue.WriteBinary(aBinWriter);
        }
    }
}
