/*
 * Receives peer-to-peer packets from Steam networking, turns each one into a typed message and
 * raises MessageReceived with the sender's ID. Message classes are registered under the ID that a
 * default instance of the class reports. TranslateMessage reads that ID from the first two bytes
 * of a packet and uses the same table to pick the class. Receiving starts only after BindServices
 * has obtained the Steam service and set SteamNetworking. From then on, every FixedUpdate drains
 * pending packets into one pinned buffer, which grows to fit larger packets and is freed in
 * OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Messaging;
using Cyrotor.Unity.Runtime;

namespace Cyrotor.Unity.Steam
{
    [Diagnostics.TagAttribute("Steam")]
    public class SteamNetworkingManager : Manager, IService, ISteamNetworkingService
    {
        /// <summary>
        /// Starting buffer size in bytes; ReceiveMessages replaces the buffer with a larger one
        /// when a packet does not fit.
        /// </summary>
        internal const uint ReceiveMessagesDefaultBufferSize = 1024;

        private byte[] receiveMessagesBuffer;

        /// <summary>
        /// Pinned handle for receiveMessagesBuffer; it is freed and reallocated whenever the buffer
        /// is replaced, and freed once more in OnDestroy.
        /// </summary>
        private GCHandle receiveMessagesBufferHandle;

        /// <summary>
        /// Maps each message ID to exactly one class; registration writes to it and
        /// TranslateMessage reads from it.
        /// </summary>
        private Dictionary<int, Type> registeredMessageClassesByMessageIDs = new Dictionary<int, Type>();
        
        public SteamNetworkingManager()
        {
            this.receiveMessagesBuffer = new byte[ReceiveMessagesDefaultBufferSize];
            // Pinning keeps the array at a fixed address, and the handle rather than the array is
            // what ReadP2PPacket receives.
            this.receiveMessagesBufferHandle = GCHandle.Alloc(this.receiveMessagesBuffer, GCHandleType.Pinned);
        }
        
        public event EventHandler<SteamNetworkingMessageReceivedEventArgs> MessageReceived;

        protected ISteamService SteamService { get; private set; }

        protected SteamNetworking SteamNetworking { get; private set; }

        /// <summary>
        /// The coroutine runs its waits in order, so SteamNetworking stays null, and FixedUpdate
        /// reads nothing, until the Steam service is bound. This manager is offered as
        /// ISteamNetworkingService only at the very end.
        /// </summary>
        public override IEnumerator BindServices()
        {
            yield return base.BindServices();

            this.SetLastError(0, "Waiting for service dependencies...");
            yield return this.BindService<ISteamService>(delegate(ISteamService service) { this.SteamService = service; });

            this.SteamNetworking = SteamAPI.SteamNetworking;

            Services.AddService<ISteamNetworkingService>(this);
        }
        
        /// <summary>
        /// Creates a throwaway instance to learn the class's ID, so the class needs a constructor
        /// that Activator can call with no arguments. Only a null type throws to the caller. The
        /// ArgumentExceptions for a zero ID or for an ID held by another class, and any failure to
        /// create the instance, are caught below and only logged. Types that are not Message
        /// subclasses are ignored, and registering the same class twice changes nothing.
        /// </summary>
        public void RegisterMessageClass(Type messageClass)
        {
            if (messageClass == null)
            {
                throw new ArgumentNullException();
            }

            try
            {
                if (messageClass.IsSubclassOf(typeof(Message)))
                {
                    Message message = Activator.CreateInstance(messageClass) as Message;
                    if (message != null)
                    {
                        if (message.ID == 0)
                        {
                            throw new ArgumentException("Cannot register a message class when the message id is left at zero.");
                        }

                        if (this.registeredMessageClassesByMessageIDs.ContainsKey(message.ID))
                        {
                            if (this.registeredMessageClassesByMessageIDs[message.ID] != messageClass)
                            {
                                throw new ArgumentException(String.Format(
                                    "Cannot register a message class when a different message class ('{0}') is already registered for the same message id ({1}).",
                                    this.registeredMessageClassesByMessageIDs[message.ID].ToString(),
                                    message.ID));
                            }
                        }
                        else
                        {
                            this.registeredMessageClassesByMessageIDs.Add(message.ID, messageClass);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Diagnostics.LogError("Exception caught: {0}", new object[] { e.Message });
            }
        }

        public void RegisterMessageClass<T>() where T : Message
        {
            RegisterMessageClass(typeof(T));
        }

        /// <summary>
        /// Removes whatever class is registered under this class's ID, even a different class; if
        /// the ID has no entry, nothing changes.
        /// </summary>
        public void UnregisterMessageClass(Type messageClass)
        {
            if (messageClass == null)
            {
                throw new ArgumentNullException();
            }

            Message message = Activator.CreateInstance(messageClass) as Message;
            if (message != null)
            {
                this.registeredMessageClassesByMessageIDs.Remove(message.ID);
            }
        }

        public void UnregisterMessageClass<T>() where T : Message
        {
            UnregisterMessageClass(typeof(T));
        }

        /// <summary>
        /// Runs on Unity's fixed timestep; until BindServices sets SteamNetworking, no packets are
        /// read.
        /// </summary>
        protected virtual void FixedUpdate()
        {
            if (this.SteamNetworking != null)
            {
                ReceiveMessages();
            }
        }
        
        /// <summary>
        /// Releases the pin so the current buffer can be collected.
        /// </summary>
        protected virtual void OnDestroy()
        {
            this.receiveMessagesBufferHandle.Free();
        }

        private void ReceiveMessages()
        {
            SteamID playerIDFrom;
            // Starts at the buffer length. After each availability check it is treated as the
            // pending packet's size, and after a read as the number of bytes actually written.
            uint bytesWritten = (uint)this.receiveMessagesBuffer.Length;
            // Drains every pending packet on channel 0 in one call, and stops early if a read
            // fails.
            while (this.SteamNetworking.IsP2PPacketAvailable(ref bytesWritten, 0))
            {
                // Grows the buffer to exactly the packet size, for example from 1024 to 1500 bytes
                // for a 1500-byte packet. The old pin is freed first, and the buffer never
                // shrinks.
                if (this.receiveMessagesBuffer.Length < (uint)bytesWritten)
                {
                    this.receiveMessagesBufferHandle.Free();
                    this.receiveMessagesBuffer = new byte[bytesWritten];
                    this.receiveMessagesBufferHandle = GCHandle.Alloc(this.receiveMessagesBuffer, GCHandleType.Pinned);
                }

                if (!this.SteamNetworking.ReadP2PPacket(ref this.receiveMessagesBufferHandle, (uint)this.receiveMessagesBuffer.Length, out bytesWritten, out playerIDFrom, 0))
                {
                    break;
                }

                this.ProcessMessage(ref this.receiveMessagesBuffer, bytesWritten, playerIDFrom);
            }
        }

        private void ProcessMessage(ref byte[] bytes, uint length, SteamID steamIDRemote)
        {
            // Two bytes are the minimum needed to hold the message ID; length is not used beyond
            // this check.
            if (length < 2)
            {
                return;
            }

            Message message;
            // A packet whose ID is unregistered raises no event, and neither does any packet when
            // nothing is subscribed.
            if (this.TranslateMessage(ref bytes, out message) && this.MessageReceived != null)
            {
                this.MessageReceived(this, new SteamNetworkingMessageReceivedEventArgs(message, steamIDRemote));
            }
        }

        private bool TranslateMessage(ref byte[] bytes, out Message message)
        {
            // The ID is a 16-bit big-endian value in the first two bytes, so bytes 0x01 0x02 give
            // 258 on any host. It widens to int for the lookup.
            short messageID = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(bytes, 0));

            Type messageClass;
            if (this.registeredMessageClassesByMessageIDs.TryGetValue(messageID, out messageClass))
            {
                // Creates a fresh instance for each packet; Unpack receives the buffer from offset
                // 0, so the ID bytes are included.
                message = Activator.CreateInstance(messageClass) as Message;
                if (message != null)
                {
                    message.Unpack(bytes);
                    return true;
                }
            }

            message = null;
            return false;
        }
    }
}
