/*
 * Round-trip and damage tests for the archive file format, each working on a fresh temp file. One
 * archive is written in Create mode and disposed, then reopened ReadOnly to read entries back by
 * name.
 */
using System.IO;
using System.Text;
using Cyrotor.IO;
using Cyrotor.IO.Riff;
using Xunit;

namespace Tests
{
	public class ArchiveTests
	{
		[Fact]
		public void EntriesAddedToAnArchiveAreReadBack()
		{
			string path = Path.GetTempFileName();
			var stream = new MemoryStream(Encoding.UTF8.GetBytes("<GameSaveData />"));
			// The archive is disposed before it is reopened, so the reader sees a finished file.
			using (Archive archive = Archive.Open(path, ArchiveMode.Create))
			{
				archive.Add("Save", stream);
				archive.Add("Odd", new MemoryStream(new byte[] { 1, 2, 3 }));
			}

			using (Archive archive = Archive.Open(path, ArchiveMode.ReadOnly))
			{
				Assert.True(archive.TryGet("Save", out MemoryStream save));
				Assert.Equal("<GameSaveData />", Encoding.UTF8.GetString(save.ToArray()));
				Assert.True(archive.TryGet("Odd", out MemoryStream odd));
				Assert.Equal(new byte[] { 1, 2, 3 }, odd.ToArray());
				// A name that was never added gives false rather than throwing.
				Assert.False(archive.TryGet("Missing", out _));
			}

			File.Delete(path);
		}

		[Fact]
		public void ADamagedArchiveRaisesTheRiffReaderException()
		{
			string path = Path.GetTempFileName();
			using (Archive archive = Archive.Open(path, ArchiveMode.Create))
			{
				archive.Add("Save", new MemoryStream(new byte[100]));
			}

			byte[] bytes = File.ReadAllBytes(path);
			// Dropping the last 40 bytes cuts into the 100-byte entry, so the file is shorter than
			// its chunk headers claim.
			File.WriteAllBytes(path, bytes[..^40]);
			Assert.Throws<RiffStreamReaderException>(() => Archive.Open(path, ArchiveMode.ReadOnly));
			// Plain text with no archive structure fails with the same exception.
			File.WriteAllText(path, "not an archive");
			Assert.Throws<RiffStreamReaderException>(() => Archive.Open(path, ArchiveMode.ReadOnly));
			File.Delete(path);
		}
	}
}
