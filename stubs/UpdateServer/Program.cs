// Stand-in for the vendor's update server, which cannot be had here. It serves the files under a
// folder on 127.0.0.1, so that Remover.DoWebUpdate can fetch Globals.UPDATE_URL through a proxy
// set with the http_proxy environment variable.
// Usage: mono UpdateServer.exe PORT FOLDER
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Velbevan.Utilities.ManualRemover.Stubs
{
    class Program
    {
        static void Main(string[] Args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(Args[0]));
            listener.Start();
            Console.WriteLine("Serving " + Args[1] + " on 127.0.0.1:" + Args[0]);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        Answer(client.GetStream(), Args[1]);
                    }
                    catch (IOException e)
                    {
                        Console.WriteLine("Error: " + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Reads one request and answers a GET with the file at the URL's path under Folder, or
        /// 404. The request line may hold a path or, as a client behind a proxy sends it, a full URL.
        /// </summary>
        static void Answer(NetworkStream Stream, string Folder)
        {
            StreamReader reader = new StreamReader(Stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? string.Empty).Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }

            string status = "404 Not Found";
            byte[] content = new byte[0];
            if (request.Length == 3 && request[0] == "GET")
            {
                Uri url = new Uri(new Uri("http://localhost/"), request[1]);
                string fileName = Path.Combine(Folder, Uri.UnescapeDataString(url.AbsolutePath).TrimStart('/'));
                if (File.Exists(fileName))
                {
                    status = "200 OK";
                    content = File.ReadAllBytes(fileName);
                }
            }
            Console.WriteLine(string.Join(" ", request) + " -> " + status);

            byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/plain\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
            Stream.Write(header, 0, header.Length);
            Stream.Write(content, 0, content.Length);
        }
    }
}
