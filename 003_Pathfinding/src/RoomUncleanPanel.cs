/*
 * Plain panel that RoomPanel shows for an initialized, unpowered room with no monsters.
 */
using UnityEngine;
using Cyrotor.Unity.Gui;

[ScriptPath("Gui/Panel/Game")]
public class RoomUncleanPanel : GuiPanel
{
}
