using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace syraVikCOMClient.Tests
{
    /// <summary>
    /// The stand-in server on a free loopback port, and one ClientWrapper connected to it, shared
    /// by the tests of a class because the key exchange makes connecting slow.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public static readonly string DataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "market.csv");

        public readonly DataServer.Server Server;
        public readonly ClientWrapper Client = new ClientWrapper();
        public readonly Recorder Callbacks = new Recorder();

        public ServerFixture()
        {
            Server = StartServer(FreePort());
            Client.Connect(Callbacks, "127.0.0.1", Server.Port, false);
            Callbacks.Wait("OnConnectComple", timeout: 120000);
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static DataServer.Server StartServer(int port)
        {
            var server = new DataServer.Server(port, DataFile);
            server.Start();
            return server;
        }

        public void Dispose()
        {
            Client.Disconnect();
            Server.Stop();
        }
    }
}
