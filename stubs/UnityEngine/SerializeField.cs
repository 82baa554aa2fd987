// Stand-in for the Unity engine's SerializeField attribute: marks a field for the editor's serializer.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
