/*
 * Adds no members to SingletonMonoBehaviour; only its type sets it apart.
 */
using UnityEngine;

public class MainMenuCamera : SingletonMonoBehaviour
{
}
