using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Collections;

using MELTAZA.Vienna.OBComLib.Common;


namespace MELTAZA.Vienna.OBComLib
{
    #region Product Interface Exception
    public class OBInterfaceException : Exception
    {
        public readonly string msg;
        public OBInterfaceException(string pmsg)
            : base(pmsg)
        {
            msg = pmsg;
		}
	}
	#endregion

    /// <summary>
    /// Turns the event-driven link into blocking request and reply calls; replies are queued per
    /// interface by channel and taken one at a time.
    /// </summary>
    public abstract class OBProductInterface : IDisposable
	{
        /// <summary>
        /// communication instance
        /// </summary>
        protected OBComModul com;
        public string actual_command = "";
        private Timer timeout_timer;
        public Queue RX_ChannelQueue;
        public OBProceedingFunc Proceeding;
        /// <summary>
        /// all ob product interface have to receive these channels
        /// </summary>
        protected ArrayList ChannelId;
        /// <summary>
        /// on timeout occured
        /// </summary>
        private bool timeout = false;
        /// <summary>
        /// all ob product interface have to receive these channels
        /// </summary>
        protected bool receiveall;
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="com">the base link</param>
        public OBProductInterface(OBComModul com)
        {
            this.com = com;
            ChannelId = new ArrayList();
            RX_ChannelQueue = new Queue();
            // These subscriptions hold this instance alive from the link until Dispose removes
            // them.
            com.ProtocolReceived += new ProtocolReceivedEventHandler(com_ProtocolReceived);
            com.ElbowDumpProtocolReceived += new ProtocolReceivedEventHandler(com_ElbowDumpProtocolReceived);
            com.HandDumpParotocolReceived += new ProtocolReceivedEventHandler(com_HandDumpParotocolReceived);
        }

        private void com_HandDumpParotocolReceived(object sender, ProtocolReceivedEventArgs e)
        {
            // Overwriting the first byte sets the channel of dump replies to 100, so only
            // interfaces that listen on 100 or on all channels queue them.
            e.Data[0] = 100;   // never change it compare with MC gui behaviours
            OnRxOBCmd(e.Data);
        }

        private void com_ElbowDumpProtocolReceived(object sender, ProtocolReceivedEventArgs e)
        {
            e.Data[0] = 100; 
            OnRxOBCmd(e.Data);
        }

        private void com_ProtocolReceived(object sender, ProtocolReceivedEventArgs e)
        {
            OnRxOBCmd(e.Data);
        }

        /// <summary>
        /// Returns the OB communication instance
        /// </summary>
        public OBComModul Com
        {
            get { return com; }
        }
        /// <summary>
        /// default constructor
        /// </summary>
		public OBProductInterface()
		{
            ChannelId = new ArrayList();
		}
        /// <summary>
        /// Adds a RX channel.
        /// </summary>
        /// <param name="channel">Recieve Channel</param>
        public void AddRXChannel(byte channel)
        {
            // 0xFF is reserved as "all channels" and is never stored in the list.
            if (channel == 0xFF)
            {
                receiveall = true;
                return;
            }
            ChannelId.Add(channel);
        }
        /// <summary>
        /// remove a RX channel.
        /// </summary>
        /// <param name="channel">Recieve Channel</param>
        public void RemoveRXChannel(byte channel)
        {
            // Removing 0xFF drops every channel, not only the all-channels flag.
            if (channel == 0xFF)
            {
                receiveall = false;
                ChannelId.Clear();
                return;
            }
            ChannelId.Remove(channel);
        }
        /// <summary>
        /// starts a timeout
        /// </summary>
        /// <param name="ms">interval in ms</param>
        public void start_timeout(int ms)
        {
            // Only one timer runs at a time; an earlier one is stopped before a new one starts.
            if (timeout_timer != null)
            {
                stop_timeout();
            }
            timeout = false;
            // A Windows Forms timer fires on the message loop, so it only ticks while CheckTimeOut
            // pumps messages.
            this.timeout_timer = new Timer();
            this.timeout_timer.Tick += new EventHandler(on_timeout);
            timeout_timer.Interval = ms;
            timeout_timer.Start();
        }
        /// <summary>
        /// stops timeout
        /// </summary>
        public void stop_timeout()
        {
            if (timeout_timer != null)
            {
                timeout_timer.Stop();
                timeout_timer.Dispose();
            }
        }
        private void on_timeout(object sender, EventArgs e)
        {
            ((Timer)sender).Stop();
            ((Timer)sender).Dispose();
            timeout = true;
        }
        /// <summary>
        /// checks if timeout occured and if so the command has failed
        /// </summary>
        public virtual void CheckTimeOut()
        {
            // Pumping messages lets both the timer tick and reply events run while the caller
            // waits.
            MyApplication.DoEvents();
            System.Threading.Thread.Sleep(1);
            if (timeout)
            {
                timeout = false;
                // A reply that arrived in the same pass as the timeout still wins, so no exception
                // is thrown then.
                if (RX_ChannelQueue.Count == 0)
                {
                    throw new OBInterfaceException("Timeout during Command " + actual_command);
                }
            }
        }
        /// <summary>
        /// sends a command
        /// </summary>
        /// <param name="data">command</param>
        /// <param name="timeout">timeout in ms</param>
        /// <returns>the answer command</returns>
        public byte[] SendCmdSync(byte[] data, int timeout)
        {
            // Blocks until one queued reply exists or the timeout throws OBInterfaceException; any
            // reply already queued is returned at once, even if it belongs to an earlier command.
            com.SendCmd(data);
            start_timeout(timeout);
            while (RX_ChannelQueue.Count == 0)
            {
                CheckTimeOut();
            }
            stop_timeout();
            return (byte[])RX_ChannelQueue.Dequeue();
        }
        /// <summary>
        /// receive event if an error occurs
        /// </summary>
        /// <param name="error"></param>
        internal void OnError(string error)
        {
        }
        /// <summary>
        /// receive event if tx command is sent
        /// </summary>
        internal void OnTxDone()
        {
        }
        /// <summary>
        /// This callback receives all complete OB commands and filters them to the derived OBINterfaces
        /// </summary>
        /// <param name="b">the complete command</param>
        public virtual void OnRxOBCmd(byte[] b)
		{
            // b must have at least one byte, as the first byte is the channel; an empty array
            // throws here.
            if (receiveall || ChannelId.IndexOf(b[0]) != -1)
            {
                RX_ChannelQueue.Enqueue(b);
            }
        }

        /// <summary>
        /// dispose ob prodcut interface
        /// </summary>
        public void Dispose()
        {
            // The timer may already be disposed by stop_timeout or on_timeout; the extra Dispose
            // call is repeated on the same object.
            if (timeout_timer != null)
            {
                stop_timeout();
                timeout_timer.Dispose();
            }
            com.ProtocolReceived -= new ProtocolReceivedEventHandler(com_ProtocolReceived);
            com.ElbowDumpProtocolReceived -= new ProtocolReceivedEventHandler(com_ElbowDumpProtocolReceived);
            com.HandDumpParotocolReceived -= new ProtocolReceivedEventHandler(com_HandDumpParotocolReceived);
            GC.SuppressFinalize(this);
        }
    }
}
