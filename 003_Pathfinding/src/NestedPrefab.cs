using Cyrotor.Unity.Framework;
using UnityEngine;

/// <summary>
/// Holds a prefab reference for this object.
/// </summary>
public class NestedPrefab : MonoBehaviour
{
    /// <summary>
    /// The prefab that should be instantiated inside this game object.
    /// </summary>
    [SerializeField]
    private GameObject prefabTarget;
}
