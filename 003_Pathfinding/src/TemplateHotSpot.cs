/*
 * Serializable hot-spot entry: an offset used to place shape markers, plus an AutoTag string.
 */
using System;
using UnityEngine;

[Serializable]
public class TemplateHotSpot
{
    public Vector3 RelPosition;
    public String AutoTag;
}
