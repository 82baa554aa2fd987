/*
 * Registers itself on Awake; subclasses that override Awake must call the base method.
 */
using UnityEngine;

public class SingletonMonoBehaviour : MonoBehaviour
{
#region mono behaviour
	protected virtual void Awake()
	{
		SingletonManager.Set(this);
	}
#endregion
}
