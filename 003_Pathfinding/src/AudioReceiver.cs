/*
 * Empty subclass of the framework's audio receiver; it adds no behaviour.
 */
using UnityEngine;
using Cyrotor;
using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Framework;


public class AudioReceiver : Cyrotor.Unity.Audio.AudioReceiver
{

}
