using System.IO;

namespace GarraRel.Utility.Extensions
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Gets bytes in given stream
        /// </summary>
        /// <param name="aStream"> Stream to get bytes from</param>
        /// <returns></returns>
        public static byte[] GetBytes(this Stream aStream)
        {
            // Reads from the current position until Read returns 0, in 2048-byte chunks. The
            // stream is neither rewound nor disposed.
            using (var memoryStream = new MemoryStream())
            {
                byte[] buffer = new byte[2048];
                int bytesRead;
                while ((bytesRead = aStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    memoryStream.Write(buffer, 0, bytesRead);
                }
                return memoryStream.ToArray();
            }
        }
    }
}
