/*
 * Game-side tooltip manager that adds nothing to the library class it derives from through the
 * alias.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Localization;


using UnityEngine;

using CyrotorUnity = Cyrotor.Unity.Gui.GuiTooltipManager;
public class GuiTooltipManager : CyrotorUnity
{
}
