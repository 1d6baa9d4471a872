using System;

namespace MELTAZA.PETS.OBDeviceRemoting
{
    /// <summary>
    /// A channel of the device link.
    /// </summary>
    public class Channel
    {
    }

    /// <summary>
    /// A protocol of the device link.
    /// </summary>
    public class Protocol
    {
    }

    /// <summary>
    /// A buffer of protocol bytes, of which the first Length are used.
    /// </summary>
    public class BufferProtocolItem
    {
        private byte[] bytes;
        private int length;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="bytes">the buffer</param>
        /// <param name="length">how many bytes of the buffer are used</param>
        public BufferProtocolItem(byte[] bytes, int length)
        {
            this.bytes = bytes;
            this.length = length;
        }
        /// <summary>
        /// the buffer
        /// </summary>
        public byte[] Bytes
        {
            get { return bytes; }
        }
        /// <summary>
        /// how many bytes of the buffer are used
        /// </summary>
        public int Length
        {
            get { return length; }
        }
    }

    /// <summary>
    /// Base of all protocol events: the channel, the protocol and the buffer it came with.
    /// </summary>
    public class ProtocolEvent : EventArgs
    {
        private Channel channel;
        private Protocol protocol;
        private BufferProtocolItem buffer;

        /// <summary>
        /// constructor
        /// </summary>
        public ProtocolEvent(Channel channel, Protocol protocol, BufferProtocolItem buffer)
        {
            this.channel = channel;
            this.protocol = protocol;
            this.buffer = buffer;
        }
        /// <summary>
        /// the channel of the event
        /// </summary>
        public Channel Channel
        {
            get { return channel; }
        }
        /// <summary>
        /// the protocol of the event
        /// </summary>
        public Protocol Protocol
        {
            get { return protocol; }
        }
        /// <summary>
        /// the buffer of the event
        /// </summary>
        public BufferProtocolItem Buffer
        {
            get { return buffer; }
        }
    }
}
