/*
 * Stores messages grouped by layer and also indexed by a numeric ID that AddMessage hands out from
 * a counter starting at 1, with 0 reserved as invalid. Each Tick counts down every message's
 * TimeOut and removes those whose TimeOut was already at or below zero. CancelMessage only sets
 * TimeOut to 1, so removal happens on a later Tick. The layer lists and the ID map must always
 * hold the same messages, and RegisterMessage and RemoveMessage keep them in step. XML round-trips
 * the counter and every message, rebuilding each from its recorded type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cyrotor.Xml;
using Cyrotor.Xml.Serialization;


namespace Cyrotor.Unity.AI
{
	public class Blackboard<TID, TMsg> : IXmlSerializable
		where TMsg : BlackboardMessage<TID>
	{
		public const ulong InvalidMessageID = 0UL;
		/// <summary>
		/// Layer ID to the messages in that layer, in insertion order.
		/// </summary>
		private readonly Dictionary<TID, List<TMsg>> blackboard = new Dictionary<TID, List<TMsg>>();
		/// <summary>
		/// Message ID to message, and the source that Tick and WriteXml walk.
		/// </summary>
		private readonly Dictionary<ulong, TMsg> messages = new Dictionary<ulong, TMsg>();
		/// <summary>
		/// Scratch list reused by Tick, so expired messages can be removed after the walk over
		/// messages ends rather than during it, which would break the enumeration.
		/// </summary>
		private readonly List<TMsg> outdatedMessages = new List<TMsg>();
		private ulong nextMessageId = 1UL;

		public Blackboard()
		{
		}

		public virtual void ReadXml(XmlReader reader)
		{
			reader.ReadStartElement();

			// Restoring the counter keeps new IDs from colliding with the deserialized ones, since
			// RegisterMessage keeps each message's stored ID.
			this.nextMessageId = reader.ReadElementString<ulong>("NextMessageId");

			// Count is read from the Messages element before it is entered, matching where
			// WriteXml puts the attribute.
			int count = reader.GetAttribute<int>("Count");
			reader.ReadStartElement("Messages");

			for (int i = 0; i < count; i++)
			{
				// Each message element carries the AssemblyQualifiedName that
				// BlackboardMessage.WriteXml writes. An unresolvable name gives a null type and
				// the element is skipped.
				Type type = Type.GetType(reader.GetAttribute("AssemblyQualifiedName"));

				TMsg tmsg = (type != null) ? Activator.CreateInstance(type) as TMsg : null;
				if (tmsg != null)
				{
					reader.ReadElementSerializable<TMsg>(ref tmsg);
					RegisterMessage(tmsg);
				}
				else
				{	
					Diagnostics.LogError("Blackboard can't deserialize a message of type {0}", new object[] { type });
					reader.Skip();
				}
			}

			reader.ReadEndElement();
		}

		public virtual void WriteXml(XmlWriter writer)
		{
			writer.WriteElementString<ulong>("NextMessageId", this.nextMessageId);
			writer.WriteStartElement("Messages");

			Diagnostics.Assert(this.messages != null);
			writer.WriteAttributeString<int>("Count", this.messages.Count);

			foreach (TMsg tmsg in this.messages.Values)
			{
				IXmlSerializable element = tmsg;
				writer.WriteElementSerializable<IXmlSerializable>(ref element);
			}

			writer.WriteEndElement();
		}

		public ulong AddMessage(TMsg message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}

			// The ID is set before RegisterMessage because the ID map is keyed by it. The counter
			// advances only after registration, so a throw leaves it unchanged.
			message.ID = this.nextMessageId;

			this.RegisterMessage(message);

			this.nextMessageId += 1UL;
			return message.ID;
		}

		public bool CancelMessage(ulong messageID)
		{
			TMsg message = GetMessage(messageID);
			if (message == null)
			{
				return false;
			}

			return CancelMessage(message);
		}

		public virtual bool CancelMessage(TMsg message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}

			if (message.ID == 0UL)
			{
				throw new ArgumentException("The message has an invalid id.", "message");
			}

			// TimeOut 1 survives the next Tick, which drops it to 0, and is removed on the Tick
			// after.
			message.TimeOut = 1;
			return true;
		}

		public void Clear()
		{
			this.messages.Clear();
			this.outdatedMessages.Clear();
			this.blackboard.Clear();
			// Resetting to 1 means IDs issued after Clear repeat earlier ones.
			this.nextMessageId = 1UL;
		}

		public TMsg GetMessage(ulong messageID)
		{
			// Zero is InvalidMessageID, so CancelMessage and RemoveMessage by ID also throw for
			// it.
			if (messageID == 0UL)
			{
				throw new ArgumentOutOfRangeException("messageID");
			}

			Diagnostics.Assert(this.messages != null);
			if (!this.messages.ContainsKey(messageID))
			{
				return default(TMsg);
			}

			return this.messages[messageID];
		}

		public IEnumerable<T> GetMessages<T>(TID layerID) where T : TMsg
		{
			if (layerID == null)
			{
				throw new ArgumentNullException("layerID");
			}

			Diagnostics.Assert(this.blackboard != null);
			// Every GetMessages overload and IsMessage creates an empty layer on a miss, so a read
			// can add keys.
			if (!this.blackboard.ContainsKey(layerID))
			{
				this.blackboard.Add(layerID, new List<TMsg>());
			}

			Diagnostics.Assert(this.blackboard[layerID] != null);
			return this.blackboard[layerID].OfType<T>();
		}

		public IEnumerable<T> GetMessages<T>(TID layerID, Func<T, bool> filter) where T : TMsg
		{
			if (layerID == null)
			{
				throw new ArgumentNullException("layerID");
			}

			Diagnostics.Assert(this.blackboard != null);
			if (!this.blackboard.ContainsKey(layerID))
			{
				this.blackboard.Add(layerID, new List<TMsg>());
			}

			Diagnostics.Assert(this.blackboard[layerID] != null);
			int index = 0;
			while (index < this.blackboard[layerID].Count)
			{
				if (this.blackboard[layerID][index] is T)
				{
					T message = this.blackboard[layerID][index] as T;
					if (filter(message))
					{
						yield return message;
					}
				}
				index++;
			}

			yield break;
		}

		public IEnumerable<TMsg> GetMessages(TID layerID)
		{
			if (layerID == null)
			{
				throw new ArgumentNullException("layerID");
			}

			Diagnostics.Assert(this.blackboard != null);
			if (!this.blackboard.ContainsKey(layerID))
			{
				this.blackboard.Add(layerID, new List<TMsg>());
			}

			// Returns the layer's own list, not a copy, so later adds and removes show through it.
			return this.blackboard[layerID];
		}

		public IEnumerable<TMsg> GetMessages(TID layerID, Func<TMsg, bool> filter)
		{
			if (layerID == null)
			{
				throw new ArgumentNullException("layerID");
			}

			Diagnostics.Assert(this.blackboard != null);
			if (!this.blackboard.ContainsKey(layerID))
			{
				this.blackboard.Add(layerID, new List<TMsg>());
			}

			// FindAll builds a new list, so the result is a snapshot taken at call time.
			return this.blackboard[layerID].FindAll((TMsg match) => filter(match));
		}

		public bool IsMessage<T>(TID layerID) where T : TMsg
		{
			if (layerID == null)
			{
				throw new ArgumentNullException("layerID");
			}

			Diagnostics.Assert(this.blackboard != null);
			if (!this.blackboard.ContainsKey(layerID))
			{
				this.blackboard.Add(layerID, new List<TMsg>());
			}

			return this.blackboard[layerID].Exists((TMsg message) => message is T);
		}

		public void Tick()
		{
			Diagnostics.Assert(this.outdatedMessages != null);
			this.outdatedMessages.Clear();

			Diagnostics.Assert(this.messages != null);
			foreach (TMsg tmsg in this.messages.Values)
			{
				Diagnostics.Assert(tmsg != null);
				// A TimeOut of int.MinValue is skipped, so such a message never counts down or
				// expires.
				if (tmsg.TimeOut != -2147483648)
				{
					// Expiry is tested before the decrement. TimeOut 2 lasts through two Ticks (2
					// to 1, 1 to 0) and is removed on the third. Zero or negative values are
					// removed on the next Tick.
					if (tmsg.TimeOut <= 0)
					{
						this.outdatedMessages.Add(tmsg);
					}

					tmsg.TimeOut--;
				}
			}

			Diagnostics.Assert(this.outdatedMessages != null);
			foreach (TMsg message in this.outdatedMessages)
			{
				RemoveMessage(message);
			}
		}

		protected bool RemoveMessage(ulong messageID)
		{
			TMsg message = GetMessage(messageID);
			if (message == null)
			{
				return false;
			}

			return RemoveMessage(message);
		}

		protected bool RemoveMessage(TMsg message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}

			if (message.ID == 0UL)
			{
				throw new ArgumentException("The message has an invalid id.", "message");
			}

			Diagnostics.Assert(this.messages != null);
			if (!this.messages.ContainsKey(message.ID))
			{
				return false;
			}

			Diagnostics.Assert(message.LayerID != null);
			this.messages.Remove(message.ID);
			// Clearing the ID marks the message as unregistered, so a later RemoveMessage or
			// CancelMessage on it throws.
			message.ID = 0UL;
			Diagnostics.Assert((this.blackboard != null) && (this.blackboard.ContainsKey(message.LayerID)) && (this.blackboard[message.LayerID] != null));
			return this.blackboard[message.LayerID].Remove(message);
		}

		private void RegisterMessage(TMsg message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}

			if (message.LayerID == null)
			{
				throw new ArgumentException("The message must have a valid ID.", "message");
			}

			Diagnostics.Assert(this.blackboard != null);
			if (!this.blackboard.ContainsKey(message.LayerID))
			{
				this.blackboard.Add(message.LayerID, new List<TMsg>());
			}

			Diagnostics.Assert(this.blackboard[message.LayerID] != null);
			this.blackboard[message.LayerID].Add(message);
			// A duplicate ID here would make Dictionary.Add throw after the message was already
			// added to its layer list, leaving the two collections out of step.
			Diagnostics.Assert((this.messages != null) && (!this.messages.ContainsKey(message.ID)));
			this.messages.Add(message.ID, message);
		}
	}
}
