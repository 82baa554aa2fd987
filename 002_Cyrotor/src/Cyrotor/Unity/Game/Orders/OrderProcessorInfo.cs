/*
 * Binds one order type to an agency's methods by name. For OrderName X, it looks for non-public
 * instance methods XPreprocessor and XProcessor that take exactly the order type, starting with
 * the target's class and moving up its base classes. Preprocess returns the preprocessor's bool,
 * or true when there is none. Process yields the processor's return value, or nothing when there
 * is no processor.
 */
using System;
using System.Collections;
using System.Reflection;

namespace Cyrotor.Unity.Game.Orders
{
	public class OrderProcessorInfo
	{
		private MethodInfo preprocessorMethodInfo;

		private MethodInfo processorMethodInfo;

		public object Target
		{
			get;
			private set;
		}

		public OrderProcessorInfo()
		{
		}

		public bool Initialize(object target, OrderProcessorAttribute attribute)
		{
			this.Target = target;
			System.Type[] argumentsType = new System.Type[]
			{
				attribute.OrderType
			};
			string methodName = attribute.OrderName + "Preprocessor";
			string methodName2 = attribute.OrderName + "Processor";
			this.preprocessorMethodInfo = this.GetMethod(this.Target.GetType(), methodName, argumentsType);
			this.processorMethodInfo = this.GetMethod(this.Target.GetType(), methodName2, argumentsType);
			if (this.preprocessorMethodInfo == null && this.processorMethodInfo == null)
			{
				Diagnostics.LogError("Neither the preprocessor nor the processor methods (for the order '{0}') have been found in the agency of type '{1}'.", new object[]
				{
					attribute.OrderName,
					target.GetType()
				});
			}
			// Returns false only when neither method was found; the error is logged as well.
			return this.preprocessorMethodInfo != null || this.processorMethodInfo != null;
		}

		public bool Preprocess(Order order)
		{
			if (this.preprocessorMethodInfo == null)
			{
				return true;
			}
			// The preprocessor must return a bool, because its result is unboxed directly.
			return (bool)this.preprocessorMethodInfo.Invoke(this.Target, new object[]
			{
				order
			});
		}

		public IEnumerator Process(Order order)
		{
			if (this.processorMethodInfo != null)
			{
				yield return this.processorMethodInfo.Invoke(this.Target, new object[]
				{
					order
				});
			}
			yield break;
		}

		private MethodInfo GetMethod(System.Type type, string methodName, System.Type[] argumentsType)
		{
			// Public methods are never matched, so handlers must be private, protected or
			// internal.
			const BindingFlags bindingAttr = BindingFlags.NonPublic |   BindingFlags.Instance;
			MethodInfo method;
			// Each iteration searches one class and then moves to its base, e.g. a handler
			// declared private in a base agency class is found on the second iteration.
			do
			{
				method = type.GetMethod(methodName, bindingAttr, null, argumentsType, null);
				type = type.BaseType;
			}
			while (method == null && type.BaseType != null);
			return method;
		}
	}
}
