// Part of the stand-in market-data server: one connected client.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using syraVik.DataStream;

namespace DataServer
{
    /// <summary>
    /// Reads the client's RSA public key, answers with a fresh AES key encrypted by the platform's
    /// RSA, then reads each request with its DS class and writes the answer with the result's
    /// GetBytes. Subscriptions push their result every PUSH_PERIOD ms, one tick further each time.
    /// </summary>
    class Session
    {
        private const int PUSH_PERIOD = 200;

        private readonly Server _server;
        private readonly MarketData _data;
        private readonly TcpClient _client;
        private readonly Dictionary<string, Func<int, QueryBase>> _subscriptions = new Dictionary<string, Func<int, QueryBase>>();
        private readonly HashSet<Instrument> _used = new HashSet<Instrument>();
        private byte[] _aesKey;
        private Timer _pushTimer;
        private int _step;

        public Session(Server server, TcpClient client)
        {
            _server = server;
            _data = server.Data;
            _client = client;
        }

        public void Close()
        {
            if (_pushTimer != null)
                _pushTimer.Dispose();
            _client.Close();
        }

        public void Run()
        {
            try
            {
                var reader = new BinaryReader(_client.GetStream());
                _pushTimer = new Timer(state => Push(), null, PUSH_PERIOD, PUSH_PERIOD);
                while (true)
                {
                    var frame = reader.ReadBytes(reader.ReadInt32());
                    var id = Factory.GetPaketID(frame);
                    if (id == Factory.MsgID.RSAKey)
                        ExchangeKeys(new DS_RSAKey(frame).PublicKey);
                    else if (_aesKey != null)
                        Answer(id, frame);
                }
            }
            catch (Exception)
            {
                // The client went away or the server stops.
            }
            Close();
        }

        private void ExchangeKeys(string publicKey)
        {
            var aesKey = AESManager.GenerateKey();
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKey);
                var block = rsa.KeySize / 8 - 11;
                var cipher = new List<byte>();
                for (int i = 0; i < aesKey.Length; i += block)
                    cipher.AddRange(rsa.Encrypt(aesKey.Skip(i).Take(block).ToArray(), false));
                Write(Factory.CompletePacket((byte)Factory.MsgID.AESKey, cipher.ToArray()));
            }
            _aesKey = aesKey;
            if (_server.AllowVMRunning.HasValue)
                Send(new DS_AllowVMRunningResult { AllowVMRunning = _server.AllowVMRunning.Value });
        }

        private void Write(byte[] bytes)
        {
            lock (_client)
                _client.GetStream().Write(bytes, 0, bytes.Length);
        }

        private void Send(QueryBase result)
        {
            Write(result.GetBytes(_aesKey));
        }

        private void Push()
        {
            if (_aesKey == null)
                return;
            var step = Interlocked.Increment(ref _step);
            List<Func<int, QueryBase>> pushes;
            lock (_subscriptions)
                pushes = _subscriptions.Values.ToList();
            try
            {
                pushes.ForEach(push => Send(push(step)));
            }
            catch (Exception)
            {
                Close();
            }
        }

        private void Subscribe(QueryBase request, bool unsubscribe, Func<int, QueryBase> push)
        {
            lock (_subscriptions)
            {
                if (unsubscribe)
                    _subscriptions.Remove(request.RefState);
                else
                    _subscriptions[request.RefState] = push;
            }
            Send(new DS_RequestAcceptResult { PaketID = request.MsgID });
        }

        private static List<DS_StringType> Strings(IEnumerable<string> values)
        {
            return values.Distinct().Select(x => new DS_StringType { Value = x }).ToList();
        }

        private static DS_StringType Ref(QueryBase request)
        {
            return new DS_StringType { Value = request.RefState };
        }

        private Instrument Known(string exchange, string id, bool isShort = false)
        {
            Known(exchange);
            var instrument = _data.Find(exchange, id, isShort);
            if (instrument == null || instrument.Ticks.Count == 0)
                throw new RequestException("Unknown instrument " + id);
            return instrument;
        }

        private void Known(string exchange)
        {
            if (exchange == null || !_data.Exchanges.ContainsKey(exchange))
                throw new RequestException("Unknown exchange " + exchange);
        }

        private GreeksRow KnownGreeks(string token)
        {
            var row = _data.LastGreeks(token);
            if (row == null)
                throw new RequestException("Unknown token " + token);
            return row;
        }

        private void Answer(Factory.MsgID id, byte[] frame)
        {
            try
            {
                Read(id, frame);
            }
            catch (RequestException ex)
            {
                Send(new DS_RequestError { PaketID = (byte)id, Message = ex.Message });
            }
        }

        private void Read(Factory.MsgID id, byte[] frame)
        {
            var key = _aesKey;
            switch (id)
            {
                case Factory.MsgID.Echo:
                    Send(new DS_Echo());
                    break;
                case Factory.MsgID.Authenticate:
                    // A licence-key check that this stand-in can't make: it refuses every key.
                    Send(new DS_AuthenticateResult { Complete = false, Message = "Access key not accepted by the stand-in server" });
                    break;
                case Factory.MsgID.ExchangesRequest:
                    Send(new DS_ExchangesResult { Result = Strings(_data.Exchanges.Keys) });
                    break;
                case Factory.MsgID.InstrumentTypesRequest:
                    var types = new DS_InstrumentTypesRequest(frame, key);
                    Known(types.Exchange);
                    Send(new DS_InstrumentTypesResult { Request = types, Result = Strings(_data.Filter(types.Exchange, null, null, null, null, null).Select(x => x.Type)) });
                    break;
                case Factory.MsgID.ProductsRequest:
                    var products = new DS_ProductsRequest(frame, key);
                    Known(products.Exchange);
                    Send(new DS_ProductsResult { Request = products, Result = Strings(_data.Filter(products.Exchange, products.InstrumentType, null, null, null, null).Select(x => x.Product)) });
                    break;
                case Factory.MsgID.ExpiryDatesRequest:
                    var expiries = new DS_ExpiryDatesRequest(frame, key);
                    Known(expiries.Exchange);
                    Send(new DS_ExpiryDatesResult { Request = expiries, Result = Strings(_data.Filter(expiries.Exchange, expiries.InstrumentType, expiries.Product, null, null, null).Select(x => x.Expiry).Where(x => x.Length > 0)) });
                    break;
                case Factory.MsgID.StrikePricesRequest:
                    var strikes = new DS_StrikePricesRequest(frame, key);
                    Known(strikes.Exchange);
                    Send(new DS_StrikePricesResult
                    {
                        Request = strikes,
                        Result = Strings(_data.Filter(strikes.Exchange, strikes.InstrumentType, strikes.Product, strikes.Expiry, strikes.OptionType, null)
                            .Where(x => x.OptionType.Length > 0).OrderBy(x => x.Strike).Select(x => x.Strike.ToString(CultureInfo.InvariantCulture)))
                    });
                    break;
                case Factory.MsgID.InstrumentsRequest:
                    var instruments = new DS_InstrumentsRequest(frame, key);
                    Known(instruments.Exchange);
                    Send(new DS_InstrumentsResult
                    {
                        Request = instruments,
                        Result = _data.Filter(instruments.Exchange, instruments.InstrumentType, instruments.Product, instruments.Expiry, instruments.OptionType, instruments.StrikePrice)
                            .Select(x => new DS_InstrumentsResultItem
                            {
                                Identifier = x.Identifier, Name = x.Identifier, TradeSymbol = x.Identifier, Product = x.Product, Expiry = x.Expiry,
                                OptionType = x.OptionType, StrikePrice = x.Strike, QuotationLot = x.Lot, TokenNumber = x.Token
                            }).ToList()
                    });
                    break;
                case Factory.MsgID.LastQuoteRequest:
                    var quote = new DS_LastQuoteRequest(frame, key);
                    Send(_data.LastQuote(Known(quote.Exchange, quote.InstrumentIdentifier, quote.IsShortIdentifier)));
                    break;
                case Factory.MsgID.LastQuoteArrayRequest:
                    var quotes = new DS_LastQuoteArrayRequest(frame, key);
                    Send(new DS_LastQuoteArrayResult
                    {
                        RequestRef = Ref(quotes),
                        Result = quotes.Instruments.Select(x => _data.LastQuote(Known(quotes.Exchange.Value, x.Value, quotes.IsShortIdentifiers))).ToList()
                    });
                    break;
                case Factory.MsgID.LastQuoteOptionChainRequest:
                    var chain = new DS_LastQuoteOptionChainRequest(frame, key);
                    Known(chain.Exchange);
                    Send(new DS_LastQuoteOptionChainResult
                    {
                        Request = chain,
                        RequestRef = Ref(chain),
                        Result = _data.Chain(chain.Exchange, chain.Product, chain.Expiry, chain.OptionType, 0, 0)
                            .Where(x => string.IsNullOrEmpty(chain.StrikePrice) || x.Strike == MarketData.Number(chain.StrikePrice))
                            .Where(x => x.Ticks.Count > 0).Select(_data.LastQuote).ToList()
                    });
                    break;
                case Factory.MsgID.LastGainersLosersRequest:
                    var gainers = new DS_LastGainersLosersRequest(frame, key);
                    Known(gainers.Exchange);
                    Send(new DS_LastGainersLosersResult { Request = gainers, RequestRef = Ref(gainers), Result = _data.GainersLosers(gainers.Exchange, gainers.Count, -1) });
                    break;
                case Factory.MsgID.HistoryRequest:
                    var history = new DS_HistoryRequest(frame, key);
                    var historyOf = Known(history.Exchange, history.InstrumentIdentifier, history.IsShortIdentifier);
                    if (history.Periodicity == HistoryType.Tick)
                        Send(new DS_HistoryTickResult
                        {
                            Request = history,
                            Result = MarketData.Cut(historyOf.Ticks, x => x.Time, history.From, history.To, history.Max).Select(x => new DS_HistoryTickResultItem
                            {
                                LastTradeTime = x.Time, LastTradePrice = x.Price, QuotationLot = historyOf.Lot, TradedQty = x.Quantity,
                                OpenInterest = x.OpenInterest, BuyPrice = x.Bid, BuyQty = x.Quantity, SellPrice = x.Ask, SellQty = x.Quantity
                            }).ToList()
                        });
                    else
                        Send(new DS_HistoryOHLCResult
                        {
                            Request = history,
                            Result = MarketData.Cut(_data.Bars(historyOf, history.Periodicity, history.Period), x => x.LastTradeTime, history.From, history.To, history.Max)
                        });
                    break;
                case Factory.MsgID.SnapshotRequest:
                    var snapshot = new DS_SnapshotRequest(frame, key);
                    Send(new DS_SnapshotResult
                    {
                        RequestRef = Ref(snapshot),
                        Request = snapshot,
                        Result = snapshot.Instruments.Select(x => Known(snapshot.Exchange, x.Value, snapshot.IsShortIdentifiers))
                            .Select(x => MarketData.SnapshotItem(x, _data.Bars(x, (HistoryType)snapshot.Periodicity, snapshot.Period).Last())).ToList()
                    });
                    break;
                case Factory.MsgID.ExchangeSnapshotRequest:
                    var exchangeSnapshot = new DS_ExchangeSnapshotRequest(frame, key);
                    Known(exchangeSnapshot.Exchange);
                    var rows = _data.Filter(exchangeSnapshot.Exchange, exchangeSnapshot.InstrumentType, null, null, null, null)
                        .SelectMany(x => _data.Bars(x, (HistoryType)exchangeSnapshot.Periodicity, exchangeSnapshot.Period).Select(bar => MarketData.SnapshotItem(x, bar)));
                    Send(new DS_ExchangeSnapshotResult
                    {
                        Request = exchangeSnapshot,
                        Result = MarketData.Cut(rows.GroupBy(x => x.LastTradeTime).OrderBy(x => x.Key), x => x.Key, exchangeSnapshot.From, exchangeSnapshot.To, 0)
                            .Select(x => new DS_ExchangeSnapshotItem { LastTradeTime = x.Key, Result = x.ToList() }).ToList()
                    });
                    break;
                case Factory.MsgID.LastExchangeMessagesRequest:
                    var exchangeMessages = new DS_LastExchangeMessagesRequest(frame, key);
                    Known(exchangeMessages.Exchange);
                    Send(new DS_LastExchangeMessagesResult
                    {
                        Request = exchangeMessages,
                        Result = _data.ExchangeMessages.Where(x => x.Exchange == exchangeMessages.Exchange)
                            .Select(x => new DS_LastExchangeMessagesResultItem { Exchange = x.Exchange, ServerTime = x.Time, Identifier = x.Key, Message = x.Text }).ToList()
                    });
                    break;
                case Factory.MsgID.LastMarketMessagesRequest:
                    var marketMessages = new DS_LastMarketMessagesRequest(frame, key);
                    Known(marketMessages.Exchange);
                    Send(new DS_LastMarketMessagesResult
                    {
                        Request = marketMessages,
                        Result = _data.MarketMessages.Where(x => x.Exchange == marketMessages.Exchange)
                            .Select(x => new DS_LastMarketMessagesResultItem { Exchange = x.Exchange, ServerTime = x.Time, SessionID = int.Parse(x.Key), MarketType = x.Text }).ToList()
                    });
                    break;
                case Factory.MsgID.LimitationRequest:
                    Send(Limitation());
                    break;
                case Factory.MsgID.ServerInfoRequest:
                    Send(new DS_ServerInfoResult { ServerID = _data.ServerId });
                    break;
                case Factory.MsgID.LastQuoteOptionGreeksRequest:
                    var greeks = new DS_LastQuoteOptionGreeksRequest(frame, key);
                    Known(greeks.Exchange);
                    Send(_data.GreeksResult(KnownGreeks(greeks.Token)));
                    break;
                case Factory.MsgID.LastQuoteArrayOptionGreeksRequest:
                    var greeksArray = new DS_LastQuoteArrayOptionGreeksRequest(frame, key);
                    Known(greeksArray.Exchange.Value);
                    Send(new DS_LastQuoteArrayOptionGreeksResult { RequestRef = Ref(greeksArray), Result = greeksArray.Tokens.Select(x => _data.GreeksResult(KnownGreeks(x.Value))).ToList() });
                    break;
                case Factory.MsgID.OptionGreeksChainWithQuoteRequest:
                    var greeksChain = new DS_OptionGreeksChainWithQuoteRequest(frame, key);
                    Known(greeksChain.Exchange);
                    Send(new DS_LastQuoteOptionGreeksChainResult
                    {
                        RequestRef = Ref(greeksChain),
                        Result = _data.Chain(greeksChain.Exchange, greeksChain.Product, greeksChain.Expiry, greeksChain.OptionType, 0, 0)
                            .Where(x => x.Ticks.Count > 0).Select(x => _data.GreeksWithQuote(x, -1)).ToList()
                    });
                    break;
                case Factory.MsgID.RealtimeSubscriptionRequest:
                    var realtime = new DS_RealtimeSubscriptionRequest(frame, key);
                    var realtimeOf = Known(realtime.Exchange, realtime.InstrumentIdentifier);
                    if (realtime.Unsubscribe) _used.Remove(realtimeOf); else _used.Add(realtimeOf);
                    Subscribe(realtime, realtime.Unsubscribe, step => MarketData.Copy<DS_RealtimeResult>(_data.Quote(realtimeOf, step % realtimeOf.Ticks.Count)));
                    break;
                case Factory.MsgID.RealtimeGreeksSubscriptionRequest:
                    var realtimeGreeks = new DS_RealtimeGreeksSubscriptionRequest(frame, key);
                    Known(realtimeGreeks.Exchange);
                    KnownGreeks(realtimeGreeks.Token);
                    Subscribe(realtimeGreeks, realtimeGreeks.Unsubscribe, step => MarketData.Copy<DS_RealtimeGreeksResult>(_data.GreeksResult(_data.LastGreeks(realtimeGreeks.Token, step))));
                    break;
                case Factory.MsgID.SnapshotSubscriptionRequest:
                    var realtimeSnapshot = new DS_SnapshotSubscriptionRequest(frame, key);
                    var snapshotOf = Known(realtimeSnapshot.Exchange, realtimeSnapshot.InstrumentIdentifier);
                    Subscribe(realtimeSnapshot, realtimeSnapshot.Unsubscribe, step =>
                    {
                        var bar = MarketData.Copy<DS_RealtimeSnapshotResult>(_data.Bars(snapshotOf, (HistoryType)realtimeSnapshot.Periodicity, realtimeSnapshot.Period, step % snapshotOf.Ticks.Count).Last());
                        bar.Exchange = snapshotOf.Exchange;
                        bar.InstrumentIdentifier = snapshotOf.Identifier;
                        bar.Periodicity = realtimeSnapshot.Periodicity;
                        bar.Period = realtimeSnapshot.Period;
                        return bar;
                    });
                    break;
                case Factory.MsgID.RealtimeOptionChainSubscriptionRequest:
                    var optionChain = new DS_RealtimeOptionChainSubscriptionRequest(frame, key);
                    Known(optionChain.Exchange);
                    Subscribe(optionChain, optionChain.Unsubscribe, step => new DS_RealtimeOptionChainResult
                    {
                        Request = optionChain,
                        Result = _data.Chain(optionChain.Exchange, optionChain.Product, optionChain.Expiry, optionChain.OptionType, optionChain.StrikePrice, optionChain.Depth)
                            .Where(x => x.Ticks.Count > 0).Select(x => _data.Quote(x, step % x.Ticks.Count)).ToList()
                    });
                    break;
                case Factory.MsgID.RealtimeOptionChainGreeksSubscriptionRequest:
                    var optionChainGreeks = new DS_RealtimeOptionChainGreeksSubscriptionRequest(frame, key);
                    Known(optionChainGreeks.Exchange);
                    Subscribe(optionChainGreeks, optionChainGreeks.Unsubscribe, step => new DS_RealtimeOptionChainGreeksResult
                    {
                        Request = optionChainGreeks,
                        Result = _data.Chain(optionChainGreeks.Exchange, optionChainGreeks.Product, optionChainGreeks.Expiry, optionChainGreeks.OptionType, optionChainGreeks.StrikePrice, optionChainGreeks.Depth)
                            .Where(x => x.Ticks.Count > 0).Select(x => _data.GreeksWithQuote(x, step)).ToList()
                    });
                    break;
                case Factory.MsgID.RealtimeGainersLosersSubscriptionRequest:
                    var realtimeGainers = new DS_RealtimeGainersLosersSubscriptionRequest(frame, key);
                    Known(realtimeGainers.Exchange);
                    Subscribe(realtimeGainers, realtimeGainers.Unsubscribe, step => new DS_RealtimeGainersLosersResult
                    {
                        Request = realtimeGainers,
                        Result = _data.GainersLosers(realtimeGainers.Exchange, realtimeGainers.Count, step)
                    });
                    break;
                default:
                    throw new RequestException("Unknown request " + id);
            }
        }

        private DS_LimitationResult Limitation()
        {
            var limits = _data.Limitation.Select(MarketData.Number).ToArray();
            return new DS_LimitationResult
            {
                GeneralParams = new DS_GeneralLimitationParamsResult
                {
                    AllowedCallsPerHour = (int)limits[0],
                    AllowedBandwidthPerHour = limits[1],
                    AllowedCallsPerMonth = (int)limits[2],
                    AllowedBandwidthPerMonth = limits[3],
                    Enabled = true
                },
                AllowedExchanges = _data.Exchanges.Select(x => new DS_ExchangePermissionsParamsResult
                {
                    ExchangeName = x.Key,
                    AllowedInstruments = x.Value,
                    UsedInstrumentsInThisSession = _used.Where(i => i.Exchange == x.Key).Select(i => new DS_StringType { Value = i.Identifier }).ToList()
                }).ToList(),
                AllowedFunctions = _data.Functions.Select(x => new DS_FunctionPermissionsParamsResult { FunctionName = x.Key, IsEnabled = x.Value }).ToList(),
                HistoryLimitation = new DS_HistoryLimitationParamsResult
                {
                    MaxTicks = (int)limits[4],
                    MaxIntraday = (int)limits[5],
                    MaxEOD = (int)limits[6],
                    TickEnabled = true,
                    DayEnabled = true,
                    WeekEnabled = true,
                    MonthEnabled = true,
                    Minute_1Enabled = true,
                    Hour_1Enabled = true
                }
            };
        }
    }

    class RequestException : Exception
    {
        public RequestException(string message) : base(message) { }
    }
}
