using UnityEngine;

/// <summary>
/// Contains common code for all StaticAITarget (e.g. Chest, Door, Exit...)
/// </summary>
public class StaticAITarget : AITarget
{
  #region AITarget Implementation

  /// <summary>
  /// Expects the target to sit two levels below its Room in the hierarchy; a different nesting
  /// returns null or throws.
  /// </summary>
  public override Room GetCurrentRoom()
  {
    return transform.parent.parent.GetComponent<Room>();
  }

  #endregion AITarget Implementation
}
