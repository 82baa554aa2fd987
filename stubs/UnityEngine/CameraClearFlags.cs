// Stand-in for the Unity engine's CameraClearFlags: what a camera clears before drawing.
namespace UnityEngine
{
	/// <summary>What a camera clears before drawing.</summary>
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
	}
}
