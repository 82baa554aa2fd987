using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Steam
{
    /// <summary>
    /// Tells whether the Steam client runs and gives its interfaces.
    /// </summary>
    public interface ISteamService : IService
    {
        bool IsSteamRunning { get; }

        Cyrotor.Interop.Steamworks.SteamApps SteamApps { get; }
    }
}
