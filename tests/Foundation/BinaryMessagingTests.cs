/*
 * Checks the messaging BinaryWriter and BinaryReader against each other over a MemoryStream. Every
 * value written in order reads back equal in the same order, and the written bytes follow
 * big-endian order. The stream is rewound to 0 before reading.
 */
using System.IO;
using Xunit;

namespace Tests
{
	public class BinaryMessagingTests
	{
		[Fact]
		public void WhatTheWriterWritesTheReaderReadsBack()
		{
			var stream = new MemoryStream();
			var writer = new Cyrotor.Unity.Messaging.BinaryWriter(stream);
			writer.Write(true);
			writer.Write('Z');
			writer.Write(-1.25);
			writer.Write(3.5f);
			writer.Write(-123456789);
			writer.Write(-9876543210L);
			writer.Write((short)-300);
			writer.Write("Héros");
			writer.Write(4000000000u);
			writer.Write(18000000000000000000ul);
			writer.Write((ushort)65000);
			// A null string is written without error and comes back as an empty string, not null.
			writer.Write((string)null);
			writer.Flush();

			stream.Position = 0;
			var reader = new Cyrotor.Unity.Messaging.BinaryReader(stream);
			Assert.True(reader.ReadBoolean());
			Assert.Equal('Z', reader.ReadChar());
			Assert.Equal(-1.25, reader.ReadDouble());
			Assert.Equal(3.5f, reader.ReadSingle());
			Assert.Equal(-123456789, reader.ReadInt32());
			Assert.Equal(-9876543210L, reader.ReadInt64());
			Assert.Equal((short)-300, reader.ReadInt16());
			Assert.Equal("Héros", reader.ReadString());
			Assert.Equal(4000000000u, reader.ReadUInt32());
			Assert.Equal(18000000000000000000ul, reader.ReadUInt64());
			Assert.Equal((ushort)65000, reader.ReadUInt16());
			Assert.Equal(string.Empty, reader.ReadString());
			// The reader ends exactly at the stream's end, so it consumed as many bytes as the
			// writer wrote.
			Assert.Equal(stream.Length, stream.Position);
		}

		[Fact]
		public void ValuesAreBigEndian()
		{
			var stream = new MemoryStream();
			var writer = new Cyrotor.Unity.Messaging.BinaryWriter(stream);
			writer.Write(1);
			writer.Write("Hi");
			writer.Flush();
			// Compares the exact bytes, so any change of byte order or of how the writer lays out
			// a string fails here.
			Assert.Equal(new byte[] { 0, 0, 0, 1, 0, 0, 0, 2, 0, 0x48, 0, 0x69 }, stream.ToArray());
		}
	}
}
