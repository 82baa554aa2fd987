// Stand-in for the Unity engine's ContextMenu attribute: names a method in the editor's context menu.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string itemName)
		{
			this.menuItem = itemName;
		}

		public string menuItem { get; private set; }
	}
}
