/*
 * Runs connection scenarios against servers that ServerFixture starts on free local ports, each
 * test with its own Recorder and ClientWrapper. Tests block on Recorder.Wait for named callbacks,
 * and to show that callbacks stopped they count the recorded calls, sleep, and count again. Every
 * test that starts a server stops it at its end.
 */
using System.Threading;
using syraVikClient.Helpers;
using syraVikCOMClient.Result;
using Xunit;

namespace syraVikCOMClient.Tests
{
    /// <summary>
    /// The connection jobs, each with its own client: a failed connect, the reconnect after the
    /// server drops the client, and Disconnect.
    /// </summary>
    public class ConnectionTests
    {
        /// <summary>
        /// Blocks until OnConnectComple is recorded, up to the 120000 timeout, so callers get a
        /// client that has already connected.
        /// </summary>
        private static ClientWrapper Connect(Recorder callbacks, DataServer.Server server)
        {
            var client = new ClientWrapper();
            client.Connect(callbacks, "127.0.0.1", server.Port, false);
            callbacks.Wait("OnConnectComple", timeout: 120000);
            return client;
        }

        [Fact]
        public void ConnectToAClosedPortFails()
        {
            var callbacks = new Recorder();
            var client = new ClientWrapper();

            client.Connect(callbacks, "127.0.0.1", ServerFixture.FreePort(), false);

            // The failure arrives through OnConnectFailed with Success false, and OnConnectComple
            // must not have been raised at all.
            Assert.False(callbacks.Wait("OnConnectFailed").Arg<IOperationResult>(0).Success);
            Assert.Empty(callbacks.Calls("OnConnectComple"));
            client.Disconnect();
        }

        [Fact]
        public void DroppedConnectionReconnectsAndAuthenticatesAgain()
        {
            var callbacks = new Recorder();
            var server = ServerFixture.StartServer(ServerFixture.FreePort());
            // The port is kept so that the restarted server below listens where the client
            // reconnects.
            var port = server.Port;
            var client = Connect(callbacks, server);
            client.Authenticate("KEPT-KEY");
            callbacks.Wait("OnAuthenticateResult");

            // Stopping the server drops the client, which must report OnReconnecting before a
            // server is back.
            server.Stop();
            callbacks.Wait("OnReconnecting");
            server = ServerFixture.StartServer(port);

            // count: 2 waits for the second connect and the second authentication, which the
            // reconnect produces using the key given before.
            callbacks.Wait("OnConnectComple", count: 2);
            callbacks.Wait("OnAuthenticateResult", count: 2);
            client.GetServerInfo();
            callbacks.Wait("OnServerInfoResult");
            client.Disconnect();
            server.Stop();
        }

        [Fact]
        public void DisconnectEndsTheCallbacks()
        {
            var callbacks = new Recorder();
            var server = ServerFixture.StartServer(ServerFixture.FreePort());
            var client = Connect(callbacks, server);
            client.SubscribeRealtime("NSE", "XYZ");
            callbacks.Wait("OnRealtimeResult");

            client.Disconnect();
            // The 300 ms let pushes already in flight arrive before the count is taken.
            Thread.Sleep(300);
            var count = callbacks.Calls("OnRealtimeResult").Count;
            server.Stop();
            // After Disconnect, losing the server must neither start a reconnect nor bring more
            // pushes during this second.
            Thread.Sleep(1000);

            Assert.Equal(count, callbacks.Calls("OnRealtimeResult").Count);
            Assert.Empty(callbacks.Calls("OnReconnecting"));
        }
    

        [Fact]
        public void ConnectingAgainEndsTheOldConnection()
        {
            var callbacks = new Recorder();
            var server = ServerFixture.StartServer(ServerFixture.FreePort());
            var client = Connect(callbacks, server);
            client.SubscribeRealtime("NSE", "XYZ");
            callbacks.Wait("OnRealtimeResult");

            // This is a second Connect on the same client, and the subscription belonged to the
            // old connection, so its pushes must stop.
            client.Connect(callbacks, "127.0.0.1", server.Port, false);
            callbacks.Wait("OnConnectComple", count: 2, timeout: 120000);
            Thread.Sleep(300);
            var count = callbacks.Calls("OnRealtimeResult").Count;
            Thread.Sleep(1000);

            Assert.Equal(count, callbacks.Calls("OnRealtimeResult").Count);
            client.Disconnect();
            server.Stop();
        }

        [Fact]
        public void ServerThatForbidsVirtualMachinesStopsAClientRunningInOne()
        {
            var callbacks = new Recorder();
            var server = ServerFixture.StartServer(ServerFixture.FreePort());
            // The setting is made before connecting, and with it off the server refuses clients
            // that run in a virtual machine.
            server.AllowVMRunning = false;
            var client = Connect(callbacks, server);

            client.GetServerInfo();
            Thread.Sleep(2000);

            // The answer must arrive exactly when VMChecker finds no virtual machine, so the test
            // holds on either kind of host. A fixed sleep is used because on a virtual machine no
            // answer comes to wait for.
            Assert.Equal(!VMChecker.CheckIsVirtual(), callbacks.Calls("OnServerInfoResult").Count == 1);
            client.Disconnect();
            server.Stop();
        }
    }
}
