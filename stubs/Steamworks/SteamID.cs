// Stand-in for the Steam client API wrapper's SteamID: the 64-bit id of a Steam user or server.
using System;

namespace Cyrotor.Interop.Steamworks
{
	/// <summary>
	/// Wraps a 64-bit Steam id; equality, hashing and text all go by that number alone.
	/// </summary>
	public struct SteamID : IEquatable<SteamID>
	{
		public static readonly SteamID Zero = new SteamID(0UL);

		private readonly ulong value;

		public SteamID(ulong value)
		{
			this.value = value;
		}

		public static implicit operator ulong(SteamID steamID)
		{
			return steamID.value;
		}

		public static bool operator ==(SteamID left, SteamID right)
		{
			return left.value == right.value;
		}

		public static bool operator !=(SteamID left, SteamID right)
		{
			return left.value != right.value;
		}

		public bool Equals(SteamID other)
		{
			return this.value == other.value;
		}

		public override bool Equals(object obj)
		{
			return obj is SteamID && this.Equals((SteamID)obj);
		}

		public override int GetHashCode()
		{
			return this.value.GetHashCode();
		}

		public override string ToString()
		{
			return this.value.ToString();
		}
	}
}
