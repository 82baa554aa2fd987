/*
 * Declares a GUI panel type with no members of its own; all behavior comes from GuiPanel.
 */
using UnityEngine;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Localization;

public class RoomMonsterPanel : GuiPanel
{
}
