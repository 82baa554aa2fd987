/*
 * Ends the game as a win exitDelay seconds after the object starts.
 */
using UnityEngine;

public class DungeonExit : MonoBehaviour
{
	[SerializeField]
	private float exitDelay;

	private void Start()
	{
		Invoke("Exit", exitDelay);
	}

	private void Exit()
	{
		SingletonManager.Get<Dungeon>().GameOver(true);
	}
}
