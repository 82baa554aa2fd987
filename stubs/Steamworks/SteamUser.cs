// Stand-in for the Steam client API wrapper's SteamUser interface: the logged-on user. With no Steam client
// nobody is logged on, so the id is SteamID.Zero.
namespace Cyrotor.Interop.Steamworks
{
	public class SteamUser
	{
		internal SteamUser()
		{
		}

		public SteamID SteamID
		{
			get { return SteamID.Zero; }
		}
	}
}
