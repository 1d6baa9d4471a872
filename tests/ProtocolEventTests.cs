/*
 * Tests that ProtocolErrorStat's Error event reports a running count of OnError calls. It also
 * tests that StdDumpProtocolEvent keeps its own copy of the first Length bytes, unaffected by
 * later changes to the caller's array.
 */
using MELTAZA.PETS.OBDeviceRemoting;
using MELTAZA.Vienna.OBComLib;
using Xunit;

namespace OBComLib.Tests
{
    public class ProtocolEventTests
    {
        [Fact]
        public void ErrorStatReportsTheRunningTotal()
        {
            ProtocolErrorStat stat = new ProtocolErrorStat();
            System.Collections.ArrayList totals = new System.Collections.ArrayList();
            stat.Error += delegate(object sender, ProtocolErrorEventArgs e) { totals.Add(e.TotalCnt); };
            stat.OnError(this, System.EventArgs.Empty);
            stat.OnError(this, System.EventArgs.Empty);
            Assert.Equal(new object[] { 1, 2 }, totals.ToArray());
        }

        [Fact]
        public void DumpEventKeepsItsOwnCopyOfLengthBytes()
        {
            byte[] bytes = new byte[] { 1, 2, 3, 4 };
            StdDumpProtocolEvent ev = new StdDumpProtocolEvent(new Channel(), new Protocol(), new BufferProtocolItem(bytes, 3));
            bytes[0] = 9;
            Assert.Equal(new byte[] { 1, 2, 3 }, ev.Data);
            // The fourth constructor argument is expected to come back as Cmd.
            Assert.Equal(7, new StdDumpProtocolEvent(new Channel(), new Protocol(), new BufferProtocolItem(bytes, 3), 7).Cmd);
        }
    }
}
