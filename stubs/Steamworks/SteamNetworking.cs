// Stand-in for the Steam client API wrapper's SteamNetworking interface (peer-to-peer packets). With no Steam
// client no packet ever arrives and none can be sent: a send fails, and says so on the console.
using System;
using System.Runtime.InteropServices;

namespace Cyrotor.Interop.Steamworks
{
	public class SteamNetworking
	{
		internal SteamNetworking()
		{
		}

		public enum EP2PSend
		{
			k_EP2PSendReliable = 2,
			k_EP2PSendReliableWithBuffering = 3
		}

		public bool IsP2PPacketAvailable(ref uint messageSize, int channel)
		{
			messageSize = 0;
			return false;
		}

		public bool ReadP2PPacket(ref GCHandle destination, uint destinationSize, out uint messageSize, out SteamID steamIDRemote, int channel)
		{
			messageSize = 0;
			steamIDRemote = SteamID.Zero;
			return false;
		}

		public bool SendP2PPacket(ulong steamIDRemote, IntPtr data, uint dataSize, EP2PSend sendType, int channel)
		{
			Console.Error.WriteLine("Warning: Steam is not running; a packet of {0} bytes for {1} was not sent.", dataSize, steamIDRemote);
			return false;
		}
	}
}
