using System.Collections;
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Game
{
	/// <summary>
	/// A behaviour under the game's object that the game ignites with itself and releases with
	/// itself.
	/// </summary>
	public abstract class Ancillary : Behaviour
	{
		public virtual IEnumerator Ignite(Game game)
		{
			yield break;
		}

		public virtual void Release()
		{
		}
	}
}
