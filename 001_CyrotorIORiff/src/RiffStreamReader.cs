using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Cyrotor.IO.Riff
{
    /// <summary>
    /// Reads the chunks of a RIFF stream written by <see cref="RiffStreamWriter"/>.
    /// </summary>
    public class RiffStreamReader : IDisposable
    {
        private readonly BinaryReader reader;
        private readonly long end;

        /// <summary>
        /// Initializes a new instance of the <see cref="RiffStreamReader"/> class and reads the header.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <exception cref="RiffStreamReaderException">The header is not a RIFF header.</exception>
        public RiffStreamReader(Stream stream)
        {
            this.reader = new BinaryReader(stream, Encoding.ASCII, true);
            if (this.ReadId() != "RIFF")
            {
                throw new RiffStreamReaderException("Not a RIFF stream.");
            }

            uint size = this.ReadSize();
            this.FormType = this.ReadId();
            this.end = stream.Position - 4 + size;
            if (size < 4 || this.end > stream.Length)
            {
                throw new RiffStreamReaderException("Invalid RIFF size.");
            }
        }

        /// <summary>
        /// Gets the form type of the stream.
        /// </summary>
        public string FormType { get; private set; }

        /// <summary>
        /// Reads the next chunk.
        /// </summary>
        /// <returns>False at the end of the stream.</returns>
        /// <exception cref="RiffStreamReaderException">The chunk runs past the end.</exception>
        public bool TryReadChunk(out string id, out byte[] data)
        {
            id = null;
            data = null;
            if (this.reader.BaseStream.Position >= this.end)
            {
                return false;
            }

            id = this.ReadId();
            uint size = this.ReadSize();
            if (this.reader.BaseStream.Position + size > this.end)
            {
                throw new RiffStreamReaderException(string.Format("Chunk '{0}' runs past the end of the stream.", id));
            }

            data = this.reader.ReadBytes((int)size);
            if ((size & 1) != 0 && this.reader.BaseStream.Position < this.end)
            {
                this.reader.ReadByte();
            }

            return true;
        }

        /// <summary>
        /// Releases the reader (the stream stays open).
        /// </summary>
        public void Dispose()
        {
            this.reader.Dispose();
        }

        private string ReadId()
        {
            byte[] bytes = this.reader.ReadBytes(4);
            if (bytes.Length != 4)
            {
                throw new RiffStreamReaderException("Unexpected end of stream.");
            }

            return Encoding.ASCII.GetString(bytes);
        }

        private uint ReadSize()
        {
            byte[] bytes = this.reader.ReadBytes(4);
            if (bytes.Length != 4)
            {
                throw new RiffStreamReaderException("Unexpected end of stream.");
            }

            return BinaryPrimitives.ReadUInt32LittleEndian(bytes);
        }
    }
}
