/*
 * Pairs a click-down record with whether the pointer was dragged before release.
 */
using UnityEngine;

public class ClickUpInfo
{
    public ClickDownInfo ClickDownInfo { get; private set; }
	public bool Dragged { get; private set; }

    public ClickUpInfo(ClickDownInfo clickDownInfo, bool dragged)
    {
        this.ClickDownInfo = clickDownInfo;
		this.Dragged = dragged;
    }
}
