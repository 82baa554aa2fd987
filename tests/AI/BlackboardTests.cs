/*
 * Tests the generic blackboard with Note, a string-layered message carrying a Priority that it
 * reads and writes as an XML attribute on top of the base fields. One test adds messages to
 * layers, filters them, and cancels one, which disappears only after two ticks. It then writes the
 * board to XML and reads it into a new board, checking contents and the next ID. The other test
 * checks the exceptions thrown for a message without a layer or an ID and for ID 0.
 */
using System.IO;
using System.Linq;
using Cyrotor.Unity.AI;
using Xunit;

namespace Tests
{
	public class BlackboardTests
	{
		public class Note : BlackboardMessage<string>
		{
			/// <summary>
			/// Gives a Note with no layer and a time-out of 0, whose fields are set later by
			/// ReadXml.
			/// </summary>
			public Note() : base(null, 0)
			{
			}

			public Note(string layer, int timeOut, int priority) : base(layer, timeOut)
			{
				this.Priority = priority;
			}

			public int Priority { get; private set; }

			public override void ReadXml(Cyrotor.Xml.XmlReader reader)
			{
				this.Priority = reader.GetAttribute<int>("Priority");
				base.ReadXml(reader);
			}

			public override void WriteXml(Cyrotor.Xml.XmlWriter writer)
			{
				base.WriteXml(writer);
				writer.WriteAttributeString<int>("Priority", this.Priority);
			}
		}

		[Fact]
		public void TheBlackboardAddsByLayerFiltersDropsCancelledMessagesAndRoundTripsAsXml()
		{
			var board = new Blackboard<string, Note>();
			// IDs are issued from 1 upward, one per added message.
			ulong first = board.AddMessage(new Note("Threats", int.MinValue, 1));
			ulong second = board.AddMessage(new Note("Threats", int.MinValue, 5));
			board.AddMessage(new Note("Goals", 3, 9));
			Assert.Equal(new ulong[] { 1, 2 }, new[] { first, second });
			// Of the two Threats notes, only the one with priority 5 passes the filter.
			Assert.Equal(new[] { 5 }, board.GetMessages("Threats", (Note note) => note.Priority > 2).Select(note => note.Priority));
			Assert.Empty(board.GetMessages("Unknown"));

			Assert.True(board.CancelMessage(first));
			board.Tick();
			// A cancelled message is still listed after one tick.
			Assert.Equal(2, board.GetMessages("Threats").Count());
			board.Tick();
			// After the second tick only the uncancelled message remains.
			Assert.Equal(new[] { second }, board.GetMessages("Threats").Select(note => note.ID));
			Assert.Null(board.GetMessage(first));
			// Once removed, the ID is no longer known, so cancelling it again reports false.
			Assert.False(board.CancelMessage(first));

			var text = new StringWriter();
			using (var xml = System.Xml.XmlWriter.Create(text))
			{
				var writer = new Cyrotor.Xml.XmlWriter(xml);
				writer.WriteStartElement("Blackboard");
				board.WriteXml(writer);
				writer.WriteEndElement();
			}

			var copy = new Blackboard<string, Note>();
			copy.ReadXml(new Cyrotor.Xml.XmlReader(System.Xml.XmlReader.Create(new StringReader(text.ToString()))));
			Assert.Equal(5, copy.GetMessage(second).Priority);
			Assert.Equal(9, copy.GetMessages("Goals").Single().Priority);
			// Three IDs were issued before the round trip, so the copy continues at 4, which shows
			// that the ID counter is restored along with the messages.
			Assert.Equal(4UL, copy.AddMessage(new Note("Goals", 1, 0)));
		}

		[Fact]
		public void AMessageWithoutLayerOrIdIsRefused()
		{
			var board = new Blackboard<string, Note>();
			// A null layer is refused on add.
			Assert.Throws<System.ArgumentException>(() => board.AddMessage(new Note(null, 1, 0)));
			// A note that was never added has no ID to cancel.
			Assert.Throws<System.ArgumentException>(() => board.CancelMessage(new Note("Goals", 1, 0)));
			// ID 0 is out of range, since issued IDs start at 1.
			Assert.Throws<System.ArgumentOutOfRangeException>(() => board.GetMessage(0));
		}
	}
}
