/*
 * Base network message with a 16-bit ID. Pack and Unpack wrap a byte array in a stream writer or
 * reader and call the protected virtual overloads, which subclasses override to add their own
 * fields.
 */
using System.IO;

namespace Cyrotor.Unity.Messaging
{
    public class Message : IMessage
    {
        #region Constructor

        public Message(short id)
        {
            this.ID = id;
        }
        internal Message()
        {
        }

        #endregion Constructor

        public short ID
        {
            get;
            private set;
        }

        /// <summary>
        /// Builds a T and fills it from buffer. Any exception from Unpack is caught, so the caller
        /// gets the instance in whatever state reading left it, possibly with only some fields set.
        /// </summary>
        public static T TranslateMessage<T>(ref byte[] buffer) where T : Message, new()
        {
            T t = new T();
            try
            {
                t.Unpack(buffer);
            }
            catch
            { }
            return t;
        }

        public byte[] Pack()
        {
            MemoryStream memoryStream = new MemoryStream();
            using (Messaging.BinaryWriter writer = new Messaging.BinaryWriter(memoryStream))
            {
                this.Pack(writer);
            }
            // Disposing the writer closes the stream, but MemoryStream.ToArray still returns the
            // written bytes after close.
            return memoryStream.ToArray();
        }
        public void Unpack(byte[] bytes)
        {
            MemoryStream memoryStream = new MemoryStream(bytes);
            using (BinaryReader reader = new BinaryReader(memoryStream))
            {
                this.Unpack(reader);
            }
        }

        #region Virtuals

        protected virtual void Pack(Messaging.BinaryWriter writer)
        {
            writer.Write(this.ID);
        }
        protected virtual void Unpack(BinaryReader reader)
        {
            this.ID = reader.ReadInt16();
        }

        #endregion Virtuals
    }
}
