/*
 * Shows the disabled door cursor while the selected hero carries the crystal, and the normal one
 * otherwise. This override ignores IsActive and skips base.OnCursorEnter; the exit handler is
 * inherited.
 */
using UnityEngine;

public class DoorCursorTarget : CursorTarget
{
  [SerializeField]
  private Texture2D hoverCursorTextureDisabled;

  [SerializeField]
  private Door door;

  protected override void OnCursorEnter()
  {
    if (Hero.SelectedHero != null && Hero.SelectedHero.HasCrystal)
    {
      if (this.hoverCursorTextureDisabled != null)
      {
        guiManager.ChangeCursor(this.hoverCursorTextureDisabled, CursorMode.Auto);
      }
    }
    else
    {
      if (this.hoverCursorTexture != null)
      {
        guiManager.ChangeCursor(this.hoverCursorTexture, CursorMode.Auto);
      }
    }
  }
}
