using MELTAZA.PETS.OBDeviceRemoting.OBCommPort;
using MELTAZA.Vienna.OBComLib.Common;

namespace MELTAZA.Vienna.OBComLib
{
    /// <summary>
    /// Summary description for the PortInfo class
    /// </summary>
    public class PortInfo
    {
        private SerInfo[] serInfo; // array of available ports
        private SerialPortEnum serPortEnum;

        // the port with the EvvoDor Bluetooth USB dongle. this is null on clinician devices.
        private SerInfo bluetoothDonglePort;

        /// <summary>
        /// true if the port name is $ServPortCOM##
        /// </summary>
        private bool emergencyMode;
        
        private int numAdapters;
        private OBComModul com;

        public PortInfo(OBComModul com)
        {
            this.com = com;
        }

        #region public properties

        /// <summary>
        /// returns the port that conects to the bluetooth adapter withe default settings
        /// returns null when no such matching port exists in the system
        /// This could be the case on a clinician PC or in our devloper office.
        /// In flight, a patient PC will always have such a port.
        /// </summary>
        public SerInfo BluetoothDonglePort
        {
            get
            {
                return bluetoothDonglePort;
            }
        }
        /// <summary>
        /// returns true if this computer has a bluetooth port that might be connected to the default bluetooth dongle.
        /// </summary>
        public bool AutoBluetoothConnectionPossible
        {
            get 
            {
                return this.bluetoothDonglePort != null;
            }
        }
        /// <summary>
        /// returns true if this computer has a port that might be connected to a default USB or Lwl device 
        /// </summary>
        public bool AutoUsbLwlConnectionPossible
        {
            get
            {
                bool possible = false;
                foreach (SerInfo info in this.serInfo)
                {
                    // Any port whose friendly name lacks "Bluetooth" counts as a possible USB or
                    // Lwl port.
                    if (info.strFriendlyName.IndexOf("Bluetooth") == -1)
                    {
                        possible = true;
                        break;
                    }
                }
                return possible;
            }
        }
        /// <summary>
        /// returns the detailed description of bluetoothDonglePort or an empty string if bluetoothDonglePort is null
        /// </summary>
        public string AutoBluetoothPortFriendlyName
        {
            get 
            {
                string name = "";
                if (this.bluetoothDonglePort != null)
                    name = this.bluetoothDonglePort.strFriendlyName;
                return name;
            }
        }
        /// <summary>
        /// returns the "COM##" string of bluetoothDonglePort or an empty string if bluetoothDonglePort is null
        /// </summary>
        public string AutoBluetoothPortShortName
        {
            get 
            {
                string name = "";
                if (this.bluetoothDonglePort != null)
                    name = this.bluetoothDonglePort.strPortName;
                return name;
            }
        }
        /// <summary>
        /// returns an array of shortnames ("COM43", ...)
        /// </summary>
        public string[] AvailablePortsShortNames
        {
            get 
            {
                string[] names = new string[serInfo.Length];
                for (int i = 0; i < serInfo.Length; i++)
                {
                    names[i] = serInfo[i].strPortName;
                }
                return names;
            }
        }
        /// <summary>
        /// returns an array of friendly names ("bluetooth port on COM43", ...)
        /// </summary>
        public string[] AvailablePortsFriendlyNames
        {
            get 
            {
                string[] names = new string[serInfo.Length];
                for (int i = 0; i < serInfo.Length; i++)
                {
                    names[i] = serInfo[i].strFriendlyName;
                }
                return names;
            }
        }
        public bool EmergencyMode
        {
            get { return this.emergencyMode; }
        }
        public int NumAdapters
        {
            get { return this.numAdapters; }
        }
        #endregion public properties

        /// <summary>
        /// updates the info about available serial ports 
        /// </summary>
        /// <returns>the number of available bluetooth dongles connected to this pc</returns>
        public int Update()
        {
            serPortEnum = new SerialPortEnum();
            serInfo = new SerInfo[serPortEnum.Count];
            emergencyMode = serPortEnum.EmergencyMode;
            if (this.emergencyMode)
            {
                StdLogFile.LogFile.Log("emergency mode = true!!!");
            }
            
            this.bluetoothDonglePort = null;
            this.numAdapters = 0;
            int i;
            for (i = 0; i < serPortEnum.Count; i++)
            {
                serInfo[i] = (SerInfo)serPortEnum.DeviceInfos[i];
                // Adapters are recognised only by this text inside the friendly name.
                if (serInfo[i].strFriendlyName.IndexOf("EvvoDor USB Bluetooth Adapter") != -1)
                    numAdapters++;
            }

            // A dongle port is picked only in AutoBluetooth mode, and the first one that passes is
            // kept.
            for (i = 0; i < serPortEnum.Count; i++)
            {
                // check if only one bluetooth adapter or .
                if ((ConnectionType)this.com.PortSettings.ConnectionType == ConnectionType.AutoBluetooth &&
                   serInfo[i].strFriendlyName.IndexOf("EvvoDor USB Bluetooth Adapter") != -1 &&
                   bluetoothDonglePort == null) 
                {
                    try
                    {
                        // With one adapter the first match is taken without opening it; with
                        // several, a port that cannot be opened is skipped through the empty catch
                        // and the next one is tried.
                        if (numAdapters > 1)
                        {
                            //id only one bluetooth connection, dont claim port for a scan
                            //id more than one adapter, then try to claim port for a short time
                            System.IO.Ports.SerialPort port = new System.IO.Ports.SerialPort(serInfo[i].strPortName);
                            port.Open();
                            port.ReadExisting();
                            // Holds the port open for one second, so Update can block the calling
                            // thread one second for each adapter tried.
                            System.Threading.Thread.Sleep(1000);
                            port.Close();
                        }
                        // Reached only if the open and close above succeeded or were not
                        // attempted.
                        bluetoothDonglePort = serInfo[i];
                    }
                    catch { }
                }
            }
            return numAdapters;
        }
		
		/// <summary>
		/// returns true if the port with this short name ("COM12") is an OB Bluetooth adapter
		/// </summary>
		public bool IsObBtAdapterPort(string portShortName)
		{
            bool isObBtAdapterPort = false;
            // Throws if Update has not been called yet, since serInfo is null until then.
            foreach (SerInfo info in this.serInfo)
            {
                if (info.strPortName == portShortName && //found serial port
                    info.strFriendlyName.IndexOf("EvvoDor USB Bluetooth Adapter") != -1) //which is an OB Bluetooth Adapter
                {
                    isObBtAdapterPort = true;
                    break;
                }
            }
            return isObBtAdapterPort;
		}
    }
}
