using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Velbevan.Utilities.ManualRemover.Tests
{
    /// <summary>
    /// Answers one HTTP request on 127.0.0.1 with a fixed body, once Release is set, and becomes
    /// the web proxy, as http_proxy makes it for the program.
    /// </summary>
    sealed class LoopbackServer : IDisposable
    {
        private TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private ManualResetEvent _requested = new ManualResetEvent(false);
        private ManualResetEvent _release = new ManualResetEvent(true);

        public LoopbackServer(string Body)
        {
            _listener.Start();
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)_listener.LocalEndpoint).Port);
            Thread Server = new Thread(delegate ()
            {
                try
                {
                    using (TcpClient Client = _listener.AcceptTcpClient())
                    {
                        NetworkStream Stream = Client.GetStream();
                        StreamReader Reader = new StreamReader(Stream);
                        while (Reader.ReadLine() != string.Empty) { }
                        _requested.Set();
                        _release.WaitOne();
                        byte[] Content = Encoding.UTF8.GetBytes(Body);
                        byte[] Header = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + Content.Length + "\r\nConnection: close\r\n\r\n");
                        Stream.Write(Header, 0, Header.Length);
                        Stream.Write(Content, 0, Content.Length);
                    }
                }
                catch (Exception) { }
            });
            Server.IsBackground = true;
            Server.Start();
        }

        /// <summary>
        /// Set when a request has arrived.
        /// </summary>
        public ManualResetEvent Requested
        {
            get { return _requested; }
        }

        /// <summary>
        /// Reset it to hold the answer back until it is set again.
        /// </summary>
        public ManualResetEvent Release
        {
            get { return _release; }
        }

        public void Dispose()
        {
            _release.Set();
            _listener.Stop();
        }
    }
}
