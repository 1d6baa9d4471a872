using System;
using System.Collections;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace MELTAZA.Vienna.OBComLib
{
    /// <summary>
    /// The base link to the device. Frames on the wire, both ways: one byte naming the protocol
    /// (0 standard, 1 elbow dump, 2 hand dump), one byte with the length N of the data, then the N
    /// data bytes. A background thread reads the link; a timer hands what was read to the thread
    /// that opened it, which raises one event for each complete frame while it pumps messages.
    /// </summary>
    public class OBComModul
    {
        private PortSettings portSettings = new PortSettings();
        private SerialPort port;
        private Stream link;
        private System.Windows.Forms.Timer rxTimer;
        /// <summary>
        /// bytes read by the reading thread and not yet taken as frames
        /// </summary>
        private MemoryStream received = new MemoryStream();

        /// <summary>
        /// a standard frame was received
        /// </summary>
        public event ProtocolReceivedEventHandler ProtocolReceived;
        /// <summary>
        /// an elbow dump frame was received
        /// </summary>
        public event ProtocolReceivedEventHandler ElbowDumpProtocolReceived;
        /// <summary>
        /// a hand dump frame was received
        /// </summary>
        public event ProtocolReceivedEventHandler HandDumpParotocolReceived;

        /// <summary>
        /// the settings of the serial port
        /// </summary>
        public PortSettings PortSettings
        {
            get { return portSettings; }
        }
        /// <summary>
        /// opens the serial port PortSettings.PortName and starts reading it
        /// </summary>
        public void Open()
        {
            port = new SerialPort(portSettings.PortName);
            port.Open();
            Open(port.BaseStream);
        }
        /// <summary>
        /// starts reading an already open link
        /// </summary>
        /// <param name="link">the link to the device</param>
        public void Open(Stream link)
        {
            this.link = link;
            Thread reader = new Thread(new ParameterizedThreadStart(ReadLink));
            reader.IsBackground = true;
            reader.Start(link);
            rxTimer = new System.Windows.Forms.Timer();
            rxTimer.Interval = 10;
            rxTimer.Tick += new EventHandler(rxTimer_Tick);
            rxTimer.Start();
        }
        /// <summary>
        /// stops reading and closes the link
        /// </summary>
        public void Close()
        {
            if (rxTimer != null)
            {
                rxTimer.Stop();
                rxTimer.Dispose();
                rxTimer = null;
            }
            if (link != null)
            {
                link.Close();
                link = null;
            }
            if (port != null)
            {
                port.Close();
                port = null;
            }
        }
        /// <summary>
        /// sends a command as one standard frame
        /// </summary>
        /// <param name="data">command</param>
        public void SendCmd(byte[] data)
        {
            byte[] frame = new byte[data.Length + 2];
            frame[0] = 0;
            frame[1] = (byte)data.Length;
            data.CopyTo(frame, 2);
            link.Write(frame, 0, frame.Length);
            link.Flush();
        }

        private void ReadLink(object state)
        {
            Stream stream = (Stream)state;
            byte[] buffer = new byte[256];
            try
            {
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    lock (received)
                    {
                        received.Write(buffer, 0, count);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void rxTimer_Tick(object sender, EventArgs e)
        {
            // Every complete frame is taken before any event is raised, since a handler that
            // pumps messages may run this again.
            ArrayList frames = new ArrayList();
            lock (received)
            {
                byte[] bytes = received.ToArray();
                int pos = 0;
                while (bytes.Length - pos >= 2 && bytes.Length - pos - 2 >= bytes[pos + 1])
                {
                    byte[] frame = new byte[bytes[pos + 1] + 2];
                    Array.Copy(bytes, pos, frame, 0, frame.Length);
                    frames.Add(frame);
                    pos += frame.Length;
                }
                received.SetLength(0);
                received.Write(bytes, pos, bytes.Length - pos);
            }
            foreach (byte[] frame in frames)
            {
                ProtocolReceivedEventHandler handler = null;
                switch (frame[0])
                {
                    case 0: handler = ProtocolReceived; break;
                    case 1: handler = ElbowDumpProtocolReceived; break;
                    case 2: handler = HandDumpParotocolReceived; break;
                }
                if (handler != null)
                {
                    byte[] data = new byte[frame.Length - 2];
                    Array.Copy(frame, 2, data, 0, data.Length);
                    handler(this, new ProtocolReceivedEventArgs(data));
                }
            }
        }
    }
}
