/*
 * Empty subclass of the framework's audio emitter; it adds no behaviour.
 */
using UnityEngine;
using Cyrotor;
using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Framework;

public class AudioEmitter : Cyrotor.Unity.Audio.AudioEmitter
{

}
