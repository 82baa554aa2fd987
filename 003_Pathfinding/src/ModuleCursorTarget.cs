/*
 * Module hover cursors appear only while module destruction mode is on.
 */
using UnityEngine;
using Cyrotor.Unity.Framework;

public class ModuleCursorTarget : CursorTarget
{
  protected override bool IsActive()
  {
    return Services.GetService<IGameControlService>().ModuleDestructionMode;
  }
}
