using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers the game calls as Utilities.X or as extension methods. Random picks go through
/// UnityEngine.Random, so a seeded run picks the same items again.
/// </summary>
public static class Utilities
{
	public static T GetRandom<T>(this IList<T> list)
	{
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	public static T PullAt<T>(this IList<T> list, int index)
	{
		T item = list[index];
		list.RemoveAt(index);
		return item;
	}

	public static T PullRandom<T>(this IList<T> list)
	{
		return list.PullAt(UnityEngine.Random.Range(0, list.Count));
	}

	/// <summary>
	/// Formats a duration in seconds with a date-time format such as "HH:mm:ss".
	/// </summary>
	public static string DurationToString(float seconds, string format)
	{
		return DateTime.MinValue.AddSeconds(seconds).ToString(format);
	}

	/// <summary>
	/// A name that is not one of T's is reported and gives default(T).
	/// </summary>
	public static T ToEnum<T>(string value) where T : struct
	{
		T result;
		if (!Enum.TryParse<T>(value, true, out result))
		{
			Cyrotor.Diagnostics.LogError("'{0}' is not a {1}.", value, typeof(T).Name);
		}
		return result;
	}

	public static void SetStaticRecursively(this GameObject gameObject, bool isStatic)
	{
		gameObject.isStatic = isStatic;
		foreach (Transform child in gameObject.transform)
		{
			child.gameObject.SetStaticRecursively(isStatic);
		}
	}

	public static Transform[] GetChildren(this Transform transform)
	{
		Transform[] children = new Transform[transform.childCount];
		for (int i = 0; i < children.Length; i++)
		{
			children[i] = transform.GetChild(i);
		}
		return children;
	}

	/// <summary>
	/// The names of the component's object and of its parents, from the root down, joined by '/'.
	/// </summary>
	public static string GetScenePath(this Component component)
	{
		string path = component.name;
		for (Transform parent = component.transform.parent; parent != null; parent = parent.parent)
		{
			path = parent.name + "/" + path;
		}
		return path;
	}

	public static Vector3 DivideBy(this Vector3 vector, Vector3 divisor)
	{
		return new Vector3(vector.x / divisor.x, vector.y / divisor.y, vector.z / divisor.z);
	}

	public static Vector3 MultiplyBy(this Vector3 vector, Vector3 factor)
	{
		return new Vector3(vector.x * factor.x, vector.y * factor.y, vector.z * factor.z);
	}

	public static Vector3 Round(this Vector3 vector)
	{
		return new Vector3(Mathf.Round(vector.x), Mathf.Round(vector.y), Mathf.Round(vector.z));
	}
}
