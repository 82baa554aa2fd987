/*
 * Serializable subclass of Cyrotor.Unity.Steam.SteamManager with only an empty constructor.
 */
using System;

[Serializable]
public class SteamManager : Cyrotor.Unity.Steam.SteamManager
{
    public SteamManager()
    {
    }
}
