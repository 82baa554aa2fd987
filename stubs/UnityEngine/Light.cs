// Stand-in for the Unity engine's Light: light settings kept; nothing is lit.
namespace UnityEngine
{
	/// <summary>A light's settings; nothing is lit.</summary>
	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
		public float shadowStrength { get; set; } = 1f;
	}
}
