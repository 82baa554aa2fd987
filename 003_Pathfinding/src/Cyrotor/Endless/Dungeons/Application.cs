/*
 * Sets the framework application's name and version metadata, and tracks a per-frame real-time
 * stamp that gives unscaled frame deltas.
 */
namespace Cyrotor.Endless.Dungeons
{
    using System;
    using UnityEngine;
    using Cyrotor;
    using Cyrotor.Unity;
    using Cyrotor.Unity.Framework;

    public class Application : Cyrotor.Unity.Framework.Application
    {
        public static float PreviousRealtimeSinceStartup;

        /// <summary>
        /// The static constructor runs before any member of this class is first used, so the
        /// metadata is in place when the class is first used.
        /// </summary>
        static Application()
        {
            Cyrotor.Unity.Framework.Application.Name = "Dungeon of the Endless";
            Cyrotor.Unity.Framework.Application.Version = new Cyrotor.Unity.Framework.Version
            {
                Major = 0,
                Minor = 1,
                Revision = 1,
                Serial = 1,
                Label = "ALPHA",
                Public = false
            };
        }

        /// <summary>
        /// Real seconds since the last LateUpdate, unaffected by Time.timeScale, so it keeps
        /// advancing while the game is paused. A call at 12.53 s after a LateUpdate at 12.50 s
        /// returns 0.03. Before the first LateUpdate the stamp is 0, so it returns the whole time
        /// since startup.
        /// </summary>
        public static float GetRealtimeDelta()
        {
            return UnityEngine.Time.realtimeSinceStartup - Application.PreviousRealtimeSinceStartup;
        }

        void LateUpdate()
        {
            Application.PreviousRealtimeSinceStartup = UnityEngine.Time.realtimeSinceStartup;
        }
    }
}
