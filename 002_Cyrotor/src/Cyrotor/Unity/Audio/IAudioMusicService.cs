/*
 * Plays and stops cues and reads or writes parameters, all addressed by numeric id.
 */
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Audio
{
    public interface IAudioMusicService : IService
    {
        float GetParameterValue(uint audioParameterID);

        void Play(uint audioCueID);

        void SetParameterValue(uint audioParameterID, float value);

        void Stop(uint audioCueID);
    }
}
