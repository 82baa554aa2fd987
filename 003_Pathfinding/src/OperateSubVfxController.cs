/*
 * Adds no members to SubVfxController; only its type sets it apart.
 */
using UnityEngine;

public class OperateSubVfxController : SubVfxController
{
}
