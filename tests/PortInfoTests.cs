/*
 * Tests PortInfo against ports written under a test enumerator key in the
 * enumerator\device\instance shape that SerialPortEnum walks. Each instance key gets a
 * FriendlyName, and its Device Parameters subkey gets a PortName. The key is deleted before and
 * after each test, so entries left by an earlier run are not counted. Writing under HKLM needs
 * rights to that hive.
 */
using System;
using System.IO;
using MELTAZA.Vienna.OBComLib;
using Microsoft.Win32;
using Xunit;

namespace OBComLib.Tests
{
    /// <summary>
    /// Registers ports under a test enumerator key of HKLM\SYSTEM\CurrentControlSet\Enum and
    /// deletes them afterwards.
    /// </summary>
    public class PortInfoTests : IDisposable
    {
        private const string TestKey = @"SYSTEM\CurrentControlSet\Enum\OBComLibTest";
        private OBComModul com = new OBComModul();

        public PortInfoTests()
        {
            // With false, a missing key raises no exception.
            Registry.LocalMachine.DeleteSubKeyTree(TestKey, false);
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(TestKey, false);
        }

        private void AddPort(string portName, string friendlyName)
        {
            // The path is TestKey\Port\portName, so Port is the device level and the port name is
            // the instance.
            RegistryKey instance = Registry.LocalMachine.CreateSubKey(TestKey + @"\Port\" + portName);
            instance.SetValue("FriendlyName", friendlyName);
            instance.CreateSubKey("Device Parameters").SetValue("PortName", portName);
        }

        [Fact]
        public void OneAdapterIsPickedInAutoBluetoothModeOnly()
        {
            AddPort("COM3", "USB Serial Port (COM3)");
            AddPort("COM12", "EvvoDor USB Bluetooth Adapter (COM12)");
            com.PortSettings.ConnectionType = (int)ConnectionType.AutoBluetooth;
            PortInfo info = new PortInfo(com);
            // The test expects 1 here: two ports are registered, but only one is an adapter.
            Assert.Equal(1, info.Update());
            Assert.Equal("COM12", info.AutoBluetoothPortShortName);
            Assert.Equal("EvvoDor USB Bluetooth Adapter (COM12)", info.AutoBluetoothPortFriendlyName);
            // Given two registered ports with only one adapter, the test expects this to be true.
            Assert.True(info.AutoUsbLwlConnectionPossible);
            Assert.Contains("COM3", info.AvailablePortsShortNames);
            Assert.Contains("USB Serial Port (COM3)", info.AvailablePortsFriendlyNames);
            Assert.True(info.IsObBtAdapterPort("COM12"));
            Assert.False(info.IsObBtAdapterPort("COM3"));
            Assert.False(info.IsObBtAdapterPort("COM1"));

            // After switching to Manual, the same PortInfo is updated again; the count stays 1,
            // but no auto Bluetooth connection is offered.
            com.PortSettings.ConnectionType = (int)ConnectionType.Manual;
            Assert.Equal(1, info.Update());
            Assert.False(info.AutoBluetoothConnectionPossible);
        }

        [Fact]
        public void TwoAdaptersThatCannotBeOpenedGiveNoDonglePort()
        {
            // These ports exist only in the registry and cannot be opened. With two candidates,
            // the test expects BluetoothDonglePort to stay null.
            AddPort("COM98", "EvvoDor USB Bluetooth Adapter (COM98)");
            AddPort("COM99", "EvvoDor USB Bluetooth Adapter (COM99)");
            com.PortSettings.ConnectionType = (int)ConnectionType.AutoBluetooth;
            PortInfo info = new PortInfo(com);
            Assert.Equal(2, info.Update());
            Assert.Null(info.BluetoothDonglePort);
        }

        [Fact]
        public void ServicePortSetsAndLogsEmergencyMode()
        {
            string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OBComLib.log");
            // The log is deleted first, so the Contains check sees only what this Update wrote.
            File.Delete(logPath);
            // A port name starting with $ServPortCOM sets EmergencyMode in SerialPortEnum, even
            // though ConnectionType is left at Manual.
            AddPort("$ServPortCOM7", "Service Port");
            PortInfo info = new PortInfo(com);
            info.Update();
            Assert.True(info.EmergencyMode);
            Assert.Contains("emergency mode = true!!!", File.ReadAllText(logPath));
        }
    }
}
