using System;
using System.IO;

namespace Cyrotor.Unity.Game.Orders
{
	/// <summary>
	/// An order sent from a client to the server and from the server to every client. It carries
	/// the number of the ticket that traces it and the serial the server gives it; subclasses pack
	/// their own fields after these.
	/// </summary>
	public abstract class Order
	{
		/// <summary>
		/// How a property of an order travels.
		/// </summary>
		public enum Control
		{
			/// <summary>
			/// Packed by the order's own Pack and Unpack, after the base fields.
			/// </summary>
			Additional,
		}

		public ulong Serial { get; set; }

		public ulong TicketNumber { get; set; }

		/// <summary>
		/// Writes the ticket number, then the serial; Unpack reads them back in that order.
		/// </summary>
		public virtual void Pack(BinaryWriter writer)
		{
			writer.Write(this.TicketNumber);
			writer.Write(this.Serial);
		}

		public virtual void Unpack(BinaryReader reader)
		{
			this.TicketNumber = reader.ReadUInt64();
			this.Serial = reader.ReadUInt64();
		}

		/// <summary>
		/// Marks an order property with the way it travels.
		/// </summary>
		[AttributeUsage(AttributeTargets.Property)]
		public class FlowAttribute : Attribute
		{
			public FlowAttribute(Control control)
			{
				this.Control = control;
			}

			public Control Control { get; private set; }
		}
	}
}
