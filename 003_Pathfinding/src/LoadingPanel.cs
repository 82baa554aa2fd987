/*
 * Empty GuiPanel subclass; all its behavior comes from the GuiPanel base.
 */
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Gui;

public class LoadingPanel : GuiPanel {
	
}
