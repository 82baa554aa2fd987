using UnityEngine;

namespace Cyrotor.Extensions
{
	/// <summary>
	/// Conversions of the engine's vectors for the audio library.
	/// </summary>
	public static class Vector3Extensions
	{
		public static FMOD.VECTOR ToFmodVector(this Vector3 vector)
		{
			return new FMOD.VECTOR { x = vector.x, y = vector.y, z = vector.z };
		}
	}
}
