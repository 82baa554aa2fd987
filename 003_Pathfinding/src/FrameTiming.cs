/*
 * Serializable pair giving a Time value for one frame index; sprite animation configs hold arrays
 * of these.
 */
using System;

using Cyrotor;
using Cyrotor.Unity;
using Cyrotor.Unity.Framework;

using UnityEngine;


[Serializable]
public class FrameTiming
{
    #region fields
    public int                  FrameIndex;
    public int                  Time;
    #endregion

    public FrameTiming()
    {
    }
}
