/*
 * Lists the registered serial ports and the Bluetooth dongle port through PortInfo, then opens the
 * OBComModul on an EchoDevice socket whose far end sends every frame back, so each command returns
 * as its own reply. A command on channel 5, which the interface does not accept, ends in an
 * OBInterfaceException.
 */
using System;
using MELTAZA.Vienna.OBComLib;
using MELTAZA.Vienna.OBComLib.Stubs;

namespace OBComLibExample
{
    /// <summary>
    /// Lists the serial ports, then sends commands to the device stand-in and prints the replies.
    /// </summary>
    class Program
    {
        class EchoInterface : OBProductInterface
        {
            public EchoInterface(OBComModul com) : base(com)
            {
                AddRXChannel(1);
            }
        }

        static int Main()
        {
            OBComModul com = new OBComModul();
            com.PortSettings.ConnectionType = (int)ConnectionType.AutoBluetooth;
            PortInfo info = new PortInfo(com);
            Console.WriteLine("Bluetooth adapters: " + info.Update());
            string[] shortNames = info.AvailablePortsShortNames;
            string[] friendlyNames = info.AvailablePortsFriendlyNames;
            // Both name arrays are read with one index, so they are taken to be of equal length.
            for (int i = 0; i < shortNames.Length; i++)
            {
                Console.WriteLine("Port " + shortNames[i] + ": " + friendlyNames[i]);
            }
            if (info.AutoBluetoothConnectionPossible)
            {
                Console.WriteLine("Dongle port: " + info.AutoBluetoothPortShortName + " (" + info.AutoBluetoothPortFriendlyName + ")");
            }
            else
            {
                Console.WriteLine("Dongle port: none");
            }

            // Open(Stream) starts reading without a serial port, so Close later has only the
            // socket stream to close.
            com.Open(new EchoDevice().Connect());
            EchoInterface device = new EchoInterface(com);
            // The frame 0,3,1,0x10,0x20 comes back, and its data 1,0x10,0x20 is taken on channel
            // 1, so this prints 01-10-20.
            Console.WriteLine("Reply: " + BitConverter.ToString(device.SendCmdSync(new byte[] { 1, 0x10, 0x20 }, 2000)));
            Console.WriteLine("Reply: " + BitConverter.ToString(device.SendCmdSync(new byte[] { 1, 0x30, 0x40, 0x50 }, 2000)));
            try
            {
                device.actual_command = "05-60";
                // The echoed data starts with 5, so no reply is accepted and the call throws once
                // 200 ms pass.
                device.SendCmdSync(new byte[] { 5, 0x60 }, 200);
            }
            catch (OBInterfaceException e)
            {
                Console.WriteLine(e.msg);
            }
            device.Dispose();
            com.Close();
            return 0;
        }
    }
}
