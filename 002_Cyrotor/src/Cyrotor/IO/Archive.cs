/*
 * Stores named byte blobs in one RIFF file of form type ARCV, each entry a NAME chunk followed by
 * a DATA chunk. Open in Create mode keeps a file stream and a RIFF writer open, and Add appends
 * chunk pairs through them until Close. Any other mode reads the whole file into the entries
 * dictionary and closes the file before returning, so TryGet answers from memory.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Cyrotor.IO.Riff;

#endregion

namespace Cyrotor.IO
{
	/// <summary>
	/// A file of named entries, stored as RIFF chunks: each entry is a "NAME" chunk (UTF-8)
	/// followed by its "DATA" chunk. A malformed file raises <see cref="RiffStreamReaderException"/>
	/// on opening.
	/// </summary>
	public class Archive : IDisposable
	{
		#region Constants

		private const string FormType = "ARCV";
		private const string NameChunkId = "NAME";
		private const string DataChunkId = "DATA";

		#endregion
		#region Fields

		/// <summary>
		/// Filled only when reading; entries added in Create mode are written out but not kept
		/// here, so TryGet finds none of them.
		/// </summary>
		private readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
		private FileStream fileStream;
		private RiffStreamWriter writer;

		#endregion
		#region Methods

		public static Archive Open(string path, ArchiveMode mode)
		{
			Archive archive = new Archive();
			if (mode == ArchiveMode.Create)
			{
				archive.fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
				archive.writer = new RiffStreamWriter(archive.fileStream, FormType);
				return archive;
			}

			using (FileStream stream = File.OpenRead(path))
			using (RiffStreamReader reader = new RiffStreamReader(stream))
			{
				if (reader.FormType != FormType)
				{
					throw new RiffStreamReaderException("Not an archive.");
				}

				string id;
				byte[] data;
				while (reader.TryReadChunk(out id, out data))
				{
					string name = Encoding.UTF8.GetString(data);
					// The name chunk must be followed directly by a data chunk; a trailing name
					// chunk with nothing after it is malformed too.
					if (id != NameChunkId || !reader.TryReadChunk(out id, out data) || id != DataChunkId)
					{
						throw new RiffStreamReaderException("Malformed archive entry.");
					}

					// A later entry with the same name replaces an earlier one.
					archive.entries[name] = data;
				}
			}

			return archive;
		}

		/// <summary>
		/// Adds the whole content of the stream (from its start) under the name.
		/// </summary>
		public void Add(string name, Stream stream)
		{
			MemoryStream memoryStream = new MemoryStream();
			// Rewinds first, so the stream must be seekable and anything already read from it is
			// included.
			stream.Position = 0;
			stream.CopyTo(memoryStream);
			byte[] data = memoryStream.ToArray();
			this.writer.WriteChunk(NameChunkId, Encoding.UTF8.GetBytes(name));
			this.writer.WriteChunk(DataChunkId, data);
		}

		public bool TryGet(string name, out MemoryStream stream)
		{
			byte[] data;
			if (this.entries.TryGetValue(name, out data))
			{
				stream = new MemoryStream(data, false);
				return true;
			}

			stream = null;
			return false;
		}

		public void Close()
		{
			// The writer is released while the file stream under it is still open; fields are
			// nulled so a second Close does nothing.
			if (this.writer != null)
			{
				this.writer.Dispose();
				this.writer = null;
			}

			if (this.fileStream != null)
			{
				this.fileStream.Dispose();
				this.fileStream = null;
			}
		}

		public void Dispose()
		{
			this.Close();
		}

		#endregion
	}
}
