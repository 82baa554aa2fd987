/*
 * Keeps an element's tags as one serialized string separated by newlines, on an object that must
 * carry an AgeTransform. TagsAsList splits that string into a new list on every read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AgeTransform))]
public class AgeTagList : MonoBehaviour
{
	[SerializeField]
	private string tags;

	public string Tags
	{
		get
		{
			return this.tags;
		}

		set
		{
			this.tags = value;
		}
	}

	public System.Collections.Generic.List<string> TagsAsList
	{
		get
		{
			return new List<string>(this.tags.Split('\n'));
		}
	}

	protected virtual void Awake()
	{
	}
}
