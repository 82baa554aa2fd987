/*
 * Event data carrying the GUI scene's new state; the tooltip manager acts on Unloaded and Loaded
 * and ignores Loading.
 */
using System;

public class GuiSceneStateChangedEventArgs : EventArgs
{
	public GuiSceneStateChangedEventArgs(GuiSceneStateChangedEventArgs.GuiSceneState state)
	{
		this.NewState = state;
	}

	public enum GuiSceneState
	{
		Unloaded = 0,
		Loading = 1,
		Loaded = 2,
	}

	public GuiSceneStateChangedEventArgs.GuiSceneState NewState { get; private set; }
}
