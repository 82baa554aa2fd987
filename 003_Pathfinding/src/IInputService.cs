/*
 * Input service holding click records for each mouse button and the current input mode. Listeners
 * are told when a mode is selected. It also lets edge scrolling be turned on or off and stops
 * click events from propagating further.
 */
using System.Collections.Generic;
using Cyrotor.Unity.Framework;
using UnityEngine;

public interface IInputService : IService
{
    event InputModeSelectedEventHandler OnInputModeSelected;

    List<ClickDownInfo> LeftClickInfos { get; }

    List<ClickDownInfo> RightClickInfos { get; }

    List<ClickDownInfo> MiddleClickInfos { get; }

    bool EdgeScrollingEnabled { get; set; }

    void SetInputMode(InputMode mode);

    InputMode GetInputMode();

    void StopClickEventPropagation();
}
