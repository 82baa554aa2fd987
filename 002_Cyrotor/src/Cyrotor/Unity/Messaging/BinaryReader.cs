/*
 * Reads multi-byte values in big-endian byte order, where the base reader uses little-endian. Each
 * override reads the exact byte count, reverses the bytes on a little-endian machine, and lets
 * BitConverter interpret them in host order. A stream that ends early gives ReadBytes a short
 * array, and BitConverter then throws instead of returning a value.
 */
using System;
using System.IO;
using System.Text;

namespace Cyrotor.Unity.Messaging
{
    public class BinaryReader : System.IO.BinaryReader
    {
        #region Constructors

        public BinaryReader(Stream input) : base(input)
        {
            // Nothing here.
        }

        /// <summary>
        /// The encoding is passed to the base reader, but ReadChar and ReadString here read raw
        /// two-byte units and do not use it.
        /// </summary>
        public BinaryReader(Stream input, Encoding encoding) : base(input, encoding)
        {
            // Nothing here.
        }

        #endregion

        #region Methods

        public override bool ReadBoolean()
        {
            var input = this.ReadBytes(1);
            // Reversing a single byte changes nothing, and any nonzero byte reads as true.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(input);
            }

            return BitConverter.ToBoolean(input, 0);
        }

        public override char ReadChar()
        {
            // Reads one UTF-16 code unit, most significant byte first.
            var input = this.ReadBytes(2);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(input);
            }

            return BitConverter.ToChar(input, 0);
        }

        public override double ReadDouble()
        {
            var input = this.ReadBytes(8);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(input);
            }

            return BitConverter.ToDouble(input, 0);
        }

        public override short ReadInt16()
        {
            var input = this.ReadBytes(2);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(input);
            }

            return BitConverter.ToInt16(input, 0);
        }

        public override int ReadInt32()
        {
            var input = this.ReadBytes(4);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(input);
            }

            return BitConverter.ToInt32(input, 0);
        }

        public override long ReadInt64()
        {
            var input = this.ReadBytes(8);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(input);
            }

            return BitConverter.ToInt64(input, 0);
        }

        public override float ReadSingle()
        {
            var input = this.ReadBytes(4);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(input);
            }

            return BitConverter.ToSingle(input, 0);
        }

        public override string ReadString()
        {
            // The length prefix counts characters, not bytes, and is read as a big-endian Int32;
            // zero or a negative value yields an empty string. Example: 00 00 00 02 00 41 00 42
            // reads as AB.
            int stringLength = this.ReadInt32();
            if (stringLength > 0)
            {
                var chars = new StringBuilder();
                for (int i = 0; i < stringLength; i++)
                {
                    // Each character takes two bytes, so a string of n characters spans 4 + 2n
                    // bytes.
                    chars.Append(this.ReadChar());
                }

                return chars.ToString();
            }
            else
            {
                return String.Empty;
            }
        }

        public override ushort ReadUInt16()
        {
            var input = this.ReadBytes(2);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(input);
            }

            return BitConverter.ToUInt16(input, 0);
        }

        public override uint ReadUInt32()
        {
            var input = this.ReadBytes(4);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(input);
            }

            return BitConverter.ToUInt32(input, 0);
        }

        public override ulong ReadUInt64()
        {
            var input = this.ReadBytes(8);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(input);
            }

            return BitConverter.ToUInt64(input, 0);
        }

        #endregion
    }
}
