using MELTAZA.PETS.OBDeviceRemoting;

namespace MELTAZA.Vienna.OBComLib
{
    /// <summary>
    /// here are all standard OB protocol events collected.
    /// the data of the protocol event can be receipt via casting the OBProtocolEvent class to an appropriate derived class.
    /// e.g. casting a OBProtocolEvent to an io protocol event will provide the Data of the protocol event.
    /// </summary>
    public class StandardProtocolEvent: ProtocolEvent
    {
        private int iCmd;
        public StandardProtocolEvent(Channel channel, Protocol protocol, BufferProtocolItem buffer): base(channel, protocol, buffer)
        {
        }
        /// <summary>
        /// The first constructor leaves Cmd at 0.
        /// </summary>
        public StandardProtocolEvent(Channel channel, Protocol protocol, BufferProtocolItem buffer, int iCmd)
            : base(channel, protocol, buffer)
        {
            this.iCmd = iCmd;
        }

        public int Cmd
        {
            get
            {
                return iCmd;
            }
        }
    }

    public class CsErrorProtocolEvent : ProtocolEvent
    {
        public CsErrorProtocolEvent(Channel channel, Protocol protocol, BufferProtocolItem buffer)
            : base (channel, protocol, buffer)
        {
        }
    }
    /// <summary>
    /// Keeps its own copy of the buffer bytes and passes null as the buffer to the base class, so
    /// the base class never sees them.
    /// </summary>
    public class StdDumpProtocolEvent : StandardProtocolEvent
    {
        private byte[] data;
        public StdDumpProtocolEvent(Channel channel, Protocol protocol, BufferProtocolItem buffer)
            : base(channel, protocol, null)
        {
            // Copies exactly buffer.Length bytes from the start of buffer.Bytes; a buffer of
            // length 0 gives an empty array.
            int size = buffer.Length;
            data = new byte[size];
            System.Array.Copy(buffer.Bytes, data, size);
        }
        public StdDumpProtocolEvent(Channel channel, Protocol protocol, BufferProtocolItem buffer, int iCmd)
            : base(channel, protocol, null, iCmd)
        {
            int size = buffer.Length;
            data = new byte[size];
            System.Array.Copy(buffer.Bytes, data, size);
        }
        /// <summary>
        /// the received data
        /// </summary>
        public byte[] Data
        {
            get { return data; }
        }
    }
}
