/*
 * Listener fade states. Default is 0, so it is the value before any fade is set.
 */
namespace Cyrotor.Unity.Audio
{
    public enum AudioListenerState
    {
        Default,
        FadeOut,
        FadeIn
    }
}
