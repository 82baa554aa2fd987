/*
 * Extends the framework game manager. After the base services bind, and only if no error occurred
 * and Steam is running, it binds the Steam networking service and records in the last error
 * whether that service came up. When a game is created, it waits for the base creation and then
 * launches the game, which must be this project's Game type.
 */
using System.Collections;
using System.Collections.Generic;

using Cyrotor;
using Cyrotor.Endless.Dungeons;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Session;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Localization;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Steam;

using UnityEngine;


public class GameManager : Cyrotor.Unity.Game.GameManager
{
    public override IEnumerator BindServices()
    {
        yield return base.BindServices();
        // A nonzero error from base binding, or no running Steam client, ends the binding here and
        // leaves networking unbound.
        if ((base.LastError != 0) || !Cyrotor.Interop.Steamworks.SteamAPI.IsSteamRunning)
        {
            yield break;
        }
        base.SetLastError(0, "Waiting for service dependencies...");
        yield return base.BindService<Cyrotor.Unity.Steam.ISteamNetworkingService>(delegate(Cyrotor.Unity.Steam.ISteamNetworkingService service)
        {
            this.RegisterSteamNetworkingMessageClasses(service);
        });
    }

    protected override IEnumerator OnCreateGameAsync()
    {
        yield return base.OnCreateGameAsync();
        // Any game of another type casts to null and throws.
        Game game = this.Game as Game;
        if (game == null)
        {
            throw new Cyrotor.Unity.Game.GameException("Invalid null game.");
        }
        yield return game.Launch();
    }

    private void RegisterSteamNetworkingMessageClasses(Cyrotor.Unity.Steam.ISteamNetworkingService steamNetworkingService)
    {
        if (steamNetworkingService == null)
        {
            // Code 10 flags the missing service. The else branch resets the code to 0, replacing
            // the waiting status set in BindServices.
            base.SetLastError(10, "The steam networking service is down; cannot register the game client & server messages for translation.");
        }
        else
        {
            base.SetLastError(0, "All steam networking messages have been registered.");
        }
    }
}
