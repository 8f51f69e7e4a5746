// Stand-in for Unity's UNet NetworkWriter (UnityEngine.Networking): writes little-endian values to a
// growing buffer; a string is a UInt16 byte count followed by its UTF-8 bytes.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        private readonly MemoryStream m_Stream = new MemoryStream();

        public short Position { get { return (short)m_Stream.Position; } }

        public void Write(byte value) { m_Stream.WriteByte(value); }
        public void Write(bool value) { m_Stream.WriteByte(value ? (byte)1 : (byte)0); }
        /// <summary>
        /// BitConverter writes in the machine's byte order, so this matches Unity's little-endian
        /// output only where BitConverter.IsLittleEndian is true.
        /// </summary>
        public void Write(short value) { Write(BitConverter.GetBytes(value)); }
        public void Write(ushort value) { Write(BitConverter.GetBytes(value)); }
        public void Write(int value) { Write(BitConverter.GetBytes(value)); }
        public void Write(uint value) { Write(BitConverter.GetBytes(value)); }
        public void Write(float value) { Write(BitConverter.GetBytes(value)); }

        public void Write(string value)
        {
            WriteBytesAndSize(Encoding.UTF8.GetBytes(value ?? string.Empty));
        }

        public void WriteBytesAndSize(byte[] buffer)
        {
            Write((ushort)buffer.Length);
            Write(buffer);
        }

        private void Write(byte[] bytes) { m_Stream.Write(bytes, 0, bytes.Length); }

        public byte[] ToArray() { return m_Stream.ToArray(); }
    }
}
