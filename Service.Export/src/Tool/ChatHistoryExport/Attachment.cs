/*
 * Decrypts a downloaded media attachment in place. A Base64 media key is expanded through
 * HMAC-SHA256 into 112 bytes, using an info string chosen by media type. The first 16 of those
 * bytes are the IV and the next 32 are the AES-256 key, which decrypt the file minus its last 10
 * bytes in CBC mode. The plaintext is written next to the source under a type-specific extension,
 * and the source is then deleted. ByteBuffer concatenates the inputs and outputs of the key
 * derivation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Diagnostics;
using Utilities.FileOperation;

namespace Service.Export.Tool.ChatHistoryExport
{
    public class Attachment
    {
        /// <summary>
        /// Maps each supported type key, either a short kind or a MIME type, to the info bytes fed
        /// into every HKDF expand round; MIME types share their kind's bytes, so "image/png"
        /// derives the same key as "image".
        /// </summary>
        private static Dictionary<String, byte[]> appInfos = new Dictionary<String, byte[]>
        {
            {"image",ASCIIEncoding.UTF8.GetBytes("WhatsApp Image Keys")},
            {"video",ASCIIEncoding.UTF8.GetBytes("WhatsApp Video Keys")},
            {"audio",ASCIIEncoding.UTF8.GetBytes("WhatsApp Audio Keys")},
            {"document",ASCIIEncoding.UTF8.GetBytes("WhatsApp Document Keys")},
            {"image/webp",ASCIIEncoding.UTF8.GetBytes("WhatsApp Image Keys")},
            {"image/jpeg",ASCIIEncoding.UTF8.GetBytes("WhatsApp Image Keys")},
            {"image/png",ASCIIEncoding.UTF8.GetBytes("WhatsApp Image Keys")},
            {"video/mp4",ASCIIEncoding.UTF8.GetBytes("WhatsApp Video Keys")},
            {"audio/aac",ASCIIEncoding.UTF8.GetBytes("WhatsApp Audio Keys")},
            {"audio/ogg",ASCIIEncoding.UTF8.GetBytes("WhatsApp Audio Keys")},
            {"audio/wav",ASCIIEncoding.UTF8.GetBytes("WhatsApp Audio Keys")},
            {"application/pdf",ASCIIEncoding.UTF8.GetBytes("WhatsApp Document Keys")},
        };
        /// <summary>
        /// Only these keys can be decrypted, since Decrypt also requires an entry here; other types
        /// return the file unchanged.
        /// </summary>
        private static Dictionary<String, String> extension = new Dictionary<String, String>
        {
            {"image","jpg"},
            {"video","mp4"},
            {"audio","ogg"},
            {"document","bin"},
            {"application/pdf","pdf"},
            {"image/webp","webp"},
            {"image/jpeg","jpg"},
            {"image/png","png"},
            {"video/mp4","mp4"},
            {"audio/aac","aac"},
            {"audio/ogg","ogg"},
            {"audio/wav","wav"},
        };

        /// <summary>
        /// Returns the decrypted file's path, or filePath itself when the type is unknown; bad
        /// Base64, a file under 10 bytes or a padding mismatch surface as exceptions instead.
        /// </summary>
        public static String Decrypt(String decryptKeyType, String decryptKey, String filePath)
        {
            if (!appInfos.ContainsKey(decryptKeyType))
            {
                Trace.TraceInformation("app info is not support:" + decryptKeyType);
                return filePath;
            }
            if (!extension.ContainsKey(decryptKeyType))
            {
                Trace.TraceInformation("extension is not support: " + decryptKeyType);
                return filePath;
            }
            var dirPath = Path.GetDirectoryName(filePath);
            // 16 IV bytes plus 32 key bytes plus 64 more; each HKDF round yields 32 bytes, so four
            // rounds (128 bytes) are cut down to 112.
            var expandedKeyLength = 112;
            byte[] mediaKeyExpanded = HKDF(Convert.FromBase64String(decryptKey), expandedKeyLength, appInfos[decryptKeyType]);
            byte[] file = File.ReadAllBytes(filePath);
            // The trailing 10 bytes are not part of the ciphertext; a file shorter than 10 bytes
            // gives a negative array size and throws OverflowException.
            byte[] cipherBytes = new byte[file.Length - 10];
            Array.Copy(file, cipherBytes, cipherBytes.Length);
            byte[] aesKey = new byte[32];
            // The key comes from bytes 16..47 of the expanded material and the IV from bytes
            // 0..15, so the two never overlap.
            Array.Copy(mediaKeyExpanded, 16, aesKey, 0, aesKey.Length);
            byte[] iv = new byte[16];
            Array.Copy(mediaKeyExpanded, 0, iv, 0, 16);
            byte[] data = AESDecrypt(cipherBytes, aesKey, iv);
            // Keeps the base name and swaps the extension, e.g. "msg.enc" with "image/png" becomes
            // "msg.png" in the same folder.
            var newName = String.Format("{0}.{1}", Path.GetFileNameWithoutExtension(filePath), extension[decryptKeyType]);
            dirPath = Path.Combine(dirPath, newName);
            File.WriteAllBytes(dirPath, data);
            // When the source already has the target name (in any letter case or separator style)
            // it was just overwritten, so it must not be deleted.
            if (!string.Equals(Path.GetFullPath(filePath), Path.GetFullPath(dirPath), StringComparison.OrdinalIgnoreCase))
            {
                FileTool.DeleteFile(filePath);
            }
            return dirPath;
        }

        /// <summary>
        /// Everything is decrypted in one TransformFinalBlock call, so cipherBytes must be whole
        /// 16-byte blocks ending in valid PKCS7 padding, or a CryptographicException is thrown.
        /// </summary>
        private static byte[] AESDecrypt(byte[] cipherBytes, byte[] key, byte[] iv)
        {
            byte[] decodeBytes = null;
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (var decryptor = aes.CreateDecryptor())
                {
                    decodeBytes = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                }
            }
            return decodeBytes;
        }

        /// <summary>
        /// The key is first condensed with HMAC-SHA256 keyed by a fresh 32-byte array. That result
        /// keys every expand round, whose input is the previous round's output, then appInfo, then
        /// a one-byte counter starting at 1.
        /// </summary>
        private static byte[] HKDF(byte[] mediaKey, int length, byte[] appInfo)
        {
            using (HMACSHA256 sha256 = new HMACSHA256(new byte[32]))
            {
                mediaKey = sha256.ComputeHash(mediaKey);
            }
            int offset = 0;
            ByteBuffer buffer = ByteBuffer.allocate(128);
            byte[] prev = new byte[0];
            byte counter = 1;
            while (offset < length)
            {
                using (HMACSHA256 sha256 = new HMACSHA256(mediaKey))
                {
                    ByteBuffer info = ByteBuffer.allocate(prev.Length + appInfo.Length + 1);
                    info.put(prev);
                    info.put(appInfo);
                    info.put(counter);
                    prev = sha256.ComputeHash(info.array());
                    counter++;
                    buffer.put(prev);
                    // The loop stops once at least length bytes exist; for 112 that is after the
                    // fourth round (32, 64, 96, 128).
                    offset += prev.Length;
                }
            }
            byte[] expanded = buffer.array();
            byte[] result = new byte[length];
            Array.Copy(expanded, result, result.Length);
            return result;
        }
    }
    /// <summary>
    /// Append-only byte builder over a MemoryStream; the multi-byte put methods reverse
    /// BitConverter's machine order, so on little-endian hosts values are written big-endian.
    /// </summary>
    public class ByteBuffer
    {
        private MemoryStream stream;
        private BinaryWriter writer;
        private ByteBuffer() { }
        public static ByteBuffer allocate(int capacity)
        {
            var t = new ByteBuffer();
            t.stream = new MemoryStream(capacity);
            t.writer = new BinaryWriter(t.stream);
            return t;
        }
        public ByteBuffer put(byte b)
        {
            writer.Write(b);
            return this;
        }
        public ByteBuffer put(byte[] bytes)
        {
            // BinaryWriter.Write(byte[]) writes raw bytes with no length prefix, which the HKDF
            // concatenation relies on.
            writer.Write(bytes);
            return this;
        }
        public ByteBuffer putFloat(Single f)
        {
            var bytes = BitConverter.GetBytes(f);
            Array.Reverse(bytes);
            writer.Write(bytes);
            return this;
        }
        public ByteBuffer putDouble(Double d)
        {
            var bytes = BitConverter.GetBytes(d);
            Array.Reverse(bytes);
            writer.Write(bytes);
            return this;
        }
        public ByteBuffer putInt(Int32 i)
        {
            var bytes = BitConverter.GetBytes(i);
            Array.Reverse(bytes);
            writer.Write(bytes);
            return this;
        }
        public ByteBuffer putULong(UInt64 l)
        {
            var bytes = BitConverter.GetBytes(l);
            Array.Reverse(bytes);
            writer.Write(bytes);
            return this;
        }

        /// <summary>
        /// Closes the writer and stream before returning their contents, so array() must be the
        /// last call; a put after it throws ObjectDisposedException.
        /// </summary>
        public byte[] array()
        {
            writer.Close();
            byte[] result = stream.ToArray();
            stream.Close();
            return result;
        }
    }
}
