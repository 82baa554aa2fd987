/*
 * Registers the framework audio services first, then sets the ambient reverb named "Dungeons_01".
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Audio;
using System.Collections;

[Serializable]
public class AudioManager : Cyrotor.Unity.Audio.AudioManager
{
    public override IEnumerator BindServices()
    {
        // The reverb is set only after the base binding has finished, so the call runs on a fully
        // bound audio manager.
        yield return (base .BindServices ());
        this.SetAmbientReverb((StaticString) "Dungeons_01");
    }
}
