/*
 * Plain panel that RoomPanel shows while the selected room is not yet initialized.
 */
using UnityEngine;
using Cyrotor.Unity.Gui;

[ScriptPath("Gui/Panel/Game")]
public class RoomUnknownPanel : GuiPanel
{
}
