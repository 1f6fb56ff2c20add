/*
 * Sends one request or subscription per test through the ClientWrapper and Recorder that
 * ServerFixture shares across the class, and that have already connected when the tests run. Each
 * test calls a client method, waits for the matching callback, and reads its arguments by position
 * with Arg. Because every test records into the same Recorder, filters on request text, user state
 * or identifiers keep one test's answers apart from another's. Subscriptions go through
 * AssertPushesThenStop, which compares counts from before, during and after the subscription.
 */
using System;
using System.Linq;
using System.Threading;
using syraVikCOMClient.Helpers;
using syraVikCOMClient.Result;
using Xunit;

namespace syraVikCOMClient.Tests
{
    /// <summary>
    /// One test a job, through ClientWrapper and the real Client against the stand-in server. The
    /// expected values are worked out from market.csv.
    /// </summary>
    public class JobTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Both come from the fixture and are shared by every test in the class, so earlier tests'
        /// calls stay recorded.
        /// </summary>
        private readonly ClientWrapper _client;
        private readonly Recorder _callbacks;

        public JobTests(ServerFixture fixture)
        {
            _client = fixture.Client;
            _callbacks = fixture.Callbacks;
        }

        /// <summary>
        /// Waits for the callback, optionally for one passing match, and returns its second
        /// argument as the item array, which is where the callbacks read through this helper carry
        /// their items.
        /// </summary>
        private T[] Items<T>(string callback, Func<Recorder.Call, bool> match = null)
        {
            return _callbacks.Wait(callback, match).Arg<T[]>(1);
        }

        private static DateTime Time(int unixTime)
        {
            return UNIX.FromUnixTime(unixTime);
        }

        [Fact]
        public void ConnectRaisesBeginConnectThenConnectComple()
        {
            // Single fails if either callback is missing or was raised more than once during the
            // fixture's connect.
            var calls = new[] { "OnBeginConnect", "OnConnectComple" }.Select(x => _callbacks.Calls(x).Single()).ToList();

            Assert.True(calls[0].Arg<IOperationResult>(0).Success);
            Assert.True(calls[1].Arg<IOperationResult>(0).Success);
        }

        [Fact]
        public void AuthenticateIsRefusedByTheStandIn()
        {
            _client.Authenticate("ANY-KEY");

            // The key is refused, so the answer reports failure with a message containing the
            // refusal text.
            var result = _callbacks.Wait("OnAuthenticateResult").Arg<IOperationResult>(0);
            Assert.False(result.Success);
            Assert.Contains("not accepted", result.Message);
        }

        [Fact]
        public void GetExchanges()
        {
            _client.GetExchanges();

            Assert.Equal(new[] { "NSE", "MCX" }, Items<string>("OnExchangesResult"));
        }

        [Fact]
        public void GetInstrumentTypes()
        {
            _client.GetInstrumentTypes("NSE");

            Assert.Equal(new[] { "EQ", "FUTIDX", "OPTIDX" }, Items<string>("OnInstrumentsTypesResult"));
        }

        [Fact]
        public void GetProducts()
        {
            _client.GetProducts("NSE", "OPTIDX");

            // The filter takes only the answer whose first argument ends with the OPTIDX type that
            // was asked for.
            Assert.Equal(new[] { "NIFTY" }, Items<string>("OnProductsResult", x => x.Arg<string>(0).EndsWith("OPTIDX")));
        }

        [Fact]
        public void GetExpiryDates()
        {
            _client.GetExpiryDates("NSE", "OPTIDX", "NIFTY");

            Assert.Equal(new[] { "30DEC2026", "27JAN2027" }, Items<string>("OnExpiryDatesResult"));
        }

        [Fact]
        public void GetStrikePrices()
        {
            _client.GetStrikePrices("NSE", "OPTIDX", "NIFTY", "30DEC2026", "CE");

            Assert.Equal(new[] { "100", "110", "120" }, Items<string>("OnStrikePricesResult"));
        }

        [Fact]
        public void GetInstruments()
        {
            _client.GetInstruments("MCX");

            var gold = Items<Instrument>("OnInstrumentsResult").Single();
            Assert.Equal("GOLD-I", gold.Identifier);
            Assert.Equal("05FEB2027", gold.Expiry);
        }

        [Fact]
        public void GetLastQuote()
        {
            _client.GetLastQuote("NSE", "ABC");

            // The filter on the identifier skips last-quote answers for other instruments that may
            // be on the shared recorder.
            var quote = _callbacks.Wait("OnLastQuoteResult", x => x.Arg<Quote>(1).InstrumentIdentifier == "ABC").Arg<Quote>(1);
            Assert.Equal(108, quote.LastTradePrice);
            Assert.Equal(102, quote.Close);
            Assert.Equal(103, quote.Open);
            Assert.Equal(108, quote.High);
            // PriceChange is last trade minus close: 108 - 102 = 6.
            Assert.Equal(6, quote.PriceChange);
            Assert.Equal(60, quote.TotalQtyTraded);
            Assert.Equal(new DateTime(2026, 12, 11, 10, 5, 0), Time(quote.LastTradeTime));
        }

        [Fact]
        public void GetLastQuoteArray()
        {
            _client.GetLastQuoteArray("NSE", "ABC,XYZ");

            // The filter requires the third argument to be 2, matching the two identifiers in the
            // request.
            var quotes = Items<Quote>("OnLastQuoteArrayResult", x => x.Arg<int>(2) == 2);
            Assert.Equal(new[] { 108.0, 45.0 }, quotes.Select(x => x.LastTradePrice));
        }

        [Fact]
        public void GetLastQuoteOptionChain()
        {
            _client.GetLastQuoteOptionChain("NSE", "NIFTY", "30DEC2026", "CE");

            var chain = Items<Quote>("OnLastQuoteOptionChainResult");
            Assert.Equal(new[] { 14, 5.5, 2.5 }, chain.Select(x => x.LastTradePrice));
            // The first argument is the request text as sent: upper case, fields joined by dashes,
            // with a trailing dash.
            Assert.Equal("GETLASTQUOTEOPTIONCHAIN-NSE-NIFTY-30DEC2026-CE-", _callbacks.Calls("OnLastQuoteOptionChainResult").Single().Arg<string>(0));
        }

        [Fact]
        public void GetLastQuoteOptionGreeks()
        {
            // All three requests go out before any wait, so their answers may arrive in any order,
            // and each is read from its own callback.
            _client.GetLastQuoteOptionGreeks("NSE", "301");
            _client.GetLastQuoteArrayOptionGreeks("NSE", "302,311");
            _client.GetLastQuoteOptionGreeksChain("NSE", "NIFTY");

            var greeks = _callbacks.Wait("OnLastQuoteOptionGreeksResult").Arg<Greeks>(1);
            Assert.Equal(0.66, greeks.Delta);
            Assert.Equal(new DateTime(2026, 12, 11, 9, 40, 0), Time(greeks.Timestamp));
            Assert.Equal(new[] { 0.41, -0.35 }, Items<Greeks>("OnLastQuoteArrayOptionGreeksResult").Select(x => x.Delta));
            var chain = Items<GreeksWithQuote>("OnLastQuoteOptionGreeksChain");
            Assert.Equal(5, chain.Length);
            var call = chain.Single(x => x.InstrumentIdentifier == "NIFTY30DEC26100CE");
            Assert.Equal(14, call.LastTradePrice);
            Assert.Equal(0.19, call.IV);
        }

        [Fact]
        public void GetLastGainersLosers()
        {
            _client.GetLastGainersLosers("NSE", 1);

            var quotes = Items<Quote>("OnLastGainersLosersResult");
            Assert.Equal(new[] { "NIFTY30DEC26120CE", "XYZ" }, quotes.Select(x => x.InstrumentIdentifier));
        }

        [Fact]
        public void GetHistoryTicksReturnsTheRequestIdAsUserState()
        {
            // The last argument is user state, echoed back as the fifth callback argument, which
            // tells this answer apart.
            _client.GetHistory(_client.PERIODICITY_TICK, "NSE", "ABC", 1, 2, "ticks-1");

            var call = _callbacks.Wait("OnHistoryTickResult", x => x.Arg<string>(4) == "ticks-1");
            Assert.Equal(new[] { 104.0, 108.0 }, call.Arg<HistoryTick[]>(2).Select(x => x.LastTradePrice));
            // The second argument echoes the request, and its Max is the 2 passed in.
            Assert.Equal(2, call.Arg<HistoryRequest>(1).Max);
        }

        [Fact]
        public void GetHistoryBarsAggregatesTheTicks()
        {
            _client.GetHistory(_client.PERIODICITY_MINUTE, "NSE", "ABC", 5, "bars-1");

            var bars = _callbacks.Wait("OnHistoryOHLCResult", x => x.Arg<string>(4) == "bars-1").Arg<HistoryOHLC[]>(2);
            Assert.Equal(4, bars.Length);
            var bar = bars[2];
            Assert.Equal(new DateTime(2026, 12, 11, 9, 15, 0), Time(bar.LastTradeTime));
            // Within a bar, Open is the first tick's price, High and Low are the extremes, Close
            // is the last price, and TradedQty adds up the ticks' quantities.
            Assert.Equal(new[] { 103.0, 105, 103, 104 }, new[] { bar.Open, bar.High, bar.Low, bar.Close });
            Assert.Equal(30, bar.TradedQty);
        }

        [Fact]
        public void GetSnapshot()
        {
            _client.GetSnapshot("NSE", "ABC,XYZ", _client.PERIODICITY_MINUTE, 60);

            // The filter requires the third argument to be 2, one item per identifier asked for.
            var items = Items<SnapshotItem>("OnSnapshotResult", x => x.Arg<int>(2) == 2);
            Assert.Equal(new[] { 108.0, 48 }, items.Select(x => x.Open));
            Assert.Equal(new[] { 108.0, 45 }, items.Select(x => x.Close));
            Assert.Equal(500, items[1].TradedQty);
        }

        [Fact]
        public void GetExchangeSnapshots()
        {
            _client.GetExchangeSnapshots("MCX", "DAY");

            var days = Items<ExchangeSnapshot>("OnExchangeSnapshotResult");
            Assert.Equal(new[] { new DateTime(2026, 12, 10), new DateTime(2026, 12, 11) }, days.Select(x => x.LastTradeTime));
            Assert.Equal(60300, days[1].SnapshotItems.Single().Close);
        }

        [Fact]
        public void GetServerMessages()
        {
            _client.GetLastExchangesMessage("NSE");
            _client.GetLastMarketMessage("MCX");

            Assert.Equal(new[] { "Pre-open session starts", "Normal market opens" }, Items<ExchangeMessage>("OnLastExchangeMessagesResult").Select(x => x.Message));
            var market = Items<MarketMessage>("OnLastMarketMessagesResult").Single();
            Assert.Equal("MCX", market.Exchange);
            Assert.Equal(new DateTime(2026, 12, 11, 9, 0, 0), Time(market.ServerTime));
        }

        [Fact]
        public void GetLimitation()
        {
            _client.GetLimitation(false);

            var call = _callbacks.Wait("OnLimitationResult");
            var info = call.Arg<LimitationInfo>(1);
            Assert.Equal(1000, info.AllowedCallsPerHour);
            Assert.Equal(5000, info.HistoryLimitation.MaxTicks);
            Assert.Equal(new[] { "NSE", "MCX" }, call.Arg<ExchangePermissions[]>(2).Select(x => x.ExchangeName));
            // Argument 4 lists the function permissions, and the third function is the one
            // disabled.
            Assert.Equal(new[] { true, true, false }, call.Arg<FunctionPermissions[]>(4).Select(x => x.IsEnabled));
        }

        [Fact]
        public void GetServerInfo()
        {
            _client.GetServerInfo();

            Assert.Equal("STANDIN-01", _callbacks.Wait("OnServerInfoResult").Arg<ServerInfo>(1).ServerID);
        }

        [Fact]
        public void UnknownInstrumentIsAnsweredThroughRequestError()
        {
            _client.GetLastQuote("NSE", "NOSUCH");

            // An unknown instrument gets no OnLastQuoteResult; the error comes through
            // OnRequestErrorResult and is matched on the identifier in its message.
            var error = _callbacks.Wait("OnRequestErrorResult", x => x.Arg<IOperationResult>(0).Message.Contains("NOSUCH")).Arg<IOperationResult>(0);
            Assert.False(error.Success);
            Assert.Contains("[27]", error.Message);
        }

        /// <summary>
        /// Pushes keep coming and change while subscribed, and stop after the unsubscribe.
        /// </summary>
        private void AssertPushesThenStop(string callback, Func<Recorder.Call, bool> match, Func<Recorder.Call, object> value, Action subscribe, Action unsubscribe)
        {
            // The count is taken first because the shared recorder may already hold pushes of this
            // callback from earlier tests.
            var before = _callbacks.Calls(callback, match).Count;
            subscribe();
            // Waiting for before + 4 requires four new pushes.
            _callbacks.Wait(callback, match, count: before + 4);
            // Only pushes after the subscription are compared, and more than one distinct value
            // shows the data moves rather than repeats.
            Assert.True(_callbacks.Calls(callback, match).Skip(before).Select(value).Distinct().Count() > 1, "the pushes do not change");

            unsubscribe();
            // The 600 ms let pushes sent before the unsubscribe arrive, and the count must then
            // stay unchanged for 800 ms more.
            Thread.Sleep(600);
            var stopped = _callbacks.Calls(callback, match).Count;
            Thread.Sleep(800);
            Assert.Equal(stopped, _callbacks.Calls(callback, match).Count);
        }

        [Fact]
        public void SubscribeRealtime()
        {
            // Only ABC pushes are counted, and they are compared by last trade price.
            AssertPushesThenStop("OnRealtimeResult", x => x.Arg<Quote>(1).InstrumentIdentifier == "ABC", x => x.Arg<Quote>(1).LastTradePrice,
                () => _client.SubscribeRealtime("NSE", "ABC"), () => _client.UnSubscribeRealtime("NSE", "ABC"));
        }

        [Fact]
        public void SubscribeRealtimeGreeks()
        {
            // A null match counts every push of the callback.
            AssertPushesThenStop("OnRealtimeGreeksResult", null, x => x.Arg<Greeks>(1).Delta,
                () => _client.SubscribeRealtimeGreeks("NSE", "301"), () => _client.UnSubscribeRealtimeGreeks("NSE", "301"));
        }

        [Fact]
        public void SubscribeSnapshot()
        {
            AssertPushesThenStop("OnRealtimeSnapshotResult", null, x => x.Arg<Snapshot>(1).Close,
                () => _client.SubscribeSnapshot("NSE", "ABC", _client.PERIODICITY_MINUTE, 5),
                () => _client.UnSubscribeSnapshot("NSE", "ABC", _client.PERIODICITY_MINUTE, 5));
        }

        [Fact]
        public void SubscribeRealtimeOptionChain()
        {
            // Prices are joined into one string because Distinct compares arrays by reference and
            // would count every push as a change.
            AssertPushesThenStop("OnRealtimeOptionChainResult", null, x => string.Join(",", x.Arg<Quote[]>(1).Select(q => q.LastTradePrice)),
                () => _client.SubscribeRealtimeOptionChain("NSE", "NIFTY", "30DEC2026", "CE", 110, 1),
                () => _client.UnSubscribeRealtimeOptionChain("NSE", "NIFTY", "30DEC2026", "CE", 110, 1));
        }

        [Fact]
        public void SubscribeRealtimeOptionChainGreeks()
        {
            AssertPushesThenStop("OnRealtimeOptionChainGreeksResult", null, x => string.Join(",", x.Arg<GreeksWithQuote[]>(1).Select(q => q.Delta)),
                () => _client.SubscribeRealtimeOptionChainGreeks("NSE", "NIFTY", "30DEC2026", "CE", 100, 0),
                () => _client.UnSubscribeRealtimeOptionChainGreeks("NSE", "NIFTY", "30DEC2026", "CE", 100, 0));
        }

        [Fact]
        public void SubscribeRealtimeGainersLosers()
        {
            // Identifier and price are joined, so a change in ranking or in price counts as a
            // change.
            AssertPushesThenStop("OnRealtimeGainersLosersResult", null, x => string.Join(",", x.Arg<Quote[]>(1).Select(q => q.InstrumentIdentifier + q.LastTradePrice)),
                () => _client.SubscribeRealtimeGainersLosers("NSE", 2), () => _client.UnSubscribeRealtimeGainersLosers("NSE", 2));
        }
    }
}
