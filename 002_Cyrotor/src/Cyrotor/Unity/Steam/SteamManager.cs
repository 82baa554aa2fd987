using System.Collections;
using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Steam
{
    /// <summary>
    /// Serves ISteamService: connects to the Steam client when it ignites, dispatches its
    /// callbacks every frame and shuts it down when destroyed. Without a running client the game
    /// plays on alone (sessions open in single mode).
    /// </summary>
    [Diagnostics.TagAttribute("Steam")]
    public class SteamManager : Manager, IService, ISteamService
    {
        public bool IsSteamRunning
        {
            get
            {
                return SteamAPI.IsSteamRunning;
            }
        }

        public Cyrotor.Interop.Steamworks.SteamApps SteamApps
        {
            get
            {
                return SteamAPI.SteamApps;
            }
        }

        public override IEnumerator BindServices()
        {
            yield return base.BindServices();
            if (!SteamAPI.Init())
            {
                Diagnostics.LogWarning("The Steam client is not running; the game plays without Steam.");
            }

            Services.AddService<ISteamService>(this);
        }

        protected virtual void Update()
        {
            if (SteamAPI.IsSteamRunning)
            {
                SteamAPI.RunCallbacks();
            }
        }

        protected virtual void OnDestroy()
        {
            if (SteamAPI.IsSteamRunning)
            {
                SteamAPI.Shutdown();
            }
        }
    }
}
