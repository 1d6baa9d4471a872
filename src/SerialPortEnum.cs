using System.Collections;
using Microsoft.Win32;

namespace MELTAZA.PETS.OBDeviceRemoting.OBCommPort
{
    /// <summary>
    /// A serial port: its short and its friendly name.
    /// </summary>
    public class SerInfo
    {
        /// <summary>
        /// the short name, e.g. "COM5"
        /// </summary>
        public string strPortName;
        /// <summary>
        /// the friendly name, e.g. "EvvoDor USB Bluetooth Adapter (COM5)"
        /// </summary>
        public string strFriendlyName;
    }

    /// <summary>
    /// Lists the serial ports as Windows records them in the registry: every device instance under
    /// HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum (enumerator\device\instance) whose
    /// "Device Parameters" key has a PortName value.
    /// </summary>
    public class SerialPortEnum
    {
        private ArrayList deviceInfos = new ArrayList();
        private bool emergencyMode = false;

        /// <summary>
        /// reads the serial ports from the registry
        /// </summary>
        public SerialPortEnum()
        {
            RegistryKey enumKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum");
            if (enumKey == null)
            {
                return;
            }
            foreach (string enumerator in enumKey.GetSubKeyNames())
            {
                RegistryKey enumeratorKey = enumKey.OpenSubKey(enumerator);
                foreach (string device in enumeratorKey.GetSubKeyNames())
                {
                    RegistryKey deviceKey = enumeratorKey.OpenSubKey(device);
                    foreach (string instance in deviceKey.GetSubKeyNames())
                    {
                        RegistryKey instanceKey = deviceKey.OpenSubKey(instance);
                        RegistryKey parameters = instanceKey.OpenSubKey("Device Parameters");
                        if (parameters == null || parameters.GetValue("PortName") == null)
                        {
                            continue;
                        }
                        SerInfo info = new SerInfo();
                        info.strPortName = parameters.GetValue("PortName").ToString();
                        info.strFriendlyName = instanceKey.GetValue("FriendlyName", info.strPortName).ToString();
                        if (info.strPortName.StartsWith("$ServPortCOM"))
                        {
                            emergencyMode = true;
                        }
                        deviceInfos.Add(info);
                    }
                }
            }
        }
        /// <summary>
        /// the number of serial ports
        /// </summary>
        public int Count
        {
            get { return deviceInfos.Count; }
        }
        /// <summary>
        /// the serial ports, as SerInfo
        /// </summary>
        public ArrayList DeviceInfos
        {
            get { return deviceInfos; }
        }
        /// <summary>
        /// true if a port's name starts with $ServPortCOM
        /// </summary>
        public bool EmergencyMode
        {
            get { return emergencyMode; }
        }
    }
}
