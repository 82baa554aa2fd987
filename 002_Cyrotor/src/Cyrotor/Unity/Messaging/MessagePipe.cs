/*
 * One-way in-process link that forwards each sent message to a callback, which in MessageBox
 * enqueues it for the receiving box. Disposing drops the callback, after which SendMessage does
 * nothing.
 */
using Cyrotor.Interop.Steamworks;
using System;
namespace Cyrotor.Unity.Messaging
{
    public class MessagePipe : IDisposable
    {
        internal delegate void SendMessageCallback(ref Message message, SteamID steamIDRemote);

        private SendMessageCallback sendMessageCallback;

        private bool disposed;

        #region Constructor/Destructor

        internal MessagePipe(SendMessageCallback sendMessageCallback)
        {
            Diagnostics.Assert(sendMessageCallback != null, "the send message callback is null.");
            this.sendMessageCallback = sendMessageCallback;
        }

        ~MessagePipe()
        {
            this.Dispose(false);
        }

        #endregion Constructor/Destructor
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// The SteamID passed here reaches the callback unchanged; MessageBox passes its own user
        /// id so the receiver knows who sent the message.
        /// </summary>
        public void SendMessage(ref Message message, SteamID steamIDRemote)
        {
            if (this.sendMessageCallback != null)
            {
                this.sendMessageCallback(ref message, steamIDRemote);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.sendMessageCallback = null;
                this.disposed = true;
            }
        }
    }
}
