/*
 * Gives access to the GUI element tied to an entity.
 */
using Cyrotor.Unity.Gui;

public interface IGuiEntity
{
    GuiElement Gui { get; }
}
