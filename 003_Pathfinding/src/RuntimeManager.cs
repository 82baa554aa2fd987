/*
 * Runtime manager set up to build the project's Runtime class.
 */
using UnityEngine;

[System.Serializable]
public class RuntimeManager : Cyrotor.Unity.Runtime.RuntimeManager
{
	public RuntimeManager()
	{
        this.RuntimeClass = typeof(Runtime);
	}
}
