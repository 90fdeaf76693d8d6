/*
 * Turns a resource stream, made of a short header and a payload that may be DES-encrypted,
 * deflate-compressed or both, into a byte array. ReadResourceStream does the work. Decryption and
 * inflation write into two static MemoryStreams shared by all calls, so ReadProtectedResource runs
 * it under a lock. ReadResourceSafely uses that locked path, and on HostProtectionException it
 * calls ReadResourceStream directly, outside the lock.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;

namespace Holders
{
    internal class EmbeddedResourceLoader
    {
        private static readonly object syncRoot;
        private static readonly MemoryStream decryptBuffer;
        private static readonly MemoryStream inflateBuffer;

        static EmbeddedResourceLoader()
        {
            decryptBuffer = new MemoryStream(0);
            inflateBuffer = new MemoryStream(0);
            syncRoot = new object();
        }

        /// <summary>
        /// Finds the token marker in the assembly's display name in either casing and skips its 15
        /// characters. A leading 'n' counts as no token; otherwise the next 16 hex digits are
        /// parsed. Reversing the GetBytes result puts the bytes in text order on a little-endian
        /// machine, so "0123456789abcdef" gives 01 23 45 67 89 AB CD EF. Any exception returns
        /// null.
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assembly)
        {
            try
            {
                string fullName = assembly.FullName;
                int valuePos = fullName.IndexOf("PublicKeyToken=");
                if (valuePos < 0)
                {
                    valuePos = fullName.IndexOf("publickeytoken=");
                }

                if (valuePos < 0)
                {
                    return null;
                }

                valuePos += 15;
                if (fullName[valuePos] == 'n' || fullName[valuePos] == 'N')
                {
                    return null;
                }

                string valueStr = fullName.Substring(valuePos, 16);
                long valueLong = long.Parse(valueStr, NumberStyles.HexNumber);
                byte[] array = BitConverter.GetBytes(valueLong);
                Array.Reverse(array);
                return array;
            }
            catch
            {
            }

            return null;
        }

        internal static byte[] ReadProtectedResource(Stream stream)
        {
            byte[] result;
            lock (syncRoot)
            {
                result = ReadResourceStream(97L, stream);
            }

            return result;
        }

        internal static byte[] ReadResourceSafely(long key, Stream stream)
        {
            try
            {
                return ReadProtectedResource(stream);
            }
            catch (HostProtectionException)
            {
                return ReadResourceStream(97L, stream);
            }
        }

        internal static byte[] ReadResourceStream(long key, Stream stream)
        {
            Stream input = stream;
            MemoryStream memoryStream = null;
            // The first three header bytes are read and discarded, and the fourth holds the flags.
            for (int i = 1; i < 4; i++)
            {
                stream.ReadByte();
            }

            ushort flags = (ushort)stream.ReadByte();
            // The flag byte is stored inverted. A read of 0xF5 becomes 0xFF0A, so bit 2 (decrypt)
            // and bit 8 (inflate) are both set and both stages run.
            flags = (ushort)~flags;
            if ((flags & 2) != 0)
            {
                DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
                byte[] keyBytes = new byte[8];
                // The 8-byte DES key and 8-byte IV come straight after the flag byte.
                stream.Read(keyBytes, 0, 8);
                desProvider.Key = keyBytes;
                byte[] iv = new byte[8];
                stream.Read(iv, 0, 8);
                bool ivIsEmpty = true;
                foreach (byte b in iv)
                {
                    if (b != 0)
                    {
                        ivIsEmpty = false;
                        break;
                    }
                }

                if (ivIsEmpty)
                {
                    iv = GetPublicKeyToken(InstanceHolder542.InvokeStatic());
                }

                desProvider.IV = iv;
                decryptBuffer.Position = 0L;
                ICryptoTransform transform = desProvider.CreateDecryptor();
                int inputBlockSize = transform.InputBlockSize;
                byte[] outputBlock = new byte[transform.OutputBlockSize];
                byte[] inputBlock = new byte[transform.InputBlockSize];
                int position = (int)stream.Position;
                // Only blocks that are not the last go through TransformBlock. With 24 bytes left
                // after the IV, the loop handles 16 and leaves 8 for TransformFinalBlock, which
                // strips the padding.
                while (position + inputBlockSize < stream.Length)
                {
                    stream.Read(inputBlock, 0, inputBlockSize);
                    int written = transform.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
                    decryptBuffer.Write(outputBlock, 0, written);
                    position += inputBlockSize;
                }

                stream.Read(inputBlock, 0, (int)(stream.Length - position));
                byte[] finalBlock = transform.TransformFinalBlock(inputBlock, 0, (int)(stream.Length - position));
                decryptBuffer.Write(finalBlock, 0, finalBlock.Length);
                input = decryptBuffer;
                input.Position = 0L;
                memoryStream = decryptBuffer;
            }

            if ((flags & 8) != 0)
            {
                inflateBuffer.Position = 0L;
                DeflateStream deflateStream = new DeflateStream(input, CompressionMode.Decompress);
                int bufferSize = 1000;
                byte[] buffer = new byte[bufferSize];
                int read;
                // Chunks of 1000 bytes are read until one read returns fewer, and that read is
                // taken as the end of the data.
                do
                {
                    read = deflateStream.Read(buffer, 0, bufferSize);
                    if (read > 0)
                    {
                        inflateBuffer.Write(buffer, 0, read);
                    }
                } while (read >= bufferSize);

                memoryStream = inflateBuffer;
            }

            // Inflated output wins over decrypted output because memoryStream is reassigned. With
            // neither flag set, the rest of the original stream is returned as it is.
            if (memoryStream != null)
            {
                return memoryStream.ToArray();
            }

            byte[] array = new byte[stream.Length - stream.Position];
            stream.Read(array, 0, array.Length);
            return array;
        }
    }
}
