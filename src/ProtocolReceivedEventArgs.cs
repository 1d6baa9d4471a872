namespace MELTAZA.Vienna.OBComLib
{
    /// <summary>
    /// Handles a command received from the link.
    /// </summary>
    public delegate void ProtocolReceivedEventHandler(object sender, ProtocolReceivedEventArgs e);

    /// <summary>
    /// Called while a product interface proceeds.
    /// </summary>
    public delegate void OBProceedingFunc();

    /// <summary>
    /// A command received from the link.
    /// </summary>
    public class ProtocolReceivedEventArgs : System.EventArgs
    {
        /// <summary>
        /// the received command; the first byte is its channel
        /// </summary>
        public readonly byte[] Data;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="data">the received command</param>
        public ProtocolReceivedEventArgs(byte[] data)
        {
            Data = data;
        }
    }
}
