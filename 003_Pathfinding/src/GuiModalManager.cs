/*
 * Game-side subclass of the library modal manager with no added members; GuiManager.InitModal
 * creates it.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using UnityEngine;

public class GuiModalManager : global::Cyrotor.Unity.Gui.GuiModalManager
{
}
