using System.Collections;

namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// Base of the framework's scripts: the player loop calls Awake and Start, which subclasses override.
	/// </summary>
	public class Behaviour : UnityEngine.MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual IEnumerator Start()
		{
			yield break;
		}
	}
}
