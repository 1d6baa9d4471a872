namespace MELTAZA.Vienna.OBComLib
{
    /// <summary>
    /// How the link finds the port of the device.
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// the port is named in PortSettings.PortName
        /// </summary>
        Manual = 0,
        /// <summary>
        /// the port of the bluetooth dongle is looked for
        /// </summary>
        AutoBluetooth
    }

    /// <summary>
    /// The settings of the link's serial port.
    /// </summary>
    public class PortSettings
    {
        /// <summary>
        /// the connection type, a ConnectionType value; 0 is Manual
        /// </summary>
        public int ConnectionType = 0;
        /// <summary>
        /// the COM port that OBComModul.Open() opens
        /// </summary>
        public string PortName = "COM1";
    }
}
