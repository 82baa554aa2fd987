/*
 * Sends messages to a Steam peer: it packs each message into bytes, pins the array for the native
 * send call and releases the pin afterwards. Role is a flag fixed at construction, and
 * RoleAuthority names its true value.
 */
using System;
using System.Runtime.InteropServices;
using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Messaging;
using Cyrotor.Unity.Runtime;

namespace Cyrotor.Unity.Steam
{
    [Diagnostics.TagAttribute("Steam")]
    public class SteamNetworkingProxy
    {
        public const bool RoleAuthority = true;

        public SteamNetworkingProxy(SteamNetworking steamNetworking, bool role)
        {
            this.Role = role;
            this.SteamNetworking = steamNetworking;
        }

        public bool Role { get; private set; }

        internal SteamNetworking SteamNetworking { get; private set; }

        /// <summary>
        /// Returns the result of SendP2PPacket and defaults to reliable sending on channel 0.
        /// Throws InvalidOperationException if no SteamNetworking was supplied.
        /// </summary>
        public bool SendP2PMessage(SteamID steamIDRemote, Message message, SteamNetworking.EP2PSend sendMode = SteamNetworking.EP2PSend.k_EP2PSendReliable)
        {
            if (this.SteamNetworking == null)
            {
                throw new InvalidOperationException("The steam networking is null.");
            }

            bool result = false;
            GCHandle handle = new GCHandle();
            try
            {
                byte[] bytes = message.Pack();
                
                handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                result = this.SteamNetworking.SendP2PPacket((ulong)steamIDRemote, handle.AddrOfPinnedObject(), (uint)bytes.Length, sendMode, 0);

                return result;
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                // Freeing in finally releases the pin whether the send returned normally or threw.
                handle.Free();
            }
        }
    }
}
