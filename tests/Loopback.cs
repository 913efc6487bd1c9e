/*
 * A minimal HTTP/1.1 server on a free loopback port. A background loop accepts one connection at a
 * time and reads header bytes up to the blank line, then Content-Length bytes of body. It records
 * "METHOD target\nbody" and answers with an empty 200 that closes the connection. Dispose stops
 * the listener and restores the default proxy captured when the server was made.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// The driver keeps its state in statics (the proxy, the config, resRoot, HttpClient.DefaultProxy).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zero.Plugins.Tests
{
    // A loopback HTTP server that answers 200 and keeps each request as "METHOD target\nbody".
    // AsProxy() also makes it the HTTP proxy, so posts to the APM's fixed URL end here.
    sealed class Loopback : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which Url reads back after Start.
        /// </summary>
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Captured at construction, before AsProxy replaces it, so Dispose can put it back.
        /// </summary>
        readonly IWebProxy _previousProxy = HttpClient.DefaultProxy;
        public readonly BlockingCollection<string> Requests = new BlockingCollection<string>();
        public string Url => "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/";

        public Loopback()
        {
            _listener.Start();
            Task.Run(Serve);
        }

        public static Loopback AsProxy()
        {
            Loopback server = new Loopback();
            HttpClient.DefaultProxy = new WebProxy(server.Url);
            return server;
        }

        /// <summary>
        /// Waits up to five seconds and gives null if no request came.
        /// </summary>
        public string Next() => Requests.TryTake(out string request, 5000) ? request : null;

        async Task Serve()
        {
            while (true)
            {
                using TcpClient client = await _listener.AcceptTcpClientAsync();
                NetworkStream stream = client.GetStream();
                string head = "";
                int b;
                // Reads one byte at a time so that no body bytes are consumed past the blank line;
                // each byte becomes one char, which is enough for ASCII headers.
                while (!head.EndsWith("\r\n\r\n") && (b = stream.ReadByte()) >= 0)
                {
                    head += (char)b;
                }
                int length = 0;
                foreach (string line in head.Split("\r\n"))
                {
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    {
                        // 15 is the length of "Content-Length:", and int.Parse accepts the leading
                        // space that follows it.
                        length = int.Parse(line.Substring(15));
                    }
                }
                byte[] body = new byte[length];
                await stream.ReadExactlyAsync(body);
                // Splitting the whole head on spaces gives the method and target as the first two
                // parts, e.g. "POST /report".
                string[] requestLine = head.Split(' ');
                Requests.Add(requestLine[0] + " " + requestLine[1] + "\n" + Encoding.UTF8.GetString(body));
                // Connection: close matches this loop, which serves a single request per
                // connection before disposing it. After Stop the pending accept throws, which ends
                // the loop.
                await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
            }
        }

        public void Dispose()
        {
            HttpClient.DefaultProxy = _previousProxy;
            _listener.Stop();
        }
    }
}
