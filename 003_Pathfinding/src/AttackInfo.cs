/*
 * Pairs the damage an attack deals with the attacker's world position.
 */
using UnityEngine;

public struct AttackInfo
{
  public float Damages;
  public Vector3 AttackerPos;

  public AttackInfo(float damages, Vector3 attackerPos)
  {
    Damages = damages;
    AttackerPos = attackerPos;
  }
}
