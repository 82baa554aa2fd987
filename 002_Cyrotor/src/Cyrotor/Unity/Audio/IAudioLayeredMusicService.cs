/*
 * Starts layered music from a definition reference under a music name and priority. Music is
 * stopped by that name or all at once.
 */
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Audio
{
    public interface IAudioLayeredMusicService : IService
    {
        LayeredEvent PlayLayeredMusic(StaticString layeredMusicDefinitionReference, StaticString musicName, int priority);

        void StopAllMusics();

        void StopMusic(StaticString musicName);
    }
}
