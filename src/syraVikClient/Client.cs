/*
 * Keeps one encrypted TCP session with the data server and turns its frames into typed events.
 * Request methods put a query on _sendQueue, and Flush writes it under _locker only while both an
 * AES key and a socket exist, so requests wait through connect, key exchange and reconnect. Each
 * connection has its own Receive thread that cuts the byte stream into frames. The AES key frame
 * is handled on that thread at once; every other frame goes, with the key in force when it
 * arrived, to the _events worker, where Dispatch builds the result and raises its event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using syraVik.DataStream;
using syraVikClient.DataStructures;
using syraVikClient.Helpers;

namespace syraVikClient
{
    /// <summary>
    /// Streaming client of the data server. After the TCP connect it sends its RSA public key,
    /// receives the session's AES key and only then sends the queued requests. Every packet read
    /// from the server is turned into its DS class and raised as an event, in arrival order, on
    /// one background worker. An unexpected drop is followed by a reconnect to the same host and
    /// port, a new key exchange and a new authentication with the kept key.
    /// </summary>
    internal class Client
    {
        /// <summary>
        /// The userState is the requestId given to GetHistory for the matching request, or null
        /// when TakeUserState finds no entry for the result's RefState.
        /// </summary>
        public delegate void HistoryResultHandler<T>(object sender, T value, string userState);

        #region Events
        /// <summary>
        /// The four connection events carry no data and go through the _events queue. ConnectComple
        /// follows every key exchange, the first one and each one after a reconnect.
        /// </summary>
        public event EventHandler BeginConnect;
        public event EventHandler ConnectFailed;
        public event EventHandler Reconnecting;
        public event EventHandler ConnectComple;

        /// <summary>
        /// Result events are raised on the _events worker from Dispatch, one frame at a time, so a
        /// handler that blocks delays every later result.
        /// </summary>
        public event EventHandler<DS_AuthenticateResult> AuthenticateResult;
        public event EventHandler<DS_RequestError> RequestErrorResult;
        public event EventHandler<DS_RequestAcceptResult> RequestAcceptResult;

        public event EventHandler<DS_ExchangesResult> ExchangesResult;
        public event EventHandler<DS_InstrumentTypesResult> InstrumentTypesResult;
        public event EventHandler<DS_ProductsResult> ProductsResult;
        public event EventHandler<DS_ExpiryDatesResult> ExpiryDatesResult;
        public event EventHandler<DS_StrikePricesResult> StrikePricesResult;
        /// <summary>
        /// The two history events use HistoryResultHandler, which adds the requestId of the request
        /// being answered.
        /// </summary>
        public event HistoryResultHandler<DS_HistoryOHLCResult> HistoryOHLCResult;
        public event HistoryResultHandler<DS_HistoryTickResult> HistoryTickResult;

        public event EventHandler<DS_InstrumentsResult> InstrumentsResult;
        public event EventHandler<DS_InstrumentsOnSearchResult> InstrumentsOnSearchResult;
        public event EventHandler<DS_LastExchangeMessagesResultItem> LastExchangeMessagesItemResult;
        public event EventHandler<DS_LastMarketMessagesResultItem> LastMarketMessagesItemResult;
        public event EventHandler<DS_LastExchangeMessagesResult> LastExchangeMessagesResult;
        public event EventHandler<DS_LastMarketMessagesResult> LastMarketMessagesResult;
        public event EventHandler<DS_LastQuoteResult> LastQuoteResult;
        public event EventHandler<DS_LastQuoteArrayResult> LastQuoteArrayResult;
        public event EventHandler<DS_LastQuoteOptionChainResult> LastQuoteOptionChainResult;
        public event EventHandler<DS_SnapshotResult> SnapshotResult;
        public event EventHandler<DS_RealtimeResult> RealtimeResult;
        public event EventHandler<DS_RealtimeGreeksResult> RealtimeGreeksResult;
        public event EventHandler<DS_RealtimeSnapshotResult> RealtimeSnapshotResult;
        public event EventHandler<DS_ExchangeSnapshotResult> ExchangeSnapshotResult;
        public event EventHandler<DS_LimitationResult> LimitationResult;
        public event EventHandler<DS_ServerInfoResult> ServerInfoResult;
        public event EventHandler<DS_LastQuoteOptionGreeksResult> LastQuoteOptionGreeksResult;
        public event EventHandler<DS_LastQuoteArrayOptionGreeksResult> LastQuoteArrayOptionGreeksResult;
        public event EventHandler<DS_LastQuoteOptionGreeksChainResult> LastQuoteOptionGreeksChainResult;
        public event EventHandler<DS_LastGainersLosersResult> LastGainersLosersResult;
        public event EventHandler<DS_RealtimeOptionChainResult> RealtimeOptionChainResult;
        public event EventHandler<DS_RealtimeOptionChainGreeksResult> RealtimeOptionChainGreeksResult;
        public event EventHandler<DS_RealtimeGainersLosersResult> RealtimeGainersLosersResult;
        #endregion

        /// <summary>
        /// How long to wait between two reconnect attempts, and between two echoes.
        /// </summary>
        private const int RECONNECT_DELAY = 1000;
        /// <summary>
        /// Used as both the first delay and the period of _echoTimer, so the first echo goes out 15
        /// s after the first key exchange and then every 15 s.
        /// </summary>
        private const int ECHO_PERIOD = 15000;

        /// <summary>
        /// Read only by Append, which writes to Log when this is true.
        /// </summary>
        private readonly bool _logEnabled;
        /// <summary>
        /// Guards _tcpClient, _aesKey and _sendQueue, and serialises every write to the socket, so
        /// that SendRSAKey and Flush never mix their bytes on the stream.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// Requests in send order. The first item may be partly sent; it stays at the head until
        /// all its bytes are out or its send fails.
        /// </summary>
        private readonly List<DataToSend> _sendQueue = new List<DataToSend>();
        /// <summary>
        /// Pending GetHistory requests with their requestIds. This list has its own lock, separate
        /// from _locker, because TakeUserState runs on the _events worker.
        /// </summary>
        private readonly List<UserState> _historyStates = new List<UserState>();
        /// <summary>
        /// Runs the queued actions one after another; event handlers and Dispatch all run here,
        /// never on the Receive thread.
        /// </summary>
        private readonly JobCollector _events = new JobCollector();
        private readonly RSAManager _rsaManager = new RSAManager();

        /// <summary>
        /// Kept after ConnectAsync so that Reconnect can open the same host and port again.
        /// </summary>
        private string _host;
        private int _port;
        private TcpClient _tcpClient;
        /// <summary>
        /// Made once by _rsaManager and kept, so a reconnect sends the same public key again
        /// without generating a new pair.
        /// </summary>
        private RSAManager.RSAKeys _rsaKeys;
        /// <summary>
        /// Null from each Open until the server's AES key frame arrives. While it is null Flush
        /// sends nothing and the echo timer skips its echo.
        /// </summary>
        private byte[] _aesKey;
        /// <summary>
        /// Set by Authenticate and kept, so the key can be sent again on each new session.
        /// </summary>
        private string _authenticationKey;
        /// <summary>
        /// Set by Reconnect and never cleared, so from the first reconnect on, every key exchange
        /// puts the kept authentication first in the queue.
        /// </summary>
        private bool _reconnected;
        /// <summary>
        /// Set by Disconnect. It stops the reconnect loop, keeps Receive from starting a reconnect,
        /// and stops events that are queued but not yet run.
        /// </summary>
        private bool _stopped;
        private Timer _echoTimer;

        public Client(bool logEnabled)
        {
            _logEnabled = logEnabled;
            // Each finished key generation ends in SendRSAKey on the connection that is current at
            // that time.
            _rsaManager.GenerateKeyComplete += RsaManager_GenerateKeyComplete;
        }

        #region Connection
        /// <summary>
        /// Returns at once. ConnectComple follows the key exchange, ConnectFailed a connection
        /// that can't be made.
        /// </summary>
        public void ConnectAsync(string host, int port)
        {
            // These are stored before the thread starts because Open and every later Reconnect
            // read them.
            _host = host;
            _port = port;
            // Cleared so that events are raised and a dropped connection is reconnected again.
            _stopped = false;
            // The delegate is read now, when it is queued, so a handler added after this call
            // won't get this BeginConnect.
            Raise(BeginConnect);
            // The blocking TcpClient.Connect runs on its own thread, so ConnectAsync returns at
            // once.
            new Thread(() =>
            {
                // ConnectFailed is raised only when this first attempt fails. Drops after a
                // successful connect go through Reconnect, which keeps retrying without raising
                // ConnectFailed.
                if (!Open())
                    Raise(ConnectFailed);
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Closes the connection for good: no reconnect follows and no event is raised after it.
        /// </summary>
        public void Disconnect()
        {
            // Set first, so that the Receive loop ending on the closed socket returns without a
            // reconnect and queued events see the flag and do nothing.
            _stopped = true;
            if (_echoTimer != null)
                _echoTimer.Dispose();
            // Close sets _tcpClient to null, which the Receive thread also sees as the end of its
            // own connection.
            Close();
            // Disposed after Close, so no action queued later by this Client is run.
            _events.Dispose();
            Append("DISCONNECT", _host, _port);
        }

        public void Authenticate(string key)
        {
            // Stored before the request is queued, so a drop after this call still authenticates
            // the next session.
            _authenticationKey = key;
            // Like any request, it waits in the queue until the key exchange is done.
            Send(new DS_Authenticate { Password = key });
        }

        private bool Open()
        {
            // A new TcpClient for every attempt; a failed one is not stored, so _tcpClient keeps
            // its old value, which is null after Close.
            var tcpClient = new TcpClient();
            try
            {
                tcpClient.Connect(_host, _port);
            }
            catch (Exception ex)
            {
                Append("CONNECT FAILED", _host, _port, ex.Message);
                return false;
            }

            // The old session's key is cleared along with the socket swap, so Flush can't pack the
            // queue with a key the new connection doesn't share.
            lock (_locker)
            {
                _aesKey = null;
                _tcpClient = tcpClient;
            }
            // The reader starts before the public key goes out, so the server's AES key answer
            // can't arrive with no reader. It gets this tcpClient, which it later compares with
            // _tcpClient to learn if its connection is still current.
            new Thread(() => Receive(tcpClient)) { IsBackground = true }.Start();

            // On the first connect the key pair is generated, and SendRSAKey follows from the
            // GenerateKeyComplete handler; later connects send the kept pair at once.
            if (_rsaKeys == null)
                _rsaManager.GenerateKey();
            else
                SendRSAKey();
            // True means only that TCP connected. The key exchange and ConnectComple happen later.
            return true;
        }

        private void RsaManager_GenerateKeyComplete(object sender, RSAManager.RSAKeys keys)
        {
            // Stored before sending, since OnFrame needs the private key to read the AES key frame
            // that answers this one.
            _rsaKeys = keys;
            SendRSAKey();
        }

        /// <summary>
        /// The public key goes out in clear, ahead of the queue that waits for the AES key.
        /// </summary>
        private void SendRSAKey()
        {
            // The AES key doesn't exist yet, so this query is not put in _sendQueue, which Flush
            // holds back until the key is there.
            var query = new DS_RSAKey { PublicKey = _rsaKeys.PublicKey };
            lock (_locker)
            {
                try
                {
                    // It is packed with a null key, unencrypted.
                    var bytes = query.GetBytes(null);
                    // A failure here, including a null _tcpClient after a Close, is caught and
                    // only logged. The Receive loop then finds the drop.
                    _tcpClient.GetStream().Write(bytes, 0, bytes.Length);
                    Append("OUT", query.RefState);
                }
                catch (Exception ex)
                {
                    Append("SEND FAILED", query.RefState, ex.Message);
                }
            }
        }

        private void Close()
        {
            lock (_locker)
            {
                // Cleared together with the socket, so Flush, which needs both, stops at once.
                _aesKey = null;
                if (_tcpClient != null)
                    _tcpClient.Close();
                _tcpClient = null;
            }
        }

        /// <summary>
        /// Reads frames of [int32 length][MsgID][body] from a buffer, since a read may hold part of
        /// a frame or several frames.
        /// </summary>
        private void Receive(TcpClient tcpClient)
        {
            // Holds the bytes not yet taken as whole frames; it can carry a partial frame from one
            // read to the next.
            var buffer = new byte[0];
            var chunk = new byte[65536];
            try
            {
                var stream = tcpClient.GetStream();
                int read;
                // Read returns 0 when the server closes the connection; the loop then ends and the
                // reconnect check below runs.
                while ((read = stream.Read(chunk, 0, chunk.Length)) > 0)
                {
                    var received = new byte[read];
                    Buffer.BlockCopy(chunk, 0, received, 0, read);
                    // InsertBytes combines the new bytes with the leftover buffer, and the loop
                    // below takes whole frames from the result.
                    buffer = BytesWriter.InsertBytes(received, buffer);

                    // The length is read with BitConverter, so in the machine's byte order.
                    // Example: 10 buffered bytes whose first four give 4 make a 4-byte frame from
                    // bytes 4 to 7, and the 2 bytes after it stay for the next read.
                    while (buffer.Length >= 4 && buffer.Length - 4 >= BitConverter.ToInt32(buffer, 0))
                    {
                        var frame = new byte[BitConverter.ToInt32(buffer, 0)];
                        Buffer.BlockCopy(buffer, 4, frame, 0, frame.Length);
                        var rest = new byte[buffer.Length - 4 - frame.Length];
                        Buffer.BlockCopy(buffer, 4 + frame.Length, rest, 0, rest.Length);
                        buffer = rest;

                        // A frame of length 0 takes up only its 4 length bytes and is dropped
                        // without a message.
                        if (frame.Length > 0)
                            OnFrame(frame);
                    }
                }
            }
            catch (Exception ex)
            {
                Append("RECEIVE FAILED", ex.Message);
            }

            // Disconnect sets _stopped, and a reconnect swaps or clears _tcpClient, so only the
            // reader of the current, unstopped connection starts a reconnect.
            lock (_locker)
            {
                if (_stopped || _tcpClient != tcpClient)
                    return;
            }
            // Runs on this Receive thread. When Open succeeds a new Receive thread takes over, and
            // this one ends.
            Reconnect();
        }

        private void OnFrame(byte[] frame)
        {
            // Only the message ID is read here; the body is decoded later, by Dispatch or, for the
            // AES key, just below.
            var id = Factory.GetPaketID(frame);
            Append("IN", id, frame.Length);

            // The AES key frame is handled here on the Receive thread, not queued, so the key is
            // set before the next frame of the same read is taken and queued with it.
            if (id == Factory.MsgID.AESKey)
            {
                // It is decrypted with the RSA private key of the pair whose public key went out
                // in SendRSAKey.
                var aesKey = new DS_AESKey(frame, _rsaKeys.PrivateKey).AESKey;
                lock (_locker)
                {
                    _aesKey = aesKey;
                    // After a reconnect the kept key goes first, so that the server accepts what
                    // follows it.
                    if (_reconnected && _authenticationKey != null)
                        _sendQueue.Insert(0, new DataToSend(new DS_Authenticate { Password = _authenticationKey }));
                }
                // The timer is made once and kept across reconnects, and its callback checks the
                // key so no echo is queued between a drop and the next key exchange.
                if (_echoTimer == null)
                    _echoTimer = new Timer(state => { if (_aesKey != null) Send(new DS_Echo()); }, null, ECHO_PERIOD, ECHO_PERIOD);
                Raise(ConnectComple);
                // Sends the requests that waited, starting with the authentication inserted above.
                Flush();
                return;
            }

            // The key is read now, not when the action runs, so a frame queued before a reconnect
            // is decoded with the key of the session it came on.
            var aes = _aesKey;
            _events.QueueAction(() =>
            {
                try
                {
                    Dispatch(id, frame, aes);
                }
                catch (Exception ex)
                {
                    // A frame that fails to decode, or a handler that throws, is logged; the
                    // worker then goes on with the next frame.
                    Append("HANDLER FAILED", id, ex.Message);
                }
            });
        }

        private void Reconnect()
        {
            // Close makes _tcpClient null, so a Receive thread that ends later finds its
            // connection no longer current.
            Close();
            _reconnected = true;
            Append("RECONNECTING", _host, _port);
            Raise(Reconnecting);
            while (!_stopped)
            {
                // The wait comes before the first try too, so a reconnect begins one second after
                // the drop.
                Thread.Sleep(RECONNECT_DELAY);
                // _stopped is checked again after the sleep, so a Disconnect during it prevents a
                // new connection.
                if (!_stopped && Open())
                    return;
            }
        }
        #endregion

        #region Sending
        private void Send(IQuery query)
        {
            lock (_locker)
            {
                // Added under the lock so Flush on another thread sees a consistent queue.
                _sendQueue.Add(new DataToSend(query));
            }
            // Called every time; it sends only when the key and socket are there, and otherwise
            // the query waits for the next Flush, run after the AES key arrives.
            Flush();
        }

        /// <summary>
        /// Sends the queue in order once the AES key exists. Before that the requests wait.
        /// </summary>
        private void Flush()
        {
            lock (_locker)
            {
                // Items leave only from the head, so requests reach the server in the order Send
                // queued them.
                while (_aesKey != null && _tcpClient != null && _sendQueue.Count > 0)
                {
                    var item = _sendQueue[0];
                    try
                    {
                        item.PackToBytes(_aesKey);
                        // Socket.Send may take fewer bytes than asked; SentBytes moves the start
                        // forward and the loop sends the rest of the same item. Example: 100 bytes
                        // with 60 sent means 40 bytes from offset 60 next time.
                        item.SentBytes += _tcpClient.Client.Send(item.Bytes, item.SentBytes, item.Bytes.Length - item.SentBytes, SocketFlags.None);
                    }
                    catch (Exception ex)
                    {
                        // The bytes were packed with this session's key, so they are not sent again.
                        _sendQueue.RemoveAt(0);
                        Append("SEND FAILED", item.Query.RefState, ex.Message);
                        // Returning leaves the later items queued until the next Send or the next
                        // key exchange calls Flush.
                        return;
                    }

                    // The item is removed only once every byte is out, so a partial send keeps it
                    // at the head.
                    if (item.SentBytes >= item.Bytes.Length)
                    {
                        _sendQueue.RemoveAt(0);
                        Append("OUT", item.Query.RefState);
                    }
                }
            }
        }
        #endregion

        #region Requests
        public void SubscribeRealtime(string exchange, string id, bool unsubscribe = false)
        {
            // The same request with unsubscribe true ends the subscription.
            Send(new DS_RealtimeSubscriptionRequest { Exchange = exchange, InstrumentIdentifier = id, Unsubscribe = unsubscribe });
        }

        public void SubscribeRealtimeGreeks(string exchange, string token, bool unsubscribe = false)
        {
            Send(new DS_RealtimeGreeksSubscriptionRequest { Exchange = exchange, Token = token, Unsubscribe = unsubscribe });
        }

        public void SubscribeSnapshot(string exchange, string id, PeriodicityType periodicity, int period, bool unsubscribe = false)
        {
            Send(new DS_SnapshotSubscriptionRequest { Exchange = exchange, InstrumentIdentifier = id, Periodicity = periodicity, Period = period, Unsubscribe = unsubscribe });
        }

        public void SubscribeRealtimeOptionChain(string exchange, string product, string expiry, string optionType, double strikePrice, int depth, bool unsubscribe = false)
        {
            Send(new DS_RealtimeOptionChainSubscriptionRequest { Exchange = exchange, Product = product, Expiry = expiry, OptionType = optionType, StrikePrice = strikePrice, Depth = depth, Unsubscribe = unsubscribe });
        }

        public void SubscribeRealtimeOptionChainGreeks(string exchange, string product, string expiry, string optionType, double strikePrice, int depth, bool unsubscribe = false)
        {
            Send(new DS_RealtimeOptionChainGreeksSubscriptionRequest { Exchange = exchange, Product = product, Expiry = expiry, OptionType = optionType, StrikePrice = strikePrice, Depth = depth, Unsubscribe = unsubscribe });
        }

        public void SubscribeRealtimeGainersLosers(string exchange, int count, bool unsubscribe = false)
        {
            Send(new DS_RealtimeGainersLosersSubscriptionRequest { Exchange = exchange, Count = count, Unsubscribe = unsubscribe });
        }

        public void GetGainersLosers(string exchange, int count)
        {
            Send(new DS_LastGainersLosersRequest { Exchange = exchange, Count = count });
        }

        /// <summary>
        /// A missing from or to goes out as DateTime.MinValue. The requestId comes back as the
        /// userState of the result whose request matches this one.
        /// </summary>
        public void GetHistory(string exchange, string id, HistoryType periodicity, int period, int max, DateTime? from, DateTime? to, string requestId = null, bool isShortIdentifier = false)
        {
            // Built before it is recorded, so the UserState holds the very request object that is
            // sent.
            var request = new DS_HistoryRequest
            {
                Exchange = exchange,
                InstrumentIdentifier = id,
                Periodicity = periodicity,
                Period = period,
                Max = max,
                From = from ?? DateTime.MinValue,
                To = to ?? DateTime.MinValue,
                IsShortIdentifier = isShortIdentifier
            };
            // Recorded before Send, so a fast answer can't arrive before its UserState exists.
            lock (_historyStates)
            {
                _historyStates.Add(new UserState { Request = request, RequestId = requestId });
            }
            Send(request);
        }

        public void GetExchanges()
        {
            Send(new DS_ExchangesRequest());
        }

        public void GetInstrumentTypes(string exchange)
        {
            Send(new DS_InstrumentTypesRequest { Exchange = exchange });
        }

        public void GetProducts(string exchange, string instrumentType)
        {
            Send(new DS_ProductsRequest { Exchange = exchange, InstrumentType = instrumentType });
        }

        public void GetExpiryDates(string exchange, string instrumentType = null, string product = null)
        {
            Send(new DS_ExpiryDatesRequest { Exchange = exchange, InstrumentType = instrumentType, Product = product });
        }

        public void GetStrikePrices(string exchange, string instrumentType = null, string product = null, string expiry = null, string optionType = null)
        {
            Send(new DS_StrikePricesRequest { Exchange = exchange, InstrumentType = instrumentType, Product = product, Expiry = expiry, OptionType = optionType });
        }

        public void GetLastExchangesMessage(string exchange)
        {
            Send(new DS_LastExchangeMessagesRequest { Exchange = exchange });
        }

        public void GetLastMarketMessage(string exchange)
        {
            Send(new DS_LastMarketMessagesRequest { Exchange = exchange });
        }

        public void GetInstruments(string exchange, string instrumentType, string product, string expiry, string optionType, string strikePrice)
        {
            Send(new DS_InstrumentsRequest { Exchange = exchange, InstrumentType = instrumentType, Product = product, Expiry = expiry, OptionType = optionType, StrikePrice = strikePrice });
        }

        public void GetLastQuote(string exchange, string id, bool isShortIdentifier = false)
        {
            Send(new DS_LastQuoteRequest { Exchange = exchange, InstrumentIdentifier = id, IsShortIdentifier = isShortIdentifier });
        }

        public void GetLastQuoteArray(string exchange, List<string> ids, bool isShortIdentifiers = false)
        {
            // ids must not be null, since the LINQ Select throws ArgumentNullException for a null
            // source. The Delay is sent as a DS_Int32Type with its defaults.
            Send(new DS_LastQuoteArrayRequest
            {
                Exchange = new DS_StringType { Value = exchange },
                Delay = new DS_Int32Type(),
                Instruments = ids.Select(x => new DS_StringType { Value = x }).ToList(),
                IsShortIdentifiers = isShortIdentifiers
            });
        }

        public void GetLastQuoteOptionChain(string exchange, string product, string expiry, string optionType, string strikePrice)
        {
            Send(new DS_LastQuoteOptionChainRequest { Exchange = exchange, Product = product, Expiry = expiry, OptionType = optionType, StrikePrice = strikePrice });
        }

        public void GetSnapshot(string exchange, List<string> ids, PeriodicityType periodicity, int period, bool isShortIdentifiers = false)
        {
            Send(new DS_SnapshotRequest
            {
                Exchange = exchange,
                Instruments = ids.Select(x => new DS_StringType { Value = x }).ToList(),
                Periodicity = periodicity,
                Period = period,
                IsShortIdentifiers = isShortIdentifiers
            });
        }

        /// <summary>
        /// The periodicity is a PeriodicityType name or number; a missing or unknown one is MINUTE.
        /// A missing from or to goes out as DateTime.MinValue.
        /// </summary>
        public void GetExchangeSnapshots(string exchange, string periodicity = null, int? period = null, string instrumentType = null, DateTime? from = null, DateTime? to = null)
        {
            PeriodicityType type;
            // TryParse ignores case and also accepts a number. Example: "minute" gives MINUTE, and
            // null or an unknown name also gives MINUTE.
            if (periodicity == null || !Enum.TryParse(periodicity, true, out type))
                type = PeriodicityType.MINUTE;

            // A missing period is sent as 1.
            Send(new DS_ExchangeSnapshotRequest
            {
                Exchange = exchange,
                Periodicity = type,
                Period = period ?? 1,
                InstrumentType = instrumentType,
                From = from ?? DateTime.MinValue,
                To = to ?? DateTime.MinValue
            });
        }

        public void GetLimitation(bool xml)
        {
            Send(new DS_LimitationRequest { IsXml = xml });
        }

        public void GetServerInfo()
        {
            Send(new DS_ServerInfoRequest());
        }

        public void GetLastQuoteOptionGreeks(string exchange, string token)
        {
            Send(new DS_LastQuoteOptionGreeksRequest { Exchange = exchange, Token = token });
        }

        public void GetLastQuoteArrayOptionGreeks(string exchange, List<string> tokens)
        {
            // tokens must not be null, for the same reason as ids in GetLastQuoteArray.
            Send(new DS_LastQuoteArrayOptionGreeksRequest
            {
                Exchange = new DS_StringType { Value = exchange },
                Tokens = tokens.Select(x => new DS_StringType { Value = x }).ToList()
            });
        }

        public void GetLastQuoteOptionGreeksChain(string exchange, string product)
        {
            Send(new DS_OptionGreeksChainWithQuoteRequest { Exchange = exchange, Product = product });
        }
        #endregion

        #region Results
        /// <summary>
        /// key is the AES key taken in OnFrame when the frame arrived. An ID with no case here,
        /// such as AESKey, is skipped without a log.
        /// </summary>
        private void Dispatch(Factory.MsgID id, byte[] frame, byte[] key)
        {
            switch (id)
            {
                // Echo answers carry nothing for the caller and raise no event.
                case Factory.MsgID.Echo: break;
                case Factory.MsgID.AuthenticateResult: Raise(AuthenticateResult, new DS_AuthenticateResult(frame, key)); break;
                case Factory.MsgID.RequestError: Raise(RequestErrorResult, new DS_RequestError(frame, key)); break;
                case Factory.MsgID.RequestAcceptResult: Raise(RequestAcceptResult, new DS_RequestAcceptResult(frame, key)); break;
                case Factory.MsgID.ExchangesResult: Raise(ExchangesResult, new DS_ExchangesResult(frame, key)); break;
                case Factory.MsgID.InstrumentTypesResult: Raise(InstrumentTypesResult, new DS_InstrumentTypesResult(frame, key)); break;
                case Factory.MsgID.ProductsResult: Raise(ProductsResult, new DS_ProductsResult(frame, key)); break;
                case Factory.MsgID.ExpiryDatesResult: Raise(ExpiryDatesResult, new DS_ExpiryDatesResult(frame, key)); break;
                case Factory.MsgID.StrikePricesResult: Raise(StrikePricesResult, new DS_StrikePricesResult(frame, key)); break;
                // The two history results use the overload that adds the requestId taken from
                // _historyStates.
                case Factory.MsgID.HistoryOHLCResult: Raise(HistoryOHLCResult, new DS_HistoryOHLCResult(frame, key)); break;
                case Factory.MsgID.HistoryTickResult: Raise(HistoryTickResult, new DS_HistoryTickResult(frame, key)); break;
                case Factory.MsgID.InstrumentsResult: Raise(InstrumentsResult, new DS_InstrumentsResult(frame, key)); break;
                case Factory.MsgID.InstrumentsOnSearchResult: Raise(InstrumentsOnSearchResult, new DS_InstrumentsOnSearchResult(frame, key)); break;
                case Factory.MsgID.LastExchangeMessagesResultItem: Raise(LastExchangeMessagesItemResult, new DS_LastExchangeMessagesResultItem(frame, key)); break;
                case Factory.MsgID.LastMarketMessagesResultItem: Raise(LastMarketMessagesItemResult, new DS_LastMarketMessagesResultItem(frame, key)); break;
                case Factory.MsgID.LastExchangeMessagesResult: Raise(LastExchangeMessagesResult, new DS_LastExchangeMessagesResult(frame, key)); break;
                case Factory.MsgID.LastMarketMessagesResult: Raise(LastMarketMessagesResult, new DS_LastMarketMessagesResult(frame, key)); break;
                case Factory.MsgID.LastQuoteResult: Raise(LastQuoteResult, new DS_LastQuoteResult(frame, key)); break;
                case Factory.MsgID.LastQuoteArrayResult: Raise(LastQuoteArrayResult, new DS_LastQuoteArrayResult(frame, key)); break;
                case Factory.MsgID.LastQuoteOptionChainResult: Raise(LastQuoteOptionChainResult, new DS_LastQuoteOptionChainResult(frame, key)); break;
                case Factory.MsgID.SnapshotResult: Raise(SnapshotResult, new DS_SnapshotResult(frame, key)); break;
                case Factory.MsgID.RealtimeResult: Raise(RealtimeResult, new DS_RealtimeResult(frame, key)); break;
                case Factory.MsgID.RealtimeGreeksResult: Raise(RealtimeGreeksResult, new DS_RealtimeGreeksResult(frame, key)); break;
                case Factory.MsgID.RealtimeSnapshotResult: Raise(RealtimeSnapshotResult, new DS_RealtimeSnapshotResult(frame, key)); break;
                case Factory.MsgID.ExchangeSnapshotResult: Raise(ExchangeSnapshotResult, new DS_ExchangeSnapshotResult(frame, key)); break;
                case Factory.MsgID.LimitationResult: Raise(LimitationResult, new DS_LimitationResult(frame, key)); break;
                case Factory.MsgID.ServerInfoResult: Raise(ServerInfoResult, new DS_ServerInfoResult(frame, key)); break;
                case Factory.MsgID.LastQuoteOptionGreeksResult: Raise(LastQuoteOptionGreeksResult, new DS_LastQuoteOptionGreeksResult(frame, key)); break;
                case Factory.MsgID.LastQuoteArrayOptionGreeksResult: Raise(LastQuoteArrayOptionGreeksResult, new DS_LastQuoteArrayOptionGreeksResult(frame, key)); break;
                // The request sent as DS_OptionGreeksChainWithQuoteRequest is answered under this
                // ID and raised as LastQuoteOptionGreeksChainResult.
                case Factory.MsgID.OptionGreeksChainWithQuoteResult: Raise(LastQuoteOptionGreeksChainResult, new DS_LastQuoteOptionGreeksChainResult(frame, key)); break;
                case Factory.MsgID.LastGainersLosersResult: Raise(LastGainersLosersResult, new DS_LastGainersLosersResult(frame, key)); break;
                case Factory.MsgID.RealtimeOptionChainResult: Raise(RealtimeOptionChainResult, new DS_RealtimeOptionChainResult(frame, key)); break;
                case Factory.MsgID.RealtimeOptionChainGreeksResult: Raise(RealtimeOptionChainGreeksResult, new DS_RealtimeOptionChainGreeksResult(frame, key)); break;
                case Factory.MsgID.RealtimeGainersLosersResult: Raise(RealtimeGainersLosersResult, new DS_RealtimeGainersLosersResult(frame, key)); break;
                // The server's licence terms: a client in a virtual machine or on a Windows server
                // that they don't allow stops.
                case Factory.MsgID.AllowVMRunningResult:
                    // The machine is checked only when the server disallows virtual machines.
                    if (!new DS_AllowVMRunningResult(frame, key).AllowVMRunning && VMChecker.CheckIsVirtual())
                        Stop("virtual machine not allowed");
                    break;
                case Factory.MsgID.AllowServerOSRunning:
                    // The OS is checked only when the server disallows server OS runs.
                    if (!new DS_AllowServerOSRunningResult(frame, key).AllowServerOSRunning && VMChecker.IsWindowsServer())
                        Stop("server OS not allowed");
                    break;
            }
        }

        private void Stop(string reason)
        {
            Append("STOPPED", reason);
            // This runs on the _events worker, inside Dispatch, so the Disconnect also disposes
            // the worker running it.
            Disconnect();
        }

        /// <summary>
        /// Takes the oldest history request with this key, so that equal requests get their
        /// requestIds back in the order they were made.
        /// </summary>
        private string TakeUserState(string refState)
        {
            lock (_historyStates)
            {
                // Matching is by RefState string equality; FirstOrDefault takes the oldest entry,
                // since GetHistory adds at the end.
                var state = _historyStates.FirstOrDefault(x => x.Request.RefState == refState);
                if (state == null)
                    return null;
                // Removed so that the next equal result gets the next requestId and not this one
                // again.
                _historyStates.Remove(state);
                return state.RequestId;
            }
        }

        private void Raise(EventHandler handler)
        {
            // Queued, so connection events keep their order with the results around them; _stopped
            // and the null check are done when the action runs.
            _events.QueueAction(() =>
            {
                if (!_stopped && handler != null)
                    handler(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Called only from Dispatch, which already runs on the worker, so this raises directly and
        /// does not queue again.
        /// </summary>
        private void Raise<T>(EventHandler<T> handler, T value)
        {
            if (!_stopped && handler != null)
                handler(this, value);
        }

        /// <summary>
        /// A history result goes out with the requestId of the request it answers.
        /// </summary>
        private void Raise<T>(HistoryResultHandler<T> handler, T value) where T : QueryBase
        {
            if (!_stopped && handler != null)
                handler(this, value, TakeUserState(value.RefState));
        }

        private void Append(params object[] value)
        {
            // Log.Append gets the same values each caller passed.
            if (_logEnabled)
                Log.Append(value);
        }
        #endregion
    }
}
