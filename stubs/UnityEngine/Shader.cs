// Stand-in for the Unity engine's Shader: names the properties its materials carry.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A shader: a name, a render queue and the names of its properties (by default a main colour and texture).</summary>
	public class Shader : Object
	{
		internal readonly HashSet<string> properties = new HashSet<string> { "_Color", "_MainTex" };

		public int renderQueue { get; set; } = 2000;
	}
}
