/*
 * Minor-module hover target; it inherits ModuleCursorTarget, so it reacts only in module
 * destruction mode.
 */
using UnityEngine;

public class MinorModuleCursorTarget : ModuleCursorTarget
{
}
