/*
 * Serializable subclass of Cyrotor.Unity.Steam.SteamNetworkingManager with only an empty
 * constructor.
 */
using System;

[Serializable]
public class SteamNetworkingManager : Cyrotor.Unity.Steam.SteamNetworkingManager
{
    public SteamNetworkingManager()
    {
    }
}
