// Stand-in for the FMOD wrapper's VECTOR: a 3D position, velocity or direction.
namespace FMOD
{
	public struct VECTOR
	{
		public float x;
		public float y;
		public float z;
	}
}
