// Stand-in for the Unity engine's RequireComponent attribute: AddComponent first adds the components named here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(params Type[] types)
		{
			this.types = types;
		}

		internal Type[] types { get; private set; }
	}
}
