using System;

namespace Cyrotor.Unity.Game.Orders
{
	/// <summary>
	/// Names the order type that a class processes and the name of its methods for it: OrderName
	/// "Move" binds "MovePreprocessor" and "MoveProcessor" (OrderProcessorInfo).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class OrderProcessorAttribute : Attribute
	{
		public OrderProcessorAttribute(Type orderType, string orderName)
		{
			this.OrderType = orderType;
			this.OrderName = orderName;
		}

		public string OrderName { get; private set; }

		public Type OrderType { get; private set; }
	}
}
