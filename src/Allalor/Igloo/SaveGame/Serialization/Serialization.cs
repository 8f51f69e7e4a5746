/*
 * Encodes values to and decodes them from a binary stream using BinaryReader and BinaryWriter.
 * GetSerialisationType maps each supported built-in or Unity type to a small nested codec. Each
 * codec writes the value's fields in a fixed order and reads them back in that same order, and
 * SerializerValue<T> caches one codec per type. Types implementing ISerializable<T> go through
 * SerializeSerialisationType instead, which hands the stream to the object's own ReadBinary and
 * WriteBinary along with a version number. The type-table helpers store each Type with an index
 * and a version, then resolve the names back to public Types when reading.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Allalor.Igloo.SaveGame.Serialization
{
    public class Serialization
    {
        public const int UNDEFINED_VERSION = -1;
        public const int NULL_ENTRY = -1;

        /// <summary>
        /// Codec for one value type. FromBinaryStream returns the value it reads and also hands it
        /// back through the out parameter, so callers can use either. A reader must consume exactly
        /// the bytes the matching writer produced, in the same order, or every value after it in
        /// the stream is misread.
        /// </summary>
        public interface ISerialisationType<T>
        {
            //Read from Bin File
            T FromBinaryStream(BinaryReader aBinReader, out T aValueRead);
            //Write to Bin File
            void ToBinaryStream(BinaryWriter aBinWriter, T aValueWrite);
        }

        /// <summary>
        /// Counterpart of ISerialisationType for types that encode themselves through
        /// ISerializable&lt;T&gt;. The new() constraint lets an implementation build an empty
        /// instance before filling it from the stream.
        /// </summary>
        public interface ISerializableTypeClass<T>
            where T : ISerializable<T>, new()
        {
            //Read from Bin File
            ISerializable<T> FromBinaryStream(BinaryReader aBinRdr, out T aValue);
            //Write to Bin File
            void ToBinaryStream(BinaryWriter aBinWrt, T aValue);
        }

        /// <summary>
        /// Picks the codec by exact type match, so a derived or wrapper type never matches a
        /// branch. A new codec object is created on every call, which is why SerializerValue caches
        /// the result once per T. Each as-cast succeeds because the chosen codec implements
        /// ISerialisationType of the very type just compared. For any other type, including
        /// ISerializable&lt;T&gt; implementations, it logs an error and returns null.
        /// </summary>
        public static ISerialisationType<T> GetSerialisationType<T>()
        {
            ISerialisationType<T> lSerializer = null;
            Type lSerializedType = typeof(T);

            if (lSerializedType == typeof(sbyte))
                lSerializer = new SByteSerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(byte))
                lSerializer = new ByteSerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(char))
                lSerializer = new CharSerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(short))
                lSerializer = new ShortSerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(ushort))
                lSerializer = new UShortSerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(int))
                lSerializer = new IntSerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(uint))
                lSerializer = new UIntSerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(long))
                lSerializer = new LongSerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(ulong))
                lSerializer = new ULongSerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(decimal))
                lSerializer = new DecimalSerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(float))
                lSerializer = new FloatSerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(double))
                lSerializer = new DoubleSerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(bool))
                lSerializer = new BooleanSerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(string))
                lSerializer = new StringSerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(byte[]))
                lSerializer = new ByteArraySerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(char[]))
                lSerializer = new CharArraySerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(UnityEngine.Vector2))
                lSerializer = new Vector2SerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(UnityEngine.Vector3))
                lSerializer = new Vector3SerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(UnityEngine.Vector4))
                lSerializer = new Vector4SerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(UnityEngine.Quaternion))
                lSerializer = new QuaternionSerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(UnityEngine.Matrix4x4))
                lSerializer = new Matrix4x4SerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(UnityEngine.Color))
                lSerializer = new ColorSerialisationType() as ISerialisationType<T>;
            else if (lSerializedType == typeof(UnityEngine.Color32))
                lSerializer = new Color32SerialisationType() as ISerialisationType<T>;
            else
                UnityEngine.Debug.LogError("serialisation not suported for type : " + lSerializedType);

            // Null here for an unsupported type; no exception is raised at this point.
            return lSerializer;
        }

        /// <summary>
        /// The primitive codecs from here on use BinaryWriter's fixed-size little-endian encoding:
        /// an sbyte, byte or bool takes 1 byte, a short 2, an int or float 4, a long or double 8,
        /// and a decimal 16.
        /// </summary>
        protected class SByteSerialisationType : ISerialisationType<sbyte>
        {
            sbyte ISerialisationType<sbyte>.FromBinaryStream(BinaryReader aBinReader, out sbyte aValueRead)
            { return aValueRead = aBinReader.ReadSByte(); }

            void ISerialisationType<sbyte>.ToBinaryStream(BinaryWriter aBinWriter, sbyte aValueWrite)
            { aBinWriter.Write(aValueWrite); }
        }

        protected class ByteSerialisationType : ISerialisationType<byte>
        {
            byte ISerialisationType<byte>.FromBinaryStream(BinaryReader aBinReader, out byte aValueRead)
            { return aValueRead = aBinReader.ReadByte(); }

            void ISerialisationType<byte>.ToBinaryStream(BinaryWriter aBinWriter, byte aValueWrite)
            { aBinWriter.Write(aValueWrite); }
        }

        /// <summary>
        /// A char goes through the writer's text encoding, so its byte count depends on that
        /// encoding and on the character, and the reader must use the same encoding.
        /// </summary>
        protected class CharSerialisationType : ISerialisationType<char>
        {
            char ISerialisationType<char>.FromBinaryStream(BinaryReader aBinReader, out char aValueRead)
            { return aValueRead = aBinReader.ReadChar(); }

            void ISerialisationType<char>.ToBinaryStream(BinaryWriter aBinWriter, char aValueWrite)
            { aBinWriter.Write(aValueWrite); }
        }

        protected class ShortSerialisationType : ISerialisationType<short>
        {
            short ISerialisationType<short>.FromBinaryStream(BinaryReader aBinReader, out short aValueRead)
            { return aValueRead = aBinReader.ReadInt16(); }

            void ISerialisationType<short>.ToBinaryStream(BinaryWriter aBinWriter, short aValueWrite)
            { aBinWriter.Write(aValueWrite); }
        }

        protected class UShortSerialisationType : ISerialisationType<ushort>
        {
            ushort ISerialisationType<ushort>.FromBinaryStream(BinaryReader aBinReader, out ushort aValueRead)
            { return aValueRead = aBinReader.ReadUInt16(); }

            void ISerialisationType<ushort>.ToBinaryStream(BinaryWriter aBinWriter, ushort aValueWrite)
            { aBinWriter.Write(aValueWrite); }
        }

        protected class IntSerialisationType : ISerialisationType<int>
        {
            int ISerialisationType<int>.FromBinaryStream(BinaryReader aBinReader, out int aValueRead)
            { return aValueRead = aBinReader.ReadInt32(); }

            void ISerialisationType<int>.ToBinaryStream(BinaryWriter aBinWriter, int aValueWrite)
            { aBinWriter.Write(aValueWrite); }
        }

        protected class UIntSerialisationType : ISerialisationType<uint>
        {
            uint ISerialisationType<uint>.FromBinaryStream(BinaryReader aBinReader, out uint aValueRead)
            { return aValueRead = aBinReader.ReadUInt32(); }

            void ISerialisationType<uint>.ToBinaryStream(BinaryWriter aBinWriter, uint aValueWrite)
            { aBinWriter.Write(aValueWrite); }
        }

        protected class LongSerialisationType : ISerialisationType<long>
        {
            long ISerialisationType<long>.FromBinaryStream(BinaryReader aBinReader, out long aValueRead)
            { return aValueRead = aBinReader.ReadInt64(); }

            void ISerialisationType<long>.ToBinaryStream(BinaryWriter aBinWriter, long aValueWrite)
            { aBinWriter.Write(aValueWrite); }
        }

        protected class ULongSerialisationType : ISerialisationType<ulong>
        {
            ulong ISerialisationType<ulong>.FromBinaryStream(BinaryReader aBinReader, out ulong aValueRead)
            { return aValueRead = aBinReader.ReadUInt64(); }

            void ISerialisationType<ulong>.ToBinaryStream(BinaryWriter aBinWriter, ulong aValueWrite)
            { aBinWriter.Write(aValueWrite); }
        }

        protected class DecimalSerialisationType : ISerialisationType<decimal>
        {
            decimal ISerialisationType<decimal>.FromBinaryStream(BinaryReader aBinReader, out decimal aValueRead)
            { return aValueRead = aBinReader.ReadDecimal(); }

            void ISerialisationType<decimal>.ToBinaryStream(BinaryWriter aBinWriter, decimal aValueWrite)
            { aBinWriter.Write(aValueWrite); }
        }

        protected class FloatSerialisationType : ISerialisationType<float>
        {
            float ISerialisationType<float>.FromBinaryStream(BinaryReader aBinReader, out float aValueRead)
            { return aValueRead = aBinReader.ReadSingle(); }

            void ISerialisationType<float>.ToBinaryStream(BinaryWriter aBinWriter, float aValueWrite)
            { aBinWriter.Write(aValueWrite); }
        }

        protected class DoubleSerialisationType : ISerialisationType<double>
        {
            double ISerialisationType<double>.FromBinaryStream(BinaryReader aBinReader, out double aValueRead)
            { return aValueRead = aBinReader.ReadDouble(); }

            void ISerialisationType<double>.ToBinaryStream(BinaryWriter aBinWriter, double aValueWrite)
            { aBinWriter.Write(aValueWrite); }
        }

        protected class BooleanSerialisationType : ISerialisationType<bool>
        {
            bool ISerialisationType<bool>.FromBinaryStream(BinaryReader aBinReader, out bool aValueRead)
            { return aValueRead = aBinReader.ReadBoolean(); }

            void ISerialisationType<bool>.ToBinaryStream(BinaryWriter aBinWriter, bool aValueWrite)
            { aBinWriter.Write(aValueWrite); }
        }

        /// <summary>
        /// BinaryWriter prefixes the string with its encoded byte length as a 7-bit variable-length
        /// integer, and ReadString relies on that prefix to find the string's end. A null string is
        /// not accepted by Write.
        /// </summary>
        protected class StringSerialisationType : ISerialisationType<string>
        {
            string ISerialisationType<string>.FromBinaryStream(BinaryReader aBinReader, out string aValueRead)
            { return aValueRead = aBinReader.ReadString(); }

            void ISerialisationType<string>.ToBinaryStream(BinaryWriter aBinWriter, string aValueWrite)
            { aBinWriter.Write(aValueWrite); }
        }

        /// <summary>
        /// Stored as a 4-byte element count followed by the raw bytes; for example, {7, 8, 9}
        /// becomes 03 00 00 00 07 08 09. BinaryWriter writes arrays without a length, so the reader
        /// needs this count to know how many bytes belong to the array.
        /// </summary>
        protected class ByteArraySerialisationType : ISerialisationType<byte[]>
        {
            byte[] ISerialisationType<byte[]>.FromBinaryStream(BinaryReader aBinReader, out byte[] aValueRead)
            {
                int length = aBinReader.ReadInt32();
                // ReadBytes returns a shorter array if the stream ends before length bytes are
                // read.
                return aValueRead = aBinReader.ReadBytes(length);
            }

            void ISerialisationType<byte[]>.ToBinaryStream(BinaryWriter aBinWriter, byte[] aValueWrite)
            {
                // The array must not be null, because its Length is taken before anything is
                // written.
                aBinWriter.Write(aValueWrite.Length);
                aBinWriter.Write(aValueWrite);
            }
        }

        /// <summary>
        /// The prefix counts chars, not bytes. ReadChars therefore decodes exactly that many
        /// characters with the reader's encoding, however many bytes each one takes.
        /// </summary>
        protected class CharArraySerialisationType : ISerialisationType<char[]>
        {
            char[] ISerialisationType<char[]>.FromBinaryStream(BinaryReader aBinReader, out char[] aValueRead)
            {
                int length = aBinReader.ReadInt32();
                return aValueRead = aBinReader.ReadChars(length);
            }

            void ISerialisationType<char[]>.ToBinaryStream(BinaryWriter aBinWriter, char[] aValueWrite)
            {
                aBinWriter.Write(aValueWrite.Length);
                aBinWriter.Write(aValueWrite);
            }
        }

        /// <summary>
        /// Set Version before reading. The bytes written by ToBinaryStream carry no version of
        /// their own, and FromBinaryStream passes this property to ReadBinary.
        /// </summary>
        protected class SerializeSerialisationType<T> : ISerializableTypeClass<T>
            where T : ISerializable<T>, new()
        {
            public int Version { get; set; }

            ISerializable<T> ISerializableTypeClass<T>.FromBinaryStream(BinaryReader aBinReader, out T aValueRead)
            {
                // A fresh instance from the parameterless constructor goes out through aValueRead,
                // while the method returns whatever ReadBinary returns.
                aValueRead = new T();
                return aValueRead.ReadBinary(aBinReader, Version);
            }

            void ISerializableTypeClass<T>.ToBinaryStream(BinaryWriter aBinWriter, T aValueWrite)
            {
                aValueWrite.WriteBinary(aBinWriter);
            }
        }

        /// <summary>
        /// Components are written as 4-byte floats in x, y order, 8 bytes in all, and read back in
        /// the same order. Setting every field fully assigns the out struct before it is returned.
        /// </summary>
        protected class Vector2SerialisationType : ISerialisationType<UnityEngine.Vector2>
        {
            UnityEngine.Vector2 ISerialisationType<UnityEngine.Vector2>.FromBinaryStream(BinaryReader aBinReader, out UnityEngine.Vector2 aValueRead)
            {
                aValueRead.x = aBinReader.ReadSingle();
                aValueRead.y = aBinReader.ReadSingle();
                return aValueRead;
            }

            void ISerialisationType<UnityEngine.Vector2>.ToBinaryStream(BinaryWriter aBinWriter, UnityEngine.Vector2 aValueWrite)
            {
                aBinWriter.Write(aValueWrite.x);
                aBinWriter.Write(aValueWrite.y);
            }
        }

        /// <summary>
        /// Same pattern with x, y, z, 12 bytes in all.
        /// </summary>
        protected class Vector3SerialisationType : ISerialisationType<UnityEngine.Vector3>
        {
            UnityEngine.Vector3 ISerialisationType<UnityEngine.Vector3>.FromBinaryStream(BinaryReader aBinReader, out UnityEngine.Vector3 aValueRead)
            {
                aValueRead.x = aBinReader.ReadSingle();
                aValueRead.y = aBinReader.ReadSingle();
                aValueRead.z = aBinReader.ReadSingle();
                return aValueRead;
            }

            void ISerialisationType<UnityEngine.Vector3>.ToBinaryStream(BinaryWriter aBinWriter, UnityEngine.Vector3 aValueWrite)
            {
                aBinWriter.Write(aValueWrite.x);
                aBinWriter.Write(aValueWrite.y);
                aBinWriter.Write(aValueWrite.z);
            }
        }

        /// <summary>
        /// Same pattern with x, y, z, w, 16 bytes in all.
        /// </summary>
        protected class Vector4SerialisationType : ISerialisationType<UnityEngine.Vector4>
        {
            UnityEngine.Vector4 ISerialisationType<UnityEngine.Vector4>.FromBinaryStream(BinaryReader aBinReader, out UnityEngine.Vector4 aValueRead)
            {
                aValueRead.x = aBinReader.ReadSingle();
                aValueRead.y = aBinReader.ReadSingle();
                aValueRead.z = aBinReader.ReadSingle();
                aValueRead.w = aBinReader.ReadSingle();
                return aValueRead;
            }

            void ISerialisationType<UnityEngine.Vector4>.ToBinaryStream(BinaryWriter aBinWriter, UnityEngine.Vector4 aValueWrite)
            {
                aBinWriter.Write(aValueWrite.x);
                aBinWriter.Write(aValueWrite.y);
                aBinWriter.Write(aValueWrite.z);
                aBinWriter.Write(aValueWrite.w);
            }
        }

        /// <summary>
        /// Uses the same x, y, z, w layout as Vector4, so the two encodings are byte-for-byte
        /// alike. Only the type requested by the reader tells them apart.
        /// </summary>
        protected class QuaternionSerialisationType : ISerialisationType<UnityEngine.Quaternion>
        {
            UnityEngine.Quaternion ISerialisationType<UnityEngine.Quaternion>.FromBinaryStream(BinaryReader aBinReader, out UnityEngine.Quaternion aValueRead)
            {
                aValueRead.x = aBinReader.ReadSingle();
                aValueRead.y = aBinReader.ReadSingle();
                aValueRead.z = aBinReader.ReadSingle();
                aValueRead.w = aBinReader.ReadSingle();
                return aValueRead;
            }

            void ISerialisationType<UnityEngine.Quaternion>.ToBinaryStream(BinaryWriter aBinWriter, UnityEngine.Quaternion aValueWrite)
            {
                aBinWriter.Write(aValueWrite.x);
                aBinWriter.Write(aValueWrite.y);
                aBinWriter.Write(aValueWrite.z);
                aBinWriter.Write(aValueWrite.w);
            }
        }

        protected class Matrix4x4SerialisationType : ISerialisationType<UnityEngine.Matrix4x4>
        {
            UnityEngine.Matrix4x4 ISerialisationType<UnityEngine.Matrix4x4>.FromBinaryStream(BinaryReader aBinReader, out UnityEngine.Matrix4x4 aValueRead)
            {
                // The out parameter must be fully assigned before its indexer can be used. It
                // therefore starts from the zero matrix and is then overwritten element by
                // element.
                aValueRead = UnityEngine.Matrix4x4.zero;
                // Row-major order: element [r, c] is float number r * 4 + c. For example, [1, 2]
                // is float 6, at byte offset 24, out of 64 bytes in all.
                for (int r = 0; r < 4; r++)
                {
                    for (int c = 0; c < 4; c++)
                    {
                        aValueRead[r, c] = aBinReader.ReadSingle();
                    }
                }
                return aValueRead;
            }

            void ISerialisationType<UnityEngine.Matrix4x4>.ToBinaryStream(BinaryWriter aBinWriter, UnityEngine.Matrix4x4 aValueWrite)
            {
                // Loops rows outermost, exactly as the reader does, so each element lands back in
                // its own cell.
                for (int r = 0; r < 4; r++)
                {
                    for (int c = 0; c < 4; c++)
                    {
                        aBinWriter.Write(aValueWrite[r, c]);
                    }
                }
            }
        }

        /// <summary>
        /// Channels are stored alpha first, in a, r, g, b order, as 4-byte floats, 16 bytes in all.
        /// Writer and reader must keep this same order.
        /// </summary>
        protected class ColorSerialisationType : ISerialisationType<UnityEngine.Color>
        {
            UnityEngine.Color ISerialisationType<UnityEngine.Color>.FromBinaryStream(BinaryReader aBinReader, out UnityEngine.Color aValueRead)
            {
                aValueRead.a = aBinReader.ReadSingle();
                aValueRead.r = aBinReader.ReadSingle();
                aValueRead.g = aBinReader.ReadSingle();
                aValueRead.b = aBinReader.ReadSingle();
                return aValueRead;
            }

            void ISerialisationType<UnityEngine.Color>.ToBinaryStream(BinaryWriter aBinWriter, UnityEngine.Color aValueWrite)
            {
                aBinWriter.Write(aValueWrite.a);
                aBinWriter.Write(aValueWrite.r);
                aBinWriter.Write(aValueWrite.g);
                aBinWriter.Write(aValueWrite.b);
            }
        }

        /// <summary>
        /// Uses the same alpha-first a, r, g, b order as Color, but one byte per channel, 4 bytes
        /// in all.
        /// </summary>
        protected class Color32SerialisationType : ISerialisationType<UnityEngine.Color32>
        {
            UnityEngine.Color32 ISerialisationType<UnityEngine.Color32>.FromBinaryStream(BinaryReader aBinReader, out UnityEngine.Color32 aValueRead)
            {
                // Starts from the default value so the out struct is assigned before its channels
                // are set.
                aValueRead = new UnityEngine.Color32();
                aValueRead.a = aBinReader.ReadByte();
                aValueRead.r = aBinReader.ReadByte();
                aValueRead.g = aBinReader.ReadByte();
                aValueRead.b = aBinReader.ReadByte();
                return aValueRead;
            }

            void ISerialisationType<UnityEngine.Color32>.ToBinaryStream(BinaryWriter aBinWriter, UnityEngine.Color32 aValueWrite)
            {
                aBinWriter.Write(aValueWrite.a);
                aBinWriter.Write(aValueWrite.r);
                aBinWriter.Write(aValueWrite.g);
                aBinWriter.Write(aValueWrite.b);
            }
        }

        /// <summary>
        /// Throws SerializationException unless the type is public: a nested type must be
        /// nested-public and a top-level type must be public. Because &amp;&amp; binds tighter than
        /// ||, the two clauses are the nested case and the top-level case. Only the type's own
        /// modifier is checked, so a public type nested inside a non-public one passes.
        /// </summary>
        protected static void CheckTypeAccessibility(Type aType)
        {
            if (aType.IsNested && aType.IsNestedPublic == false
                || aType.IsNested == false && aType.IsPublic == false)
                throw new SerializationException(string.Format("Can't create collection data because {0} is not public", aType.Name));
        }

        /// <summary>
        /// Reads the layout WriteTypeTable produces: a count, then for each entry an index, an
        /// assembly-qualified type name and a version. Each entry is placed at its stored index,
        /// not at its position in the stream, so the stored indices must lie within 0 to count - 1.
        /// </summary>
        protected static void ReadTypeTable(BinaryReader aBinReader, out TypeVersionItem[] aTypeTable)
        {
            int count;
            // Read both returns the value and assigns it through out, so count receives the same
            // number twice.
            count = SerializerValue<int>.Read(aBinReader, out count);
            aTypeTable = new TypeVersionItem[count];

            int index;
            string assemblyQualifiedName;
            TypeVersionItem cur = default(TypeVersionItem);

            for (int i = 0; i < count; i++)
            {
                index = SerializerValue<int>.Read(aBinReader, out index);
                assemblyQualifiedName = SerializerValue<string>.Read(aBinReader, out assemblyQualifiedName);
                cur.Version = SerializerValue<int>.Read(aBinReader, out cur.Version);
                // The true argument makes an unresolvable name throw instead of yielding null, so
                // a table that names a missing type fails here.
                cur.Type = Type.GetType(assemblyQualifiedName, true);
                // A non-public type aborts the whole table read at this point.
                CheckTypeAccessibility(cur.Type);
                aTypeTable[index] = cur;
            }
        }

        /// <summary>
        /// Writes the count, then each entry as index, type name and version, the same order
        /// ReadTypeTable reads them. Dictionary enumeration order is not tied to the indices, which
        /// is why each entry carries its own index. For example, entries enumerated as index 1 then
        /// index 0 still land in slots 1 and 0 when read.
        /// </summary>
        protected static void WriteTypeTable(BinaryWriter aBinWriter, Dictionary<Type, IndexVersionItem> aTypeTable)
        {
            SerializerValue<int>.Write(aBinWriter, aTypeTable.Count);

            foreach (KeyValuePair<Type, IndexVersionItem> cur in aTypeTable)
            {
                SerializerValue<int>.Write(aBinWriter, cur.Value.Index);
                SerializerValue<string>.Write(aBinWriter, cur.Key.AssemblyQualifiedName);
                SerializerValue<int>.Write(aBinWriter, cur.Value.Version);
            }
        }
    }
}
