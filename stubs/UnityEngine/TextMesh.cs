// Stand-in for the Unity engine's TextMesh: 3D text settings kept; nothing is drawn.
namespace UnityEngine
{
	/// <summary>Text shown in the world; its settings are kept, nothing is drawn.</summary>
	public class TextMesh : Component
	{
		public string text { get; set; } = string.Empty;
	}
}
