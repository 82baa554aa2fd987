/*
 * Major-module hover target. A crystal module is always active and uses crystalHoverCursorTexture;
 * other major modules show the regular texture only in module destruction mode.
 */
using UnityEngine;

public class MajorModuleCursorTarget : ModuleCursorTarget
{
  [SerializeField]
  protected Texture2D crystalHoverCursorTexture;

  MajorModule majorModule;

  protected override void Awake()
  {
    base.Awake();

    majorModule = GetComponent<MajorModule>();
  }

  protected override bool IsActive()
  {
    return majorModule.IsCrystal || base.IsActive();
  }

  protected override Texture2D GetHoverCursorTexture()
  {
    return majorModule.IsCrystal ? this.crystalHoverCursorTexture : hoverCursorTexture;
  }
}
