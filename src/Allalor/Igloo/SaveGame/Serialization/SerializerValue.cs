/*
 * Caches one codec per type: the static constructor looks it up once for each closed T, and Read
 * and Write forward to it. For an unsupported T the field stays null.
 */
using System.IO;

namespace Allalor.Igloo.SaveGame.Serialization
{
    public sealed class SerializerValue<T> : Serialization
    {
        static readonly ISerialisationType<T> m_Extender;

        static SerializerValue()
        {
            m_Extender = GetSerialisationType<T>();
        }

        public static T Read(BinaryReader aBinReader, out T aValue)
        {
            return m_Extender.FromBinaryStream(aBinReader, out aValue);
        }

        public static void Write(BinaryWriter aBinWriter, T aValue)
        {
            m_Extender.ToBinaryStream(aBinWriter, aValue);
        }
    }
}
