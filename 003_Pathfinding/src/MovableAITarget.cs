using UnityEngine;

using Cyrotor;

/// <summary>
/// Contains common code for all MovableAITargets (e.g. MercenaryHero, Mob...)
/// </summary>
public class MovableAITarget : AITarget
{
  /// <summary>
  /// Used by the trigger detection in order to detect when we are in a combat excluding room.
  /// Since we could have other combats excluders (like smoke grenade) we need to increment or decrement this.
  /// The goal is to know if there is at least one combat excluder on, if true then we cannot attack
  /// </summary>
  private int combatExcluderCount = 0;

  private Mover moverCpnt;

  #region AITarget implementation

  public override Room GetCurrentRoom()
  {
    return moverCpnt.CurrentRoom;
  }

  #endregion AITarget implementation

  #region MonoBehaviour

  protected override void Awake()
  {
    base.Awake();

    moverCpnt = GetComponent<Mover>();
  }

  #endregion MonoBehaviour

  #region Trigger Callback
  private void OnTriggerEnter(Collider other)
  {
    // Only targets with Normal interaction take part in excluder counting; others keep their count
    // unchanged.
    if (interaction != AIInteraction.Attack) return;
    if (other.gameObject.layer == LayerMask.NameToLayer("CombatExcluder"))
    {
      combatExcluderCount++;
      if (combatExcluderCount > 0)
      {
        // While inside any excluder the target is deactivated so attackers cannot choose it.
        SetActive(false);
      }
      else
      {
        Diagnostics.LogError(name + " > OnTriggerEnter: combatExcluderCount should be > 0!");
      }
    }
  }

  /// <summary>
  /// Reactivates only when the last overlapping excluder is left.
  /// </summary>
  private void OnTriggerExit(Collider other)
  {
    if (interaction != AIInteraction.Attack) return;
    if (other.gameObject.layer == LayerMask.NameToLayer("CombatExcluder"))
    {
      combatExcluderCount--;
      if (combatExcluderCount == 0)
      {
        SetActive(true);
      }
      else if (combatExcluderCount < 0)
      {
        Diagnostics.LogError(name + " > OnTriggerExit: combatExcluderCount should be >= 0!");
      }
    }
  }
  #endregion Trigger Callback
}
