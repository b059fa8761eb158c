/*
 * Builds a byte array by appending single bytes, raw byte arrays and numbers through a
 * BinaryWriter over a growable MemoryStream, then hands back the bytes once via array().
 */
using System.IO;
using System;
namespace Service.Google
{


    public class ByteBuffer
    {
        MemoryStream stream;
        BinaryWriter writer;
        ByteBuffer() { }

        /// <summary>
        /// The capacity is only the stream's starting size; writing past it grows the stream.
        /// </summary>
        public static ByteBuffer allocate(int capacity) {
            ByteBuffer b = new ByteBuffer {
                stream = new MemoryStream(capacity)
            };
            b.writer = new BinaryWriter(b.stream);
            return b;
        }

        public ByteBuffer put(byte b) {
            writer.Write(b);
            return this;
        }
        public ByteBuffer put(byte[] bytes) {
            writer.Write(bytes);
            return this;
        }

        /// <summary>
        /// BitConverter uses the machine's byte order, so reversing gives big-endian output on
        /// little-endian machines.
        /// </summary>
        public ByteBuffer putFloat(float f) {
            byte[] b = BitConverter.GetBytes(f);
            Array.Reverse(b);
            writer.Write(b);
            return this;
        }
        public ByteBuffer putDouble(double d) {
            byte[] b = BitConverter.GetBytes(d);
            Array.Reverse(b);
            writer.Write(b);
            return this;
        }
        /// <summary>
        /// On a little-endian machine, putInt(1) writes 00 00 00 01.
        /// </summary>
        public ByteBuffer putInt(int i) {
            byte[] b = BitConverter.GetBytes(i);
            Array.Reverse(b);
            writer.Write(b);
            return this;
        }
        public ByteBuffer putULong(ulong l) {
            byte[] b = BitConverter.GetBytes(l);
            Array.Reverse(b);
            writer.Write(b);
            return this;
        }

        /// <summary>
        /// Closes the writer and stream, so any put after this fails; call it once, last.
        /// </summary>
        public byte[] array() {
            writer.Close();
            byte[] b = stream.ToArray();
            stream.Close();
            return b;
        }
    } 
}
