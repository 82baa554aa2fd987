/*
 * Finds GUI elements by name and gets a texture of a given size from an element's icon.
 */
using UnityEngine;

namespace Cyrotor.Unity.Gui
{
    public interface IGuiPanelHelper
    {
        bool TryGetGuiElement(StaticString name, out GuiElement guiElement);

        bool TryGetTextureFromIcon(GuiElement guiElement, StaticString size, out Texture2D texture);
    }
}
