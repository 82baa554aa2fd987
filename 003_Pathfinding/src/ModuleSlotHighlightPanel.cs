/*
 * Declares a GUI panel type with no members of its own; all behavior comes from GuiPanel.
 */
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.View;
using UnityEngine;

public class ModuleSlotHighlightPanel : GuiPanel
{
}
