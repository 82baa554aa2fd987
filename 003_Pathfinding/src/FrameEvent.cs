/*
 * Serializable pair naming an event tied to one frame index; sprite animation configs hold arrays
 * of these.
 */
using System;

using Cyrotor;
using Cyrotor.Unity;
using Cyrotor.Unity.Framework;

using UnityEngine;


[Serializable]
public class FrameEvent
{
    #region fields
    public int                  FrameIndex;
    public string               EventName;
    #endregion

    public FrameEvent()
    {
    }
}
