/*
 * Tests OBComModul with OBProductInterface over a loopback TCP pair, where the test itself writes
 * raw frames as the device would. Each test builds interfaces on chosen channels and writes
 * frames. It then checks what SendCmdSync returns, what reaches the device, or what is left in
 * RX_ChannelQueue.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using MELTAZA.Vienna.OBComLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OBComLib.Tests
{
    /// <summary>
    /// Opens an OBComModul on a loopback socket whose other end the test plays as the device.
    /// </summary>
    public class LinkTests : System.IDisposable
    {
        class TestInterface : OBProductInterface
        {
            public TestInterface(OBComModul com, byte channel) : base(com)
            {
                AddRXChannel(channel);
            }
        }

        private OBComModul com = new OBComModul();
        private TcpClient pcEnd;
        private TcpClient deviceEnd;
        private NetworkStream device;

        /// <summary>
        /// Connect returns before AcceptTcpClient runs because the listener queues the connection,
        /// so one thread can set up both ends.
        /// </summary>
        public LinkTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            pcEnd = new TcpClient();
            pcEnd.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            deviceEnd = listener.AcceptTcpClient();
            listener.Stop();
            device = deviceEnd.GetStream();
            com.Open(pcEnd.GetStream());
        }

        public void Dispose()
        {
            // Closing com closes the pcEnd stream, which ends the reading thread's loop; deviceEnd
            // is closed here separately.
            com.Close();
            deviceEnd.Close();
        }

        private void Reply(params byte[] frame)
        {
            device.Write(frame, 0, frame.Length);
        }

        [Fact]
        public void SendCmdSyncReturnsTheReplyOnItsChannel()
        {
            TestInterface iface = new TestInterface(com, 1);
            // The reply is written before the command goes out; its data 1,0x22,0x33 carries
            // channel 1 as its first byte.
            Reply(0, 3, 1, 0x22, 0x33);
            Assert.Equal(new byte[] { 1, 0x22, 0x33 }, iface.SendCmdSync(new byte[] { 1, 0x10, 0x11 }, 2000));
            byte[] sent = new byte[5];
            // The device end reads the standard frame that SendCmd wrote: type 0, length 3, then
            // the three command bytes.
            Assert.Equal(5, device.Read(sent, 0, 5));
            Assert.Equal(new byte[] { 0, 3, 1, 0x10, 0x11 }, sent);
        }

        [Fact]
        public void ReplyOnAnotherChannelTimesOut()
        {
            TestInterface iface = new TestInterface(com, 1);
            // The data 5,0x44 is on channel 5, which iface does not accept, so the 300 ms call
            // runs out.
            Reply(0, 2, 5, 0x44);
            OBInterfaceException e = Assert.Throws<OBInterfaceException>(delegate { iface.SendCmdSync(new byte[] { 1 }, 300); });
            Assert.StartsWith("Timeout during Command", e.msg);
        }

        [Fact]
        public void DumpRepliesAreQueuedAsChannel100()
        {
            TestInterface dumps = new TestInterface(com, 100);
            TestInterface other = new TestInterface(com, 1);
            // Two frames arrive in one write: type 1 with length 3 and data 7,8,9, then type 2
            // with length 2 and data 5,6. The test expects each dump to be queued with its first
            // byte replaced by 100, giving 100,8,9 and then 100,6, with nothing queued on channel
            // 1.
            Reply(1, 3, 7, 8, 9, 2, 2, 5, 6);
            Assert.Equal(new byte[] { 100, 8, 9 }, dumps.SendCmdSync(new byte[] { 1 }, 2000));
            Assert.Equal(new byte[] { 100, 6 }, dumps.SendCmdSync(new byte[] { 1 }, 2000));
            Assert.Empty(other.RX_ChannelQueue);
        }

        [Fact]
        public void AllChannelsAreAddedAndRemovedWith0xFF()
        {
            TestInterface iface = new TestInterface(com, 1);
            // Adding 0xFF lets data on channel 9 through; removing 0xFF later also drops channel
            // 1, as the timeout below shows.
            iface.AddRXChannel(0xFF);
            Reply(0, 2, 9, 0x55);
            Assert.Equal(new byte[] { 9, 0x55 }, iface.SendCmdSync(new byte[] { 1 }, 2000));
            iface.RemoveRXChannel(0xFF);
            Reply(0, 2, 1, 0x66);
            Assert.Throws<OBInterfaceException>(delegate { iface.SendCmdSync(new byte[] { 1 }, 300); });
        }

        [Fact]
        public void DisposedInterfaceQueuesNothing()
        {
            TestInterface live = new TestInterface(com, 1);
            TestInterface disposed = new TestInterface(com, 1);
            // A disposed interface is expected to take no replies, while another interface on the
            // same channel still gets them.
            disposed.Dispose();
            Reply(0, 2, 1, 0x77);
            Assert.Equal(new byte[] { 1, 0x77 }, live.SendCmdSync(new byte[] { 1 }, 2000));
            Assert.Empty(disposed.RX_ChannelQueue);
        }

        [Fact]
        public void FrameInTwoPiecesArrivesWhole()
        {
            TestInterface iface = new TestInterface(com, 1);
            // Only 3 of the 5 bytes arrive: the length byte announces 3 data bytes but only 1 is
            // there, so rxTimer_Tick keeps them in received and raises no frame until the rest is
            // written.
            Reply(0, 3, 1);
            Assert.Throws<OBInterfaceException>(delegate { iface.SendCmdSync(new byte[] { 1 }, 300); });
            Reply(0x12, 0x13);
            Assert.Equal(new byte[] { 1, 0x12, 0x13 }, iface.SendCmdSync(new byte[] { 1 }, 2000));
        }
    }
}
