/*
 * NPC hover target that keeps every CursorTarget default, so it is always active.
 */
using UnityEngine;

public class NPCCursorTarget : CursorTarget
{
}
