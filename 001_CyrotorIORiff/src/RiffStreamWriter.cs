using System;
using System.IO;
using System.Text;

namespace Cyrotor.IO.Riff
{
    /// <summary>
    /// Writes a RIFF stream: a "RIFF" header with a form type, then chunks (four-character id,
    /// little-endian 32-bit size, data padded to an even length). The header size is set on close.
    /// </summary>
    public class RiffStreamWriter : IDisposable
    {
        private readonly BinaryWriter writer;
        private readonly long start;

        /// <summary>
        /// Initializes a new instance of the <see cref="RiffStreamWriter"/> class and writes the header.
        /// </summary>
        /// <param name="stream">A seekable, writable stream.</param>
        /// <param name="formType">The four-character form type.</param>
        public RiffStreamWriter(Stream stream, string formType)
        {
            if (!stream.CanWrite || !stream.CanSeek)
            {
                throw new RiffStreamWriterException("The stream must be writable and seekable.");
            }

            this.writer = new BinaryWriter(stream, Encoding.ASCII, true);
            this.start = stream.Position;
            this.WriteId("RIFF");
            this.writer.Write(0u);
            this.WriteId(formType);
        }

        /// <summary>
        /// Writes one chunk.
        /// </summary>
        /// <param name="id">The four-character chunk id.</param>
        /// <param name="data">The chunk data.</param>
        public void WriteChunk(string id, byte[] data)
        {
            this.WriteId(id);
            this.writer.Write((uint)data.Length);
            this.writer.Write(data);
            if ((data.Length & 1) != 0)
            {
                this.writer.Write((byte)0);
            }
        }

        /// <summary>
        /// Sets the size in the header and releases the writer (the stream stays open).
        /// </summary>
        public void Dispose()
        {
            Stream stream = this.writer.BaseStream;
            long end = stream.Position;
            stream.Position = this.start + 4;
            this.writer.Write((uint)(end - this.start - 8));
            stream.Position = end;
            this.writer.Dispose();
        }

        private void WriteId(string id)
        {
            if (id == null || id.Length != 4)
            {
                throw new RiffStreamWriterException(string.Format("Invalid chunk id '{0}'.", id));
            }

            this.writer.Write(Encoding.ASCII.GetBytes(id));
        }
    }
}
