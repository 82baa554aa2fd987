/*
 * Defines the messages the server sends, each tagged with a GameServerMessageID. Messages that
 * carry an order write the order's assembly-qualified type name, or an empty string for no order,
 * followed by the order's own data. On reading, the name is resolved with Type.GetType, the order
 * is created with its parameterless constructor, and the order reads its own data. The
 * state-change message carries only a type name.
 */
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Game.Orders;
using Cyrotor.Unity.Messaging;
using System;
using Cyrotor;

public class GameServerMessage : Message
{
	public GameServerMessage(GameServerMessageID id) : base((short)id)
	{
	}
}

public class GameServerChatMessage : GameServerMessage
{
	#region Constructors and Destructors

	public GameServerChatMessage() : base(GameServerMessageID.Chat)
	{
		// Empty
	}

	#endregion
}

public class GameServerInitiateConnectionResponseMessage : GameServerMessage
{
	public GameServerInitiateConnectionResponseMessage() : base(GameServerMessageID.InitiateConnectionResponse)
	{
		// Empty
	}
}

/// <summary>
/// This constructor leaves Order null until Unpack fills it.
/// </summary>
public class GameServerPostOrderMessage : GameServerMessage
{
	public GameServerPostOrderMessage() : base(GameServerMessageID.PostOrder)
	{
		// Empty
	}

	public GameServerPostOrderMessage(Cyrotor.Unity.Game.Orders.Order order) : base(GameServerMessageID.PostOrder)
	{
		this.Order = order;
	}

	public Cyrotor.Unity.Game.Orders.Order Order { get; private set; }

	/// <summary>
	/// The type name is written before the order's data because Unpack needs it to pick the type to
	/// create. A null Order is written as an empty name, which Unpack treats as no order.
	/// </summary>
	protected override void Pack(Cyrotor.Unity.Messaging.BinaryWriter writer)
	{
		base.Pack(writer);
		if (this.Order != null)
		{
			string assemblyQualifiedName = this.Order.GetType().AssemblyQualifiedName;
			writer.Write(assemblyQualifiedName);
			if (string.IsNullOrEmpty(assemblyQualifiedName) == false)
			{
				this.Order.Pack(writer);
			}
		}
		else
		{
			writer.Write(string.Empty);
		}
	}

	protected override void Unpack(Cyrotor.Unity.Messaging.BinaryReader reader)
	{
		base.Unpack(reader);
		string assemblyQualifiedName = reader.ReadString();

		// If the name does not resolve, or names a type that does not derive from Order, Order
		// stays unset and no more data is read. Any exception from resolving, creating or
		// unpacking clears Order and is rethrown.
		if (string.IsNullOrEmpty(assemblyQualifiedName) == false)
		{
			try
			{
				Type type = System.Type.GetType(assemblyQualifiedName);
				
				if (type != null && typeof(Cyrotor.Unity.Game.Orders.Order).IsAssignableFrom(type))
				{
					this.Order = Activator.CreateInstance(type) as Cyrotor.Unity.Game.Orders.Order;
					if (this.Order != null)
					{
						this.Order.Unpack(reader);
					}
				}
			}
			catch
			{
				this.Order = null;
				throw;
			}
		}
	}
}

public class GameServerPostOrderResponseMessage : GameServerMessage
{
	public GameServerPostOrderResponseMessage() : base(GameServerMessageID.PostOrderResponse)
	{
		// Empty
	}

	public GameServerPostOrderResponseMessage(Cyrotor.Unity.Game.Orders.Order order, PostOrderResponse result) : base(GameServerMessageID.PostOrderResponse)
	{
		this.Order = order;
		this.Response = result;
	}

	public Cyrotor.Unity.Game.Orders.Order Order { get; private set; }
	public PostOrderResponse Response { get; private set; }

	/// <summary>
	/// Uses the same layout as GameServerPostOrderMessage, then adds the response as an Int32.
	/// Unpack reads that integer last, after any order data.
	/// </summary>
	protected override void Pack(Cyrotor.Unity.Messaging.BinaryWriter writer)
	{
		base.Pack(writer);
		if (this.Order != null)
		{
			string assemblyQualifiedName = this.Order.GetType().AssemblyQualifiedName;
			writer.Write(assemblyQualifiedName);
			if (string.IsNullOrEmpty(assemblyQualifiedName) == false)
			{
				this.Order.Pack((System.IO.BinaryWriter)writer);
			}
		}
		else
		{
			writer.Write(string.Empty);
		}

		writer.Write((int)this.Response);
	}

	protected override void Unpack(Cyrotor.Unity.Messaging.BinaryReader reader)
	{
		base.Unpack(reader);

		string assemblyQualifiedName = reader.ReadString();
		if (string.IsNullOrEmpty(assemblyQualifiedName) == false)
		{
			try
			{
				Type type = System.Type.GetType(assemblyQualifiedName);

				if (type != null && typeof(Cyrotor.Unity.Game.Orders.Order).IsAssignableFrom(type))
				{
					this.Order = Activator.CreateInstance(type) as Cyrotor.Unity.Game.Orders.Order;
					if (this.Order != null)
					{
						this.Order.Unpack((System.IO.BinaryReader)reader);
					}
				}
			}
			catch
			{
				this.Order = null;
				throw;
			}
		}

		this.Response = (PostOrderResponse)reader.ReadInt32();
	}
}

public class GameServerPostStateChangeMessage : GameServerMessage
{
	/// <summary>
	/// Stores only the type's assembly-qualified name, so type must not be null.
	/// </summary>
	public GameServerPostStateChangeMessage(Type type)
		: base(GameServerMessageID.PostStateChange)
	{
		this.AssemblyQualifiedName = type.AssemblyQualifiedName;
	}

	public string AssemblyQualifiedName { get; private set; }

	protected override void Pack(BinaryWriter writer)
	{
		base.Pack(writer);
		writer.Write(this.AssemblyQualifiedName);
	}

	protected override void Unpack(BinaryReader reader)
	{
		base.Unpack(reader);
		this.AssemblyQualifiedName = reader.ReadString();
	}
}
