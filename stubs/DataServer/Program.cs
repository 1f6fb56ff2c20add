// Stand-in for the market-data server that ClientWrapper connects to, which can't be had here.
// It listens on 127.0.0.1 only, serves several clients at once and speaks the protocol through the
// library's own DS_* classes, answering from the data file given on its command line.
// Usage: mono DataServer.exe PORT [DATAFILE]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DataServer
{
    public class Server
    {
        private readonly TcpListener _listener;
        private readonly List<Session> _sessions = new List<Session>();
        internal readonly MarketData Data;

        public Server(int port, string dataFile)
        {
            Data = new MarketData(dataFile);
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        }

        /// <summary>
        /// The server's licence term for virtual machines, sent after the key exchange when set;
        /// left unset nothing is sent.
        /// </summary>
        public bool? AllowVMRunning { get; set; }

        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        public void Start()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops listening and drops every client.
        /// </summary>
        public void Stop()
        {
            _listener.Stop();
            lock (_sessions)
            {
                _sessions.ForEach(x => x.Close());
                _sessions.Clear();
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var session = new Session(this, _listener.AcceptTcpClient());
                    lock (_sessions)
                        _sessions.Add(session);
                    new Thread(session.Run) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        public static void Main(string[] args)
        {
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "market.csv");
            var server = new Server(int.Parse(args[0]), dataFile);
            server.Start();
            Console.WriteLine("Listening on 127.0.0.1:{0}, data from {1}", server.Port, dataFile);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
