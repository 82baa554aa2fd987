using UnityEngine;

using Cyrotor;
using Cyrotor.Unity.Framework;

/// <summary>
/// Contains common code for all AIs that may move in the dungeon (heroes and mobs)
/// </summary>
public abstract class MovableAI : AI
{
  /// <summary>
  /// Distance, in world units, beyond which Defend moves toward the target; compared squared to
  /// avoid a square root.
  /// </summary>
  [SerializeField]
  protected float defenseDist;

  /// <summary>
  /// Used by the trigger detection in order to detect when we are in a combat excluding room.
  /// Since we could have other combats excluders (like smoke grenade) we need to increment or decrement this.
  /// The goal is to know if there is at least one combat excluder on, if true then we cannot attack
  /// </summary>
  private int combatExcluderCount = 0;

  #region AI implementation

  protected override Room GetCurrentRoom()
  {
    return moverCpnt.CurrentRoom;
  }

  /// <summary>
  /// Attacks only when attacking is allowed, both share a room and the target is within range;
  /// otherwise moves toward it, so repeated calls close in first.
  /// </summary>
  protected override void Attack(AITarget target)
  {
    if (debug)
    {
      Diagnostics.LogWarning(name + " Attack " + target.name);
    }

    Health targetHealth = target.GetComponent<Health>();
    if (targetHealth == null)
    {
      Diagnostics.LogError("Invalid target for Attack interaction!");
      return;
    }

    // AttackRange is in tiles; multiplying by the tile width gives world units, so a range of 2
    // with a tile width of 3 reaches 6 units.
    float attackRange = simMB.GetSimPropertyValue(SimulationProperties.AttackRange) * SingletonManager.Get<Dungeon>().GetTileSize().x;

    if (debug)
    {
      Diagnostics.Log("target room=" + target.GetCurrentRoom());
      Diagnostics.Log("my room=" + GetCurrentRoom());
      Diagnostics.Log("distance=" + dungeon.GetDistanceFromTo(transform.position, target.transform.position));
    }
    // The same-room check keeps agents from hitting through walls even when the distance is short.
    if (CanAttack && target.GetCurrentRoom() == GetCurrentRoom() && dungeon.GetSqrDistanceFromTo(transform.position, target.transform.position) <= attackRange * attackRange)
    {
      // The target is in my range: Attack
      if (debug) Diagnostics.Log("TARGET IN RANGE: ATTACK");
      attackerCpnt.Attack(targetHealth);
    }
    else
    {
      // The target is not in my range: MoveTo
      if (debug) Diagnostics.Log("TARGET OUT OF RANGE: MOVE TO");
      moverCpnt.MoveToPosition(target.transform.position);
    }
  }

  protected override void Defend(AITarget target)
  {
    // Staying within defenseDist leaves the agent where it is rather than crowding the defended
    // target.
    if (dungeon.GetSqrDistanceFromTo(transform.position, target.transform.position) > defenseDist * defenseDist) moverCpnt.MoveToPosition(target.transform.position);
  }

  #endregion AI implementation

  #region Trigger Callback
  /// <summary>
  /// Overlapping excluders each add one, so leaving one of two still keeps attacks off.
  /// </summary>
  private void OnTriggerEnter(Collider other)
  {
    if (other.gameObject.layer == LayerMask.NameToLayer("CombatExcluder"))
    {
      combatExcluderCount++;
      if (combatExcluderCount > 0)
      {
        CanAttack = false;
      }
      else
      {
        Diagnostics.LogError(name + " > OnTriggerEnter: combatExcluderCount should be > 0!");
      }
    }
  }

  /// <summary>
  /// Attacks resume only when the count falls back to zero; a negative count means an exit arrived
  /// without its matching enter.
  /// </summary>
  private void OnTriggerExit(Collider other)
  {
    if (other.gameObject.layer == LayerMask.NameToLayer("CombatExcluder"))
    {
      combatExcluderCount--;
      if (combatExcluderCount == 0)
      {
        CanAttack = true;
      }
      else if (combatExcluderCount < 0)
      {
        Diagnostics.LogError(name + " > OnTriggerExit: combatExcluderCount should be >= 0!");
      }
    }
  }
  #endregion Trigger Callback
}
