// Stand-in for the Steam client API wrapper's SteamShutdown: the callback message Steam sends when it asks the game to quit.
namespace Cyrotor.Interop.Steamworks
{
	public struct SteamShutdown
	{
	}
}
