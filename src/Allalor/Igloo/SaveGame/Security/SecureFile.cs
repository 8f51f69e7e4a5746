using System;
using System.IO;
using System.Security.Cryptography;

namespace Allalor.Igloo.SaveGame.Security
{
    /// <summary>
    /// Reads and writes save files that may be encrypted with a passkey.
    /// File layout: one flag byte (0 plain, 1 encrypted), then either the plain data, or a salt,
    /// an IV, the AES-CBC encrypted data and an HMAC-SHA256 over everything before it. The AES
    /// and HMAC keys are derived from the passkey and the salt with PBKDF2.
    /// </summary>
    public static class SecureFile
    {
        private const byte PLAIN = 0;
        private const byte ENCRYPTED = 1;
        private const int SALT_SIZE = 16;
        private const int IV_SIZE = 16;
        private const int KEY_SIZE = 32;
        private const int MAC_SIZE = 32;
        private const int ITERATIONS = 10000;

        /// <summary>
        /// Reads the whole stream and returns the stored data.
        /// </summary>
        /// <exception cref="System.Security.Cryptography.CryptographicException">
        /// The file is encrypted and the passkey does not match, or the file was altered.
        /// </exception>
        public static byte[] ReadSecureFile(string aPasskey, Stream aStream)
        {
            byte[] file;
            using (MemoryStream ms = new MemoryStream())
            {
                aStream.CopyTo(ms);
                file = ms.ToArray();
            }

            if (file[0] == PLAIN)
            {
                byte[] data = new byte[file.Length - 1];
                Buffer.BlockCopy(file, 1, data, 0, data.Length);
                return data;
            }

            byte[] salt = new byte[SALT_SIZE];
            Buffer.BlockCopy(file, 1, salt, 0, SALT_SIZE);
            byte[] aesKey, macKey;
            DeriveKeys(aPasskey, salt, out aesKey, out macKey);

            int macOffset = file.Length - MAC_SIZE;
            byte[] expectedMac;
            using (HMACSHA256 hmac = new HMACSHA256(macKey))
                expectedMac = hmac.ComputeHash(file, 0, macOffset);
            if (!CryptographicOperations.FixedTimeEquals(expectedMac, new ReadOnlySpan<byte>(file, macOffset, MAC_SIZE)))
                throw new CryptographicException("Wrong passkey or altered save file.");

            byte[] iv = new byte[IV_SIZE];
            Buffer.BlockCopy(file, 1 + SALT_SIZE, iv, 0, IV_SIZE);
            int cipherOffset = 1 + SALT_SIZE + IV_SIZE;
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(aesKey, iv))
                return decryptor.TransformFinalBlock(file, cipherOffset, macOffset - cipherOffset);
        }

        /// <summary>
        /// Writes count bytes of the buffer from offset to the stream, encrypted with the passkey
        /// when <paramref name="aEncrypted"/> is set.
        /// </summary>
        public static void WriteSecureFile(bool aEncrypted, string aPasskey, byte[] aBuffer, int aOffset, int aCount, Stream aStream)
        {
            if (!aEncrypted)
            {
                aStream.WriteByte(PLAIN);
                aStream.Write(aBuffer, aOffset, aCount);
                return;
            }

            byte[] salt = RandomNumberGenerator.GetBytes(SALT_SIZE);
            byte[] iv = RandomNumberGenerator.GetBytes(IV_SIZE);
            byte[] aesKey, macKey;
            DeriveKeys(aPasskey, salt, out aesKey, out macKey);

            byte[] cipher;
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(aesKey, iv))
                cipher = encryptor.TransformFinalBlock(aBuffer, aOffset, aCount);

            using (MemoryStream ms = new MemoryStream(1 + SALT_SIZE + IV_SIZE + cipher.Length + MAC_SIZE))
            {
                ms.WriteByte(ENCRYPTED);
                ms.Write(salt, 0, SALT_SIZE);
                ms.Write(iv, 0, IV_SIZE);
                ms.Write(cipher, 0, cipher.Length);
                using (HMACSHA256 hmac = new HMACSHA256(macKey))
                {
                    byte[] mac = hmac.ComputeHash(ms.GetBuffer(), 0, (int)ms.Length);
                    ms.Write(mac, 0, MAC_SIZE);
                }
                aStream.Write(ms.GetBuffer(), 0, (int)ms.Length);
            }
        }

        private static void DeriveKeys(string aPasskey, byte[] aSalt, out byte[] aAesKey, out byte[] aMacKey)
        {
            byte[] keys = Rfc2898DeriveBytes.Pbkdf2(aPasskey, aSalt, ITERATIONS, HashAlgorithmName.SHA256, KEY_SIZE * 2);
            aAesKey = new byte[KEY_SIZE];
            aMacKey = new byte[KEY_SIZE];
            Buffer.BlockCopy(keys, 0, aAesKey, 0, KEY_SIZE);
            Buffer.BlockCopy(keys, KEY_SIZE, aMacKey, 0, KEY_SIZE);
        }
    }
}
