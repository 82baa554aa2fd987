// Stand-in for the Steam client API wrapper's entry point. The Steam client is not running: Init fails and
// IsSteamRunning is false; the interfaces answer as a client with no Steam does (nobody logged on, no packets).
namespace Cyrotor.Interop.Steamworks
{
	public static class SteamAPI
	{
		private static readonly SteamNetworking Networking = new SteamNetworking();
		private static readonly SteamNetworking GameServerNetworking = new SteamNetworking();

		public static bool IsSteamRunning
		{
			get { return false; }
		}

		public static SteamApps SteamApps { get; } = new SteamApps();

		public static SteamUser SteamUser { get; } = new SteamUser();

		public static SteamNetworking SteamNetworking
		{
			get { return Networking; }
		}

		public static SteamNetworking SteamGameServerNetworking
		{
			get { return GameServerNetworking; }
		}

		/// <summary>Connects to the running Steam client; there is none, so it fails.</summary>
		public static bool Init()
		{
			return false;
		}

		/// <summary>Dispatches pending Steam callbacks; with no client there are none.</summary>
		public static void RunCallbacks()
		{
		}

		public static void Shutdown()
		{
		}
	}
}
