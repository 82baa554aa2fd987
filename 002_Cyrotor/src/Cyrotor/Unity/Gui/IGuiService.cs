/*
 * Shows and hides GUI panels by name or type, finds panels, formats symbols and manages the
 * cursor. It reports scene state changes through an event. GuiPanelHelper resolves named elements
 * and icon textures.
 */
using Cyrotor.Unity.Framework;
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Cyrotor.Unity.Gui
{
    public interface IGuiService : IService
    {
        event EventHandler<GuiSceneStateChangedEventArgs> GuiSceneStateChange;

        IGuiPanelHelper GuiPanelHelper { get; }

        /// <summary>
        /// The Optional and DefaultParameterValue attributes give mode a default of
        /// CursorMode.Auto, the same as writing = CursorMode.Auto.
        /// </summary>
        void ChangeCursor(Texture2D cursorTexture, Vector2 cursorHotSpot, [Optional, DefaultParameterValue(CursorMode.Auto)] CursorMode mode);

        void ChangeCursor(Texture2D cursorTexture, [Optional, DefaultParameterValue(CursorMode.Auto)] CursorMode mode);

        T GetGuiPanel<T>() where T : class;

        void ChangeCursorToDefault();

        /// <summary>
        /// Sets the texture that ChangeCursorToDefault switches back to.
        /// </summary>
        void SetDefaultCursor(Texture2D cursorTexture);

        string FormatSymbol(string symbol);

        void Hide(StaticString guiPanelName);

        void Hide(Type guiPanelType);

        void OnSwitchHighDef();
        
        void Show(StaticString guiPanelName, params object[] parameters);

        void Show(Type guiPanelType, params object[] parameters);

        bool TryGetGuiPanelByName(StaticString guiPanelName, out GuiPanel guiPanel);

        /// <summary>
        /// Lookup by type returns an array, while lookup by name returns a single panel.
        /// </summary>
        bool TryGetGuiPanelByType(Type type, out GuiPanel[] guiPanels);

        /// <summary>
        /// silent defaults to true.
        /// </summary>
        bool TryFormatSymbol(string symbol, out string formattedsymbol, bool silent = true);
    }
}
