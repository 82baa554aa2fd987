// Stand-in for the Steam client API wrapper's SteamApps interface: with no Steam client the game language
// is the default one, "english".
namespace Cyrotor.Interop.Steamworks
{
	public class SteamApps
	{
		internal SteamApps()
		{
		}

		public string GetCurrentGameLanguage()
		{
			return "english";
		}
	}
}
