/*
 * Serializes primitive values in big-endian (network) byte order on top of System.IO.BinaryWriter.
 * Each numeric override takes the BitConverter bytes, which follow the machine's byte order, and
 * reverses them on little-endian machines. It then hands the array to the base Write(byte[]),
 * which copies it to the stream unchanged. Strings are framed as a 4-byte length followed by 2
 * bytes per char.
 */
using System;
using System.IO;

namespace Cyrotor.Unity.Messaging
{
    public class BinaryWriter : System.IO.BinaryWriter
    {
        public BinaryWriter(Stream input) : base(input)
        {
        }
        /// <summary>
        /// The encoding goes to the base class, but none of the overrides here use it, because
        /// strings are written char by char through Write(char).
        /// </summary>
        public BinaryWriter(Stream input, System.Text.Encoding encoding) : base(input, encoding)
        {
        }

        public override void Write(bool value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                System.Array.Reverse(bytes);
            this.Write(bytes);
        }
        /// <summary>
        /// A char is one UTF-16 code unit, so two bytes: 'A' (0x0041) is written as 00 41.
        /// </summary>
        public override void Write(char value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                System.Array.Reverse(bytes);
            this.Write(bytes);
        }
        public override void Write(double value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                System.Array.Reverse(bytes);
            this.Write(bytes);
        }
        public override void Write(float value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                System.Array.Reverse(bytes);
            this.Write(bytes);
        }
        /// <summary>
        /// Example: 1 gives BitConverter bytes 01 00 00 00 on a little-endian machine, which are
        /// reversed to 00 00 00 01.
        /// </summary>
        public override void Write(int value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                System.Array.Reverse(bytes);
            this.Write(bytes);
        }
        public override void Write(long value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                System.Array.Reverse(bytes);
            this.Write(bytes);
        }
        public override void Write(short value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                System.Array.Reverse(bytes);
            this.Write(bytes);
        }
        /// <summary>
        /// A null string and an empty string both produce just the length 0, while "hi" produces 00
        /// 00 00 02 00 68 00 69.
        /// </summary>
        public override void Write(string value)
        {
            int length = 0;
            if (!string.IsNullOrEmpty(value))
                length = value.Length;
            this.Write(length);
            for (int i = 0; i < length; i++)
            {
                this.Write(value[i]);
            }
        }
        public override void Write(uint value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                System.Array.Reverse(bytes);
            this.Write(bytes);
        }
        public override void Write(ulong value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                System.Array.Reverse(bytes);
            this.Write(bytes);
        }
        public override void Write(ushort value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                System.Array.Reverse(bytes);
            this.Write(bytes);
        }
    }
}
