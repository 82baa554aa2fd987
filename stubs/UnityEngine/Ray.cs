// Stand-in for the Unity engine's Ray: an origin and a unit direction.
namespace UnityEngine
{
	/// <summary>A half-line from an origin along a normalized direction.</summary>
	public struct Ray
	{
		private Vector3 m_Origin;
		private Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.m_Origin = origin;
			this.m_Direction = direction.normalized;
		}

		internal Vector3 Origin { get { return this.m_Origin; } }

		internal Vector3 Direction { get { return this.m_Direction; } }
	}
}
