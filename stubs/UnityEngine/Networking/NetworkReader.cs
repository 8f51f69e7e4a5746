// Stand-in for Unity's UNet NetworkReader (UnityEngine.Networking): reads little-endian values from a
// byte buffer; strings and byte blocks are a UInt16 byte count followed by the bytes.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        private readonly byte[] m_Buffer;
        private int m_Position;

        public NetworkReader(byte[] buffer)
        {
            m_Buffer = buffer;
        }

        public uint Position { get { return (uint)m_Position; } }

        private byte[] Take(int count)
        {
            if (m_Position + count > m_Buffer.Length)
                throw new IndexOutOfRangeException("NetworkReader: read past the end of the buffer");
            byte[] bytes = new byte[count];
            Array.Copy(m_Buffer, m_Position, bytes, 0, count);
            m_Position += count;
            return bytes;
        }

        public byte ReadByte() { return Take(1)[0]; }
        public bool ReadBoolean() { return ReadByte() != 0; }
        /// <summary>
        /// BitConverter uses the machine's byte order, so these reads match Unity's little-endian
        /// layout only where BitConverter.IsLittleEndian is true.
        /// </summary>
        public short ReadInt16() { return BitConverter.ToInt16(Take(2), 0); }
        public ushort ReadUInt16() { return BitConverter.ToUInt16(Take(2), 0); }
        public int ReadInt32() { return BitConverter.ToInt32(Take(4), 0); }
        public uint ReadUInt32() { return BitConverter.ToUInt32(Take(4), 0); }
        public float ReadSingle() { return BitConverter.ToSingle(Take(4), 0); }

        public byte[] ReadBytesAndSize()
        {
            ushort count = ReadUInt16();
            return count == 0 ? new byte[0] : Take(count);
        }

        public string ReadString()
        {
            return Encoding.UTF8.GetString(ReadBytesAndSize());
        }
    }
}
