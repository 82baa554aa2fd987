/*
 * Routes Message objects between peers identified by SteamID and holds incoming ones in a first-in
 * first-out queue. A peer registered with Connect receives messages in-process through a
 * MessagePipe, whose callback enqueues into the box that created the pipe. Any other peer gets
 * them through SteamNetworkingProxy.SendP2PMessage when a proxy is set. Messages also enter the
 * queue through PushMessage, and TryReceiveMessage takes them out one at a time.
 */
using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Steam;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyrotor.Unity.Messaging
{
    public class MessageBox : IDisposable
    {
        private bool disposed;
        private Dictionary<ulong, MessagePipe> pipes = new Dictionary<ulong, MessagePipe>();
        /// <summary>
        /// Each entry pairs a message with the SteamID it is attributed to: the sender's user id
        /// for pipe deliveries, or the id given to PushMessage.
        /// </summary>
        private Queue<KeyValuePair<Message, SteamID>> queue = new Queue<KeyValuePair<Message, SteamID>>();

        #region Constructor/Destructor

        public MessageBox(SteamNetworkingProxy steamNetworkingProxy)
        {
            // Stays SteamID.Zero when Steam is not running, and that zero id is then what pipe
            // receivers see as the sender.
            this.SteamIDUser = SteamID.Zero;
            if (SteamAPI.IsSteamRunning)
            {
                this.SteamIDUser = SteamAPI.SteamUser.SteamID;
            }
            this.SteamNetworkingProxy = steamNetworkingProxy;
            this.SteamNetworkingSendMode = Interop.Steamworks.SteamNetworking.EP2PSend.k_EP2PSendReliableWithBuffering;
        }
        ~MessageBox()
        {
            this.Dispose(false);
        }

        #endregion Constructor/Destructor

        /// <summary>
        /// Each get returns a new pipe bound to this box's queue; hand it to another box's Connect
        /// so that box's sends to this peer arrive here.
        /// </summary>
        public MessagePipe MessagePipe
        {
            get
            {
                return new MessagePipe(new MessagePipe.SendMessageCallback(this.MessagePipe_SendMessageCallback));
            }
        }
        public SteamNetworking.EP2PSend SteamNetworkingSendMode
        {
            get;
            set;
        }
        private SteamID SteamIDUser
        {
            get;
            set;
        }
        private SteamNetworkingProxy SteamNetworkingProxy
        {
            get;
            set;
        }

        public void Clear()
        {
            this.queue.Clear();
        }
        /// <summary>
        /// Any earlier pipe for the same peer is dropped first, so Connect replaces rather than
        /// duplicates. Passing null just disconnects the peer, which is then sent to over Steam.
        /// </summary>
        public void Connect(SteamID steamIDRemote, MessagePipe messagePipe)
        {
            this.pipes.Remove((ulong)steamIDRemote);
            if (messagePipe != null)
            {
                this.pipes.Add((ulong)steamIDRemote, messagePipe);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        public void PushMessage(ref Message message, SteamID steamIDRemote)
        {
            this.queue.Enqueue(new KeyValuePair<Message, SteamID>(message, steamIDRemote));
        }
        /// <summary>
        /// A null array throws, and a peer with neither a pipe nor a proxy is skipped without
        /// error.
        /// </summary>
        public void SendMessage(ref Message message, params SteamID[] steamIDRemotes)
        {
            if (steamIDRemotes == null)
            {
                throw new ArgumentNullException();
            }
            MessagePipe messagePipe = null;
            for (int i = 0; i < steamIDRemotes.Length; i++)
            {
                SteamID remote = steamIDRemotes[i];
                if (this.pipes.TryGetValue((ulong)remote, out messagePipe))
                {
                    messagePipe.SendMessage(ref message, this.SteamIDUser);
                    continue;
                }
                if (this.SteamNetworkingProxy != null)
                {
                    this.SteamNetworkingProxy.SendP2PMessage(remote, message, this.SteamNetworkingSendMode);
                }
            }
        }
        public bool TryReceiveMessage(out IMessage message, out SteamID steamIDRemote)
        {
            if (this.queue.Count > 0)
            {
                KeyValuePair<Message, SteamID> keyValuePair = this.queue.Dequeue();
                message = keyValuePair.Key;
                steamIDRemote = keyValuePair.Value;
                return true;
            }
            message = null;
            steamIDRemote = SteamID.Zero;
            return false;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.SteamIDUser = SteamID.Zero;
                this.pipes.Clear();
                this.queue.Clear();
                this.disposed = true;
            }
        }

        private void MessagePipe_SendMessageCallback(ref Message message, Cyrotor.Interop.Steamworks.SteamID steamIDRemote)
        {
            // The stored id is the sending box's user id, as passed by its SendMessage.
            this.queue.Enqueue(new KeyValuePair<Message, Cyrotor.Interop.Steamworks.SteamID>(message, steamIDRemote));
        }
    }
}
