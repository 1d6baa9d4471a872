// Stand-in for the robot device at the far end of the serial link, which these machines lack:
// a loopback plug on a TCP socket that sends back every byte it receives.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MELTAZA.Vienna.OBComLib.Stubs
{
    /// <summary>
    /// Listens on the loopback address on a free port and echoes one connection until it closes.
    /// </summary>
    public class EchoDevice
    {
        private TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        /// <summary>
        /// starts the device and returns the open stream that links to it
        /// </summary>
        public Stream Connect()
        {
            listener.Start();
            Thread thread = new Thread(new ThreadStart(Echo));
            thread.IsBackground = true;
            thread.Start();
            TcpClient client = new TcpClient();
            client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            return client.GetStream();
        }

        private void Echo()
        {
            TcpClient client = listener.AcceptTcpClient();
            listener.Stop();
            NetworkStream stream = client.GetStream();
            byte[] buffer = new byte[256];
            try
            {
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stream.Write(buffer, 0, count);
                }
            }
            catch (IOException)
            {
            }
            client.Close();
        }
    }
}
