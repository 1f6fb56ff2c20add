/*
 * Exposes a market-data client to COM callers. Each public method forwards a request to the one
 * Client held in _client. Each handler attached in Connect turns the client's result objects into
 * Result types, converts DateTime values to unix time, and passes them to the ICallbackService
 * given to Connect, usually as an array plus its length. Connect must run before any request,
 * because the request methods use _client without a null check, and Authenticate must follow it.
 * Subscriptions are kept per exchange in SubscriptionsManager fields that survive Disconnect, so
 * each successful authentication replays them on the current client.
 */
using System;
using syraVikClient;
using syraVikCOMClient.Result;
using syraVikCOMClient.Helpers;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Greeks = syraVikCOMClient.Result.Greeks;
using GreeksWithQuote = syraVikCOMClient.Result.GreeksWithQuote;
using System.Linq;

namespace syraVikCOMClient
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ClientWrapper : IClientWrapper
    {
        #region Public Constants
        /// <summary>
        /// These integers are what callers pass as the periodicity argument. SubscribeSnapshot and
        /// GetSnapshot cast them straight to PeriodicityType, and GetHistory casts them to
        /// HistoryType. Their numbers have to line up with those enums, because no method here
        /// checks the range.
        /// </summary>
        public int PERIODICITY_TICK { get { return 0; } }
        public int PERIODICITY_MINUTE { get { return 1; } }
        public int PERIODICITY_HOUR { get { return 2; } }
        public int PERIODICITY_DAY { get { return 3; } }
        public int PERIODICITY_WEEK { get { return 4; } }
        public int PERIODICITY_MONTH { get { return 5; } }

        public string FREQURENCY_CODE_ANUAL { get { return "A"; } }
        public string FREQURENCY_CODE_QUARTER { get { return "Q"; } }
        public string FREQURENCY_CODE_ANY { get { return "NONE"; } }

        public int SNAPSHOT_TYPE_MINUTE = 1;
        public int SNAPSHOT_TYPE_HOUR = 2;
        #endregion

        #region Private Fields
        /// <summary>
        /// Null until Connect, and null again after Disconnect. Authenticate is the only method
        /// that checks it before use. Every other request method dereferences it directly, so
        /// calling one of them before Connect throws.
        /// </summary>
        private Client _client = null;
        /// <summary>
        /// Written by Authenticate and sent only from there. Connect never reads it, so a key
        /// stored before Connect is not sent until Authenticate is called again.
        /// </summary>
        private string _authenticationKey = "<ACCESS-KEY>";
        /// <summary>
        /// Assigned in Connect before the client exists, so every handler below can call into it
        /// from the first event onward.
        /// </summary>
        private ICallbackService _callbackObject;

        /// <summary>
        /// Each manager maps an exchange name to the values subscribed under it. The value layouts
        /// here are the same ones ResubscribeRealtime unpacks, so a change to a tuple type has to
        /// be made in both the Subscribe methods and the replay.
        /// </summary>
        private SubscriptionsManager<string> _realtimeSubscriptions = new SubscriptionsManager<string>();
        private SubscriptionsManager<string> _realtimeGreeksSubscriptions = new SubscriptionsManager<string>();
        /// <summary>
        /// The tuple holds instrument identifier, periodicity and period. The overloads without a
        /// period store 1 in the third slot.
        /// </summary>
        private SubscriptionsManager<Tuple<string, syraVik.DataStream.PeriodicityType, int>> _snapshotSubscriptions = new SubscriptionsManager<Tuple<string, syraVik.DataStream.PeriodicityType, int>>();
        /// <summary>
        /// The tuple holds product, expiry, option type, strike and depth. Every field must match
        /// for two records to count as the same, and the strike is compared by exact double
        /// equality.
        /// </summary>
        private SubscriptionsManager<Tuple<string, string, string, double, int>> _optionChainSubscriptions = new SubscriptionsManager<Tuple<string, string, string, double, int>>();
        private SubscriptionsManager<Tuple<string, string, string, double, int>> _optionChainGreeksSubscriptions = new SubscriptionsManager<Tuple<string, string, string, double, int>>();
        /// <summary>
        /// The stored value is the count argument, so one exchange can hold several counts at once,
        /// for example 10 and 20.
        /// </summary>
        private SubscriptionsManager<int> _realtimeGainersLosersSubscriptions = new SubscriptionsManager<int> ();
        #endregion

        #region Public Methods
        #region Connection
        /// <summary>
        /// Creates a new Client every time it is called, after disconnecting the one before so that
        /// it neither stays connected nor fires callbacks. All event handlers are attached before
        /// ConnectAsync so that BeginConnect, ConnectFailed and early results are not missed. The
        /// callback object must be set first, because every handler calls it.
        /// </summary>
        public void Connect(ICallbackService callbackObject, string host, int port, bool logEnabled)
        {
            Disconnect();
            _callbackObject = callbackObject;
            _client = new Client(logEnabled);

            _client.BeginConnect += BeginConnect;
            _client.ConnectFailed += ConnectFailed;
            _client.Reconnecting += Reconnecting;
            _client.ConnectComple += ConnectComple;

            _client.AuthenticateResult += AuthenticateResult;
            _client.RequestErrorResult += RequestErrorResult;
            _client.RequestAcceptResult += RequestAcceptResult;

            _client.ExchangesResult += ExchangesResult;
            _client.InstrumentTypesResult += InstrumentTypesResult;
            _client.ProductsResult += ProductsResult;
            _client.ExpiryDatesResult += ExpiryDatesResult;
            _client.StrikePricesResult += StrikePricesResult;
            _client.HistoryOHLCResult += HistoryOHLCResult;
            _client.HistoryTickResult += HistoryTickResult;

            _client.InstrumentsResult += InstrumentsResult;
            _client.InstrumentsOnSearchResult += InstrumentsOnSearchResult;
            _client.LastExchangeMessagesItemResult += LastExchangeMessagesItemResult;
            _client.LastMarketMessagesItemResult += LastMarketMessagesItemResult;
            _client.LastExchangeMessagesResult += LastExchangeMessagesResult;
            _client.LastMarketMessagesResult += LastMarketMessagesResult;
            _client.LastQuoteResult += LastQuoteResult;
            _client.LastQuoteArrayResult += LastQuoteArrayResult;
            // The last-quote option-chain event goes to LastRealtimeOptionChain. That handler tags
            // its results with a string built from the request instead of with RefState.
            _client.LastQuoteOptionChainResult += LastRealtimeOptionChain;
            // This line and the RealtimeSnapshotResult line below both name SnapshotResult. The
            // compiler picks the overload whose argument type matches each event, so historical
            // snapshots reach OnSnapshotResult and streamed ones reach OnRealtimeSnapshotResult.
            _client.SnapshotResult += SnapshotResult;
            _client.RealtimeResult += RealtimeResult;
            _client.RealtimeGreeksResult += RealtimeGreeksResult;
            _client.RealtimeSnapshotResult += SnapshotResult;
            _client.ExchangeSnapshotResult += ExchangeSnapshotResult;
            _client.LimitationResult += LimitationResult;
            _client.ServerInfoResult += _client_ServerInfoResult;
            _client.LastQuoteOptionGreeksResult += LastQuoteOptionGreeksResult;
            _client.LastQuoteArrayOptionGreeksResult += LastQuoteArrayLastQuoteOptionGreeksResult;
            _client.LastQuoteOptionGreeksChainResult += LastQuoteOptionGreeksChainResult;
            _client.LastGainersLosersResult += LastRealtimeGainersLosers;
            _client.RealtimeOptionChainResult += OnRealtimeOptionChainResult;
            _client.RealtimeOptionChainGreeksResult += OnRealtimeOptionChainGreeksResult;
            _client.RealtimeGainersLosersResult += OnRealtimeGainersLosersResult;

            
            ConnectInit();
            // Runs after every handler is attached, so no early event is lost. No key is sent
            // here. Authenticate still has to be called, and only a successful reply to it
            // triggers the replay of stored subscriptions.
            _client.ConnectAsync(host, port); 
        }
        /// <summary>
        /// Detaches exactly the handlers Connect attached, then closes the client. Nothing raised
        /// during or after the close can reach _callbackObject. With no client it does nothing. The
        /// subscription managers are not cleared, so a later Connect followed by Authenticate sends
        /// them again.
        /// </summary>
        public void Disconnect()
        {
            if (_client == null)
                return;

            _client.BeginConnect -= BeginConnect;
            _client.ConnectFailed -= ConnectFailed;
            _client.Reconnecting -= Reconnecting;
            _client.ConnectComple -= ConnectComple;


            _client.AuthenticateResult -= AuthenticateResult;
            _client.RequestErrorResult -= RequestErrorResult;
            _client.RequestAcceptResult -= RequestAcceptResult;

            _client.ExchangesResult -= ExchangesResult;
            _client.InstrumentTypesResult -= InstrumentTypesResult;
            _client.ProductsResult -= ProductsResult;
            _client.ExpiryDatesResult -= ExpiryDatesResult;
            _client.StrikePricesResult -= StrikePricesResult;
            _client.HistoryOHLCResult -= HistoryOHLCResult;
            _client.HistoryTickResult -= HistoryTickResult;

            _client.InstrumentsResult -= InstrumentsResult;
            _client.InstrumentsOnSearchResult -= InstrumentsOnSearchResult;
            _client.LastExchangeMessagesItemResult -= LastExchangeMessagesItemResult;
            _client.LastMarketMessagesItemResult -= LastMarketMessagesItemResult;

            _client.LastExchangeMessagesResult -= LastExchangeMessagesResult;
            _client.LastMarketMessagesResult -= LastMarketMessagesResult;
            _client.LastQuoteResult -= LastQuoteResult;          
            _client.LastQuoteArrayResult -= LastQuoteArrayResult;
            _client.LastQuoteOptionChainResult -= LastRealtimeOptionChain;
            _client.SnapshotResult -= SnapshotResult;
            _client.RealtimeResult -= RealtimeResult;
            _client.RealtimeGreeksResult -= RealtimeGreeksResult;
            _client.RealtimeSnapshotResult -= SnapshotResult;
            _client.ExchangeSnapshotResult -= ExchangeSnapshotResult;
            _client.LimitationResult -= LimitationResult;
            _client.ServerInfoResult -= _client_ServerInfoResult;
            _client.LastQuoteOptionGreeksResult -= LastQuoteOptionGreeksResult;
            _client.LastQuoteArrayOptionGreeksResult -= LastQuoteArrayLastQuoteOptionGreeksResult;
            _client.LastQuoteOptionGreeksChainResult -= LastQuoteOptionGreeksChainResult;
            _client.LastGainersLosersResult -= LastRealtimeGainersLosers;
            _client.RealtimeOptionChainResult -= OnRealtimeOptionChainResult;
            _client.RealtimeOptionChainGreeksResult -= OnRealtimeOptionChainGreeksResult;
            _client.RealtimeGainersLosersResult -= OnRealtimeGainersLosersResult;

            // Handlers are removed before this call so that events raised while the client closes
            // are not delivered.
            _client.Disconnect();
            _client = null;
        }

        /// <summary>
        /// Stores the key whether or not a client exists, but only sends it when one does. The
        /// answer arrives through AuthenticateResult, which on success replays every recorded
        /// subscription.
        /// </summary>
        public void Authenticate(string authenticationKey)
        {
            _authenticationKey = authenticationKey;
            if (_client != null)
                _client.Authenticate(_authenticationKey);
        }
        #endregion
        #region Requests
        /// <summary>
        /// Records the pair first and sends a request only when the manager reports a new entry. A
        /// repeated call for the same exchange and identifier returns without a second request.
        /// Exchange keys compare case-sensitively, so "X" and "x" are two separate entries.
        /// </summary>
        public void SubscribeRealtime(string exchange, string instrumentIdentifier)
        {
            if (!_realtimeSubscriptions.Subscribe(exchange, instrumentIdentifier, x => x == instrumentIdentifier))
                return;

            _client.SubscribeRealtime(exchange, instrumentIdentifier);
        }
        /// <summary>
        /// Contacts the server only when a matching record was removed; pairs that were never
        /// recorded are ignored. Unsubscribing reuses SubscribeRealtime with true appended.
        /// </summary>
        public void UnSubscribeRealtime(string exchange, string instrumentIdentifier)
        {
            if (!_realtimeSubscriptions.UnSubscribe(exchange, x => x == instrumentIdentifier))
                return;

            _client.SubscribeRealtime(exchange, instrumentIdentifier, true);
        }

        /// <summary>
        /// Same deduplication as SubscribeRealtime, keyed by exchange and token.
        /// </summary>
        public void SubscribeRealtimeGreeks(string exchange, string token)
        {
            if (!_realtimeGreeksSubscriptions.Subscribe(exchange, token, x => x == token))
                return;

            _client.SubscribeRealtimeGreeks(exchange, token);
        }

        /// <summary>
        /// Removes the token record and sends the Greeks request with true appended; unknown tokens
        /// are ignored.
        /// </summary>
        public void UnSubscribeRealtimeGreeks(string exchange, string token)
        {
            if (!_realtimeGreeksSubscriptions.UnSubscribe(exchange, x => x == token))
                return;

            _client.SubscribeRealtimeGreeks(exchange, token, true);
        }

        /// <summary>
        /// Stores period 1, so this record is the same one the four-argument overload makes with
        /// period 1. Calling this overload and then the other with period 1 sends one request, not
        /// two.
        /// </summary>
        public void SubscribeSnapshot(string exchange, string instrumentIdentifier, int periodicity)
        {
            var tmpPeriodicity = (syraVik.DataStream.PeriodicityType)periodicity;
            var value = new Tuple<string, syraVik.DataStream.PeriodicityType, int>(instrumentIdentifier, tmpPeriodicity, 1);
            if (!_snapshotSubscriptions.Subscribe(exchange, value, x => x.Item1 == instrumentIdentifier && x.Item2 == tmpPeriodicity && x.Item3 == 1))
                return;
                      
            _client.SubscribeSnapshot(exchange, instrumentIdentifier, tmpPeriodicity, 1 );
        }

        /// <summary>
        /// Each distinct period is its own record. Periods 1 and 5 on the same instrument and
        /// periodicity give two server subscriptions, and each has to be removed separately.
        /// </summary>
        public void SubscribeSnapshot(string exchange, string instrumentIdentifier, int periodicity, int period)
        {
            var tmpPeriodicity = (syraVik.DataStream.PeriodicityType)periodicity;
            var value = new Tuple<string, syraVik.DataStream.PeriodicityType, int>(instrumentIdentifier, tmpPeriodicity, period);
            if (!_snapshotSubscriptions.Subscribe(exchange, value, x => x.Item1 == instrumentIdentifier && x.Item2 == tmpPeriodicity && x.Item3 == period))
                return;
            
            _client.SubscribeSnapshot(exchange, instrumentIdentifier, tmpPeriodicity, period);
        }

        /// <summary>
        /// Removes only the period-1 record. Records for other periods on the same instrument and
        /// periodicity stay subscribed.
        /// </summary>
        public void UnSubscribeSnapshot(string exchange, string instrumentIdentifier, int periodicity)
        {
            var tmpPeriodicity = (syraVik.DataStream.PeriodicityType)periodicity;
            if (!_snapshotSubscriptions.UnSubscribe(exchange, x => x.Item1 == instrumentIdentifier && x.Item2 == tmpPeriodicity && x.Item3 == 1))
                return;

            _client.SubscribeSnapshot(exchange, instrumentIdentifier, tmpPeriodicity, 1, true);
        }
        
        /// <summary>
        /// The period must equal the one used when subscribing, or nothing is removed and no
        /// request is sent.
        /// </summary>
        public void UnSubscribeSnapshot(string exchange, string instrumentIdentifier, int periodicity, int period)
        {
            var tmpPeriodicity = (syraVik.DataStream.PeriodicityType)periodicity;
            if (!_snapshotSubscriptions.UnSubscribe(exchange, x => x.Item1 == instrumentIdentifier && x.Item2 == tmpPeriodicity && x.Item3 == period))
                return;

            _client.SubscribeSnapshot(exchange, instrumentIdentifier, tmpPeriodicity, period, true);
        }

        /// <summary>
        /// A repeat counts as a duplicate only when all five values match. Because strikePrice uses
        /// exact double equality, 100 and 100.0000001 become separate subscriptions.
        /// </summary>
        public void SubscribeRealtimeOptionChain(string exchange, string product, string expiry, string optionType, double strikePrice, int depth)
        {
            var value = new Tuple<string, string, string, double, int>(product, expiry, optionType, strikePrice, depth);
            if (!_optionChainSubscriptions.Subscribe(exchange, value, x => x.Item1 == product && x.Item2 == expiry && x.Item3 == optionType && x.Item4 == strikePrice && x.Item5 == depth))
                return;
            
            _client.SubscribeRealtimeOptionChain(exchange, product, expiry, optionType, strikePrice, depth);
        }
        
        /// <summary>
        /// The same five values, with the same exact strike, must be given to find the record.
        /// Otherwise the call returns without contacting the server.
        /// </summary>
        public void UnSubscribeRealtimeOptionChain(string exchange, string product, string expiry, string optionType, double strikePrice, int depth)
        {
            if (!_optionChainSubscriptions.UnSubscribe(exchange, x => x.Item1 == product && x.Item2 == expiry && x.Item3 == optionType && x.Item4 == strikePrice && x.Item5 == depth))
                return;

            _client.SubscribeRealtimeOptionChain(exchange, product, expiry, optionType, strikePrice, depth, true);
        }
        
        /// <summary>
        /// Kept apart from _optionChainSubscriptions, so the same chain can be subscribed for
        /// quotes and for Greeks at the same time.
        /// </summary>
        public void SubscribeRealtimeOptionChainGreeks(string exchange, string product, string expiry, string optionType, double strikePrice, int depth)
        {
            var value = new Tuple<string, string, string, double, int>(product, expiry, optionType, strikePrice, depth);          
            if (!_optionChainGreeksSubscriptions.Subscribe(exchange, value, x => x.Item1 == product && x.Item2 == expiry && x.Item3 == optionType && x.Item4 == strikePrice && x.Item5 == depth))
                return;
            
            _client.SubscribeRealtimeOptionChainGreeks(exchange, product, expiry, optionType, strikePrice, depth);
        }

        /// <summary>
        /// Removes only the Greeks record. A quote subscription on the same chain is left alone.
        /// </summary>
        public void UnSubscribeRealtimeOptionChainGreeks(string exchange, string product, string expiry, string optionType, double strikePrice, int depth)
        {
            if (!_optionChainGreeksSubscriptions.UnSubscribe(exchange, x => x.Item1 == product && x.Item2 == expiry && x.Item3 == optionType && x.Item4 == strikePrice && x.Item5 == depth))
                return;
                
            _client.SubscribeRealtimeOptionChainGreeks(exchange, product, expiry, optionType, strikePrice, depth, true);
        }

        /// <summary>
        /// Keyed by exchange and count, so counts 10 and 20 on one exchange are two subscriptions.
        /// </summary>
        public void SubscribeRealtimeGainersLosers(string exchange, int count)
        {
            if (!_realtimeGainersLosersSubscriptions.Subscribe(exchange, count, x => x == count))
                return;

            _client.SubscribeRealtimeGainersLosers(exchange, count);
        }

        /// <summary>
        /// The count must match the subscribed one exactly, or no request is sent.
        /// </summary>
        public void UnSubscribeRealtimeGainersLosers(string exchange, int count)
        {
            if (!_realtimeGainersLosersSubscriptions.UnSubscribe(exchange, x => x == count))
                return;

            _client.SubscribeRealtimeGainersLosers(exchange, count, true);
        }

        /// <summary>
        /// A one-off request that is not recorded or replayed. Its answer arrives in
        /// LastRealtimeGainersLosers.
        /// </summary>
        public void GetLastGainersLosers(string exchange, int count)
        {
            _client.GetGainersLosers(exchange, count);
        }

        #region GetHistory


        /// <summary>
        /// Shortest form: period 1, max 0 and no date bounds. The int is cast to HistoryType here,
        /// while the subscription methods cast it to PeriodicityType.
        /// </summary>
        public void GetHistory(int periodicity, string exchange, string instrumentIdentifier)
        {
            _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, 1, 0, null, null);
        }
        /// <summary>
        /// Same defaults as above. requestId is forwarded to the client unchanged.
        /// </summary>
        public void GetHistory(int periodicity, string exchange, string instrumentIdentifier, string requestId)
        {
            _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, 1, 0, null, null, requestId);
        }

        /// <summary>
        /// Only the period changes. max stays 0 and both dates stay null.
        /// </summary>
        public void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period)
        {
            _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, 0, null, null);
        }
        public void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, string requestId)
        {
            _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, 0, null, null, requestId);
        }
        /// <summary>
        /// max is forwarded as given. The overloads without it send 0.
        /// </summary>
        public void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, int max)
        {
            _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, max, null, null);
        }
        public void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, int max, string requestId)
        {
            _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, max, null, null, requestId);
        }
        /// <summary>
        /// Timestamps are unix time, and 0 or a negative value means "not given". If both are over
        /// 0 the range is closed. If only from is over 0 the end is left open. Otherwise from
        /// becomes DateTime.MinValue and to is converted only when it is over 0. Example: from 0
        /// and to 1700000000 sends MinValue to FromUnixTime(1700000000).
        /// </summary>
        public void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, int dateTimeFrom, int dateTimeTo)
        {
            if (dateTimeFrom > 0 && dateTimeTo > 0)   
                _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, 0, UNIX.FromUnixTime(dateTimeFrom), UNIX.FromUnixTime(dateTimeTo));
            else if (dateTimeFrom > 0)
                _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, 0, UNIX.FromUnixTime(dateTimeFrom), default(DateTime?));
            else
                _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, 0, DateTime.MinValue, dateTimeTo > 0 ? UNIX.FromUnixTime(dateTimeTo) : default(DateTime?));
        }
        /// <summary>
        /// Same three-way date handling as the overload above, with requestId passed through in
        /// each branch.
        /// </summary>
        public void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, int dateTimeFrom, int dateTimeTo, string requestId)
        {
            if (dateTimeFrom > 0 && dateTimeTo > 0)
                _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, 0, UNIX.FromUnixTime(dateTimeFrom), UNIX.FromUnixTime(dateTimeTo), requestId);
            else if (dateTimeFrom > 0)
                _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, 0, UNIX.FromUnixTime(dateTimeFrom), default(DateTime?), requestId);
            else
                _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, 0, DateTime.MinValue, dateTimeTo > 0 ? UNIX.FromUnixTime(dateTimeTo) : default(DateTime?), requestId);
        }

        /// <summary>
        /// The isShortIdentifier overloads pass null for a missing requestId, so the flag still
        /// lands in its position in the longer client call.
        /// </summary>
        public void GetHistory(int periodicity, string exchange, string instrumentIdentifier, bool isShortIdentifier)
        {
            _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, 1, 0, null, null, null, isShortIdentifier);
        }

        public void GetHistory(int periodicity, string exchange, string instrumentIdentifier, string requestId, bool isShortIdentifier)
        {
            _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, 1, 0, null, null, requestId, isShortIdentifier);
        }

        public void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, bool isShortIdentifier)
        {
            _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, 0, null, null, null, isShortIdentifier);
        }

        public void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, string requestId, bool isShortIdentifier)
        {
            _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, 0, null, null, requestId, isShortIdentifier);
        }

        public void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, int max, bool isShortIdentifier)
        {
            _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, max, null, null, null, isShortIdentifier);
        }

        public void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, int max, string requestId, bool isShortIdentifier)
        {
            _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, max, null, null, requestId, isShortIdentifier);
        }

        /// <summary>
        /// Same date rules as the unix-time overload above. null fills the requestId position.
        /// </summary>
        public void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, int dateTimeFrom, int dateTimeTo, bool isShortIdentifier)
        {
            if (dateTimeFrom > 0 && dateTimeTo > 0)
                _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, 0, UNIX.FromUnixTime(dateTimeFrom), UNIX.FromUnixTime(dateTimeTo), null, isShortIdentifier);
            else if (dateTimeFrom> 0)
                _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, 0, UNIX.FromUnixTime(dateTimeFrom), default(DateTime?), null, isShortIdentifier);
            else
                _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, 0, DateTime.MinValue, dateTimeTo > 0 ? UNIX.FromUnixTime(dateTimeTo) : default(DateTime?), null, isShortIdentifier);
        }
        
        /// <summary>
        /// The fullest form combines the date branches with both requestId and isShortIdentifier.
        /// </summary>
        public void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, int dateTimeFrom, int dateTimeTo, string requestId, bool isShortIdentifier)
        {
            if (dateTimeFrom > 0 && dateTimeTo > 0)
                _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, 0, UNIX.FromUnixTime(dateTimeFrom), UNIX.FromUnixTime(dateTimeTo), requestId, isShortIdentifier);
            else if(dateTimeFrom > 0)
                _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, 0, UNIX.FromUnixTime(dateTimeFrom), default(DateTime?), requestId, isShortIdentifier);
            else
                _client.GetHistory(exchange, instrumentIdentifier, (syraVik.DataStream.HistoryType)periodicity, period, 0, DateTime.MinValue, dateTimeTo > 0 ? UNIX.FromUnixTime(dateTimeTo) : default(DateTime?), requestId, isShortIdentifier);
        }
        
        #endregion
        #region Dictionaries
        /// <summary>
        /// The dictionary requests return through ExchangesResult, InstrumentTypesResult,
        /// ProductsResult, ExpiryDatesResult and StrikePricesResult. Each of those flattens the
        /// reply to a string array.
        /// </summary>
        public void GetExchanges()
        {
            _client.GetExchanges();
        }

        public void GetInstrumentTypes(string exchange)
        {
            _client.GetInstrumentTypes(exchange);
        }

        public void GetProducts(string exchange, string instrumentType)
        {
            _client.GetProducts(exchange, instrumentType);
        }

        /// <summary>
        /// Passes a null instrument type through the two-argument client call instead of using a
        /// separate overload.
        /// </summary>
        public void GetProducts(string exchange)
        {
            _client.GetProducts(exchange, null);
        }

        public void GetExpiryDates(string exchange, string instrumentType, string product)
        {
            _client.GetExpiryDates(exchange, instrumentType, product);
        }

        /// <summary>
        /// Shorter forms call the client's matching shorter overloads and leave the omitted filters
        /// to them.
        /// </summary>
        public void GetExpiryDates(string exchange, string instrumentType)
        {
            _client.GetExpiryDates(exchange, instrumentType);
        }

        public void GetExpiryDates(string exchange)
        {
            _client.GetExpiryDates(exchange);
        }

        public void GetStrikePrices(string exchange, string instrumentType, string product, string expiry, string optionType)
        {
            _client.GetStrikePrices(exchange, instrumentType, product, expiry, optionType);
        }

        public void GetStrikePrices(string exchange, string instrumentType, string product, string expiry)
        {
            _client.GetStrikePrices(exchange, instrumentType, product, expiry);
        }

        public void GetStrikePrices(string exchange, string instrumentType, string product)
        {
            _client.GetStrikePrices(exchange, instrumentType, product);
        }

        public void GetStrikePrices(string exchange, string instrumentType)
        {
            _client.GetStrikePrices(exchange, instrumentType);
        }

        public void GetStrikePrices(string exchange)
        {
            _client.GetStrikePrices(exchange);
        }

        #endregion
        #region Server Messages

        /// <summary>
        /// Forwarded as is. The replies are converted by the exchange and market message handlers
        /// further down.
        /// </summary>
        public void GetLastExchangesMessage(string exchange)
        {
            _client.GetLastExchangesMessage(exchange);
        }

        public void GetLastMarketMessage(string exchange)
        {
            _client.GetLastMarketMessage(exchange);
        }
        #endregion
        #region Instruments
        /// <summary>
        /// The five filters after exchange are all sent as null.
        /// </summary>
        public void GetInstruments(string exchange)
        {
            _client.GetInstruments(exchange, null, null, null, null, null);
        }
        #endregion
        #region Last Quote
        /// <summary>
        /// The answer arrives in LastQuoteResult as a single Quote.
        /// </summary>
        public void GetLastQuote(string exchange, string instrumentIdentifier)
        {
            _client.GetLastQuote(exchange, instrumentIdentifier);
        }
        public void GetLastQuote(string exchange, string instrumentIdentifier, bool isShortIdentifier)
        {
            _client.GetLastQuote(exchange, instrumentIdentifier, isShortIdentifier);
        }

        /// <summary>
        /// The reply reaches OnServerInfoResult through _client_ServerInfoResult.
        /// </summary>
        public void GetServerInfo()
        {
            _client.GetServerInfo();
        }

        /// <summary>
        /// Splits on commas without trimming, so "A,B" gives A and B, while "A, B" keeps a leading
        /// space on the second item. An empty string still sends a request with an empty list; only
        /// null sends nothing.
        /// </summary>
        public void GetLastQuoteArray(string exchange, string instrumentIdentifiers)
        {
            var items = new List<string>();

            if (!string.IsNullOrEmpty(instrumentIdentifiers))
                items.AddRange(instrumentIdentifiers.Split(new char[] { ',' }));

            if (instrumentIdentifiers != null)
                _client.GetLastQuoteArray(exchange, items);
        }
        /// <summary>
        /// Same splitting rules, plus the short-identifier flag.
        /// </summary>
        public void GetLastQuoteArray(string exchange, string instrumentIdentifiers, bool isShortIdentifiers)
        {
            var items = new List<string>();

            if (!string.IsNullOrEmpty(instrumentIdentifiers))
                items.AddRange(instrumentIdentifiers.Split(new char[] { ',' }));

            if (instrumentIdentifiers != null)
                _client.GetLastQuoteArray(exchange, items, isShortIdentifiers);
        }

        /// <summary>
        /// Returns silently when exchange or product is null or empty. expiry, optionType and
        /// strikePrice are forwarded even when null. The reply is tagged by the string built in
        /// LastRealtimeOptionChain, not by RefState.
        /// </summary>
        public void GetLastQuoteOptionChain(string exchange, string product, string expiry, string optionType, string strikePrice)
        {
            if (string.IsNullOrEmpty(exchange) || string.IsNullOrEmpty(product))
                return;
            _client.GetLastQuoteOptionChain(exchange, product, expiry, optionType, strikePrice);
        }

        /// <summary>
        /// The shorter forms fill the missing trailing filters with null and keep the same guard.
        /// </summary>
        public void GetLastQuoteOptionChain(string exchange, string product, string expiry, string optionType)
        {
            if (string.IsNullOrEmpty(exchange) || string.IsNullOrEmpty(product))
                return;
            _client.GetLastQuoteOptionChain(exchange, product, expiry, optionType, null);
        }

        public void GetLastQuoteOptionChain(string exchange, string product, string expiry)
        {
            if (string.IsNullOrEmpty(exchange) || string.IsNullOrEmpty(product))
                return;
            _client.GetLastQuoteOptionChain(exchange, product, expiry, null, null);
        }

        public void GetLastQuoteOptionChain(string exchange, string product)
        {
            if (string.IsNullOrEmpty(exchange) || string.IsNullOrEmpty(product))
                return;
            _client.GetLastQuoteOptionChain(exchange, product, null, null, null);
        }
        #endregion
        #region Snapshot
        /// <summary>
        /// Splits the identifiers as GetLastQuoteArray does, and casts the periodicity to
        /// PeriodicityType. An empty string sends an empty list; null sends nothing.
        /// </summary>
        public void GetSnapshot(string exchange, string instrumentIdentifiers, int periodicity, int period)
        {
            var items = new List<string>();

            if (!string.IsNullOrEmpty(instrumentIdentifiers))
                items.AddRange(instrumentIdentifiers.Split(new char[] { ',' }));

            if (instrumentIdentifiers != null)
                _client.GetSnapshot(exchange, items, (syraVik.DataStream.PeriodicityType)periodicity, period);
        }
        public void GetSnapshot(string exchange, string instrumentIdentifiers, int periodicity, int period, bool isShortIdentifiers)
        {
            var items = new List<string>();

            if (!string.IsNullOrEmpty(instrumentIdentifiers))
                items.AddRange(instrumentIdentifiers.Split(new char[] { ',' }));

            if (instrumentIdentifiers != null)
                _client.GetSnapshot(exchange, items, (syraVik.DataStream.PeriodicityType)periodicity, period, isShortIdentifiers);
        }

        #endregion
        #region ExchangeSnapshots
        /// <summary>
        /// Every GetExchangeSnapshots overload returns silently for a null or empty exchange. Each
        /// one passes null in the positions of any omitted periodicity, period or instrumentType,
        /// so the client sees the same argument order throughout.
        /// </summary>
        public void GetExchangeSnapshots(string exchange, string periodicity, int period, string instrumentType, DateTime from, DateTime to)
        {
            if (string.IsNullOrEmpty(exchange))
                return;

            _client.GetExchangeSnapshots(exchange, periodicity, period, instrumentType, from, to);
        }
        /// <summary>
        /// Without an end time, only the start is sent, through the client's five-argument form.
        /// </summary>
        public void GetExchangeSnapshots(string exchange, string periodicity, int period, string instrumentType, DateTime from)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, periodicity, period, instrumentType, from);
        }
        public void GetExchangeSnapshots(string exchange, string periodicity, int period, string instrumentType)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, periodicity, period, instrumentType);
        }
        public void GetExchangeSnapshots(string exchange, string periodicity, int period)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, periodicity, period);
        }
        public void GetExchangeSnapshots(string exchange, string periodicity)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, periodicity);
        }
        public void GetExchangeSnapshots(string exchange)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange);
        }
        /// <summary>
        /// periodicity is sent as null, so only period, instrument type and the range narrow the
        /// request.
        /// </summary>
        public void GetExchangeSnapshots(string exchange, int period,string instrumentType, DateTime from, DateTime to)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, null, period, instrumentType, from, to);
        }
        /// <summary>
        /// period is sent as null here, which relies on the client taking a nullable period.
        /// </summary>
        public void GetExchangeSnapshots(string exchange, string periodicity, string instrumentType, DateTime from, DateTime to)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, periodicity, null, instrumentType, from, to);
        }
        public void GetExchangeSnapshots(string exchange, string periodicity, int period, DateTime from, DateTime to)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, periodicity, period, null, from, to);
        }
        /// <summary>
        /// Only the instrument type and the range are given; periodicity and period are both null.
        /// </summary>
        public void GetExchangeSnapshots(string exchange, string instrumentType, DateTime from, DateTime to)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, null, null, instrumentType, from, to);
        }
        public void GetExchangeSnapshots(string exchange, int period, DateTime from, DateTime to)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, null, period, null, from, to);
        }
        public void GetExchangeSnapshots(string exchange, int period, string instrumentType, DateTime from)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, null, period, instrumentType, from);
        }
        public void GetExchangeSnapshots(string exchange, string periodicity, string instrumentType, DateTime from)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, periodicity, null, instrumentType, from);
        }
        public void GetExchangeSnapshots(string exchange, string periodicity, int period, DateTime from)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, periodicity, period, null, from);
        }
        /// <summary>
        /// Only the range narrows the request; the three filters before it are null.
        /// </summary>
        public void GetExchangeSnapshots(string exchange, DateTime from, DateTime to)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, null, null, null, from, to);
        }
        public void GetExchangeSnapshots(string exchange, string instrumentType, DateTime from)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, null, null, instrumentType, from);
        }
        public void GetExchangeSnapshots(string exchange, string periodicity, string instrumentType)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, periodicity, null, instrumentType);
        }
        public void GetExchangeSnapshots(string exchange, int period, DateTime from)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, null, period, null, from);
        }
        public void GetExchangeSnapshots(string exchange, int period, string instrumentType)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, null, period, instrumentType);
        }
        /// <summary>
        /// The four-argument client form is used, with null periodicity and instrument type.
        /// </summary>
        public void GetExchangeSnapshots(string exchange, int period)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, null, period, null);
        }
        public void GetExchangeSnapshots(string exchange, DateTime from)
        {
            if (string.IsNullOrEmpty(exchange))
                return;
            _client.GetExchangeSnapshots(exchange, null, null, null, from);
        }
        #endregion

        #region Other
        /// <summary>
        /// The xml flag is forwarded unchanged. The reply is assembled in LimitationResult.
        /// </summary>
        public void GetLimitation(bool xml)
        {
            _client.GetLimitation(xml);
        }
        #endregion
        #region Greeks
        /// <summary>
        /// A single token. The reply comes back through LastQuoteOptionGreeksResult.
        /// </summary>
        public void GetLastQuoteOptionGreeks(string exchange, string token)
        {
            _client.GetLastQuoteOptionGreeks(exchange, token);
        }

        /// <summary>
        /// Tokens are split like instrument identifiers: commas only, no trimming. An empty string
        /// sends an empty list, and null sends nothing.
        /// </summary>
        public void GetLastQuoteArrayOptionGreeks(string exchange, string tokens)
        {
            var items = new List<string>();

            if (!string.IsNullOrEmpty(tokens))
                items.AddRange(tokens.Split(new char[] { ',' }));

            if (tokens != null)
                _client.GetLastQuoteArrayOptionGreeks(exchange, items);
        }

        /// <summary>
        /// The reply is mapped to GreeksWithQuote entries by LastQuoteOptionGreeksChainResult.
        /// </summary>
        public void GetLastQuoteOptionGreeksChain(string exchange, string product)
        {
            _client.GetLastQuoteOptionGreeksChain(exchange, product);
        }
        #endregion
        #endregion

        #endregion

        #region Private Methods
        /// <summary>
        /// Sends every recorded subscription again. It is called
        /// after a successful authentication. The exchange key and stored values are replayed
        /// exactly as first recorded.
        /// </summary>
        private void ResubscribeRealtime ()
        {
            // Each manager's lock is held for its whole replay, so a subscribe or unsubscribe from
            // another thread on that manager waits until the replay ends.
            _realtimeSubscriptions.ForAll((key, itm) =>
            {
                _client.SubscribeRealtime(key, itm);
            });

            _realtimeGreeksSubscriptions.ForAll((key, itm) =>
            {
                _client.SubscribeRealtimeGreeks(key, itm);
            });

            _snapshotSubscriptions.ForAll((key, itm) =>
            {
                // The period comes from the tuple, so records made by the overloads without a
                // period replay with 1, just as they were first sent.
                _client.SubscribeSnapshot(key, itm.Item1, itm.Item2, itm.Item3);
            });

            _optionChainSubscriptions.ForAll((key, itm) =>
            {
                // The tuple fields are unpacked in the order SubscribeRealtimeOptionChain stored
                // them: product, expiry, option type, strike, depth.
                _client.SubscribeRealtimeOptionChain(key, itm.Item1, itm.Item2, itm.Item3, itm.Item4, itm.Item5);
            });

            _optionChainGreeksSubscriptions.ForAll((key, itm) =>
            {
                _client.SubscribeRealtimeOptionChainGreeks(key, itm.Item1, itm.Item2, itm.Item3, itm.Item4, itm.Item5);
            });

            _realtimeGainersLosersSubscriptions.ForAll((key, itm) =>
            {
                // The stored value is the count, so each recorded count is replayed as its own
                // request.
                _client.SubscribeRealtimeGainersLosers(key, itm);
            });
        }

        #region RealtimeOptionChain
        /// <summary>
        /// Maps each streamed chain item to a Quote, converting both times with ToUnixTime. It
        /// passes the request's RefState, the array and its length. An empty result still reaches
        /// the callback with length 0.
        /// </summary>
        void OnRealtimeOptionChainResult(object sender, syraVik.DataStream.DS_RealtimeOptionChainResult value)
        {
            var result = value.Result.Select(itm => new Quote()
            {
                AverageTradedPrice = itm.AverageTradedPrice,
                BuyPrice = itm.BuyPrice,
                BuyQty = itm.BuyQty,
                Close = itm.Close,
                Exchange = itm.Exchange,
                High = itm.High,
                InstrumentIdentifier = itm.InstrumentIdentifier,
                LastTradePrice = itm.LastTradePrice,
                LastTradeQty = itm.LastTradeQty,
                LastTradeTime = itm.LastTradeTime.ToUnixTime(),
                Low = itm.Low,
                Open = itm.Open,
                OpenInterest = itm.OpenInterest,
                PreOpen = itm.PreOpen,
                QuotationLot = itm.QuotationLot,
                SellPrice = itm.SellPrice,
                SellQty = itm.SellQty,
                ServerTime = itm.ServerTime.ToUnixTime(),
                TotalQtyTraded = itm.TotalQtyTraded,
                Value = itm.Value,
                BackadjustedInstrumentIdentifier = itm.BackadjustedInstrumentIdentifier,
                OpenInterestChange = itm.OpenInterestChange,
                PriceChange = itm.PriceChange,
                PriceChangePercentage = itm.PriceChangePercentage
            }).ToArray();

            _callbackObject.OnRealtimeOptionChainResult(value.Request.RefState, result, result.Length);
        }
        /// <summary>
        /// Fills both the quote fields and the Greek fields of GreeksWithQuote from each item of
        /// the streamed option chain.
        /// </summary>
        void OnRealtimeOptionChainGreeksResult(object sender, syraVik.DataStream.DS_RealtimeOptionChainGreeksResult value)
        {
            var result = value.Result.Select(itm => new GreeksWithQuote()
            {
                AverageTradedPrice = itm.AverageTradedPrice,
                BuyPrice = itm.BuyPrice,
                BuyQty = itm.BuyQty,
                Close = itm.Close,
                Exchange = itm.Exchange,
                High = itm.High,
                InstrumentIdentifier = itm.InstrumentIdentifier,
                LastTradePrice = itm.LastTradePrice,
                LastTradeQty = itm.LastTradeQty,
                LastTradeTime = itm.LastTradeTime.ToUnixTime(),
                Low = itm.Low,
                Open = itm.Open,
                OpenInterest = itm.OpenInterest,
                PreOpen = itm.PreOpen,
                QuotationLot = itm.QuotationLot,
                SellPrice = itm.SellPrice,
                SellQty = itm.SellQty,
                TotalQtyTraded = itm.TotalQtyTraded,
                Value = itm.Value,
                Charm = itm.Charm,
                Color = itm.Color,
                DTR = itm.DTR,
                Delta = itm.Delta,
                Gamma = itm.Gamma,
                IV = itm.IV,
                IVVwap = itm.IVVwap,
                Speed = itm.Speed,
                Theta = itm.Theta,
                ThetaGammaRatio = itm.ThetaGammaRatio,
                ThetaVegaRatio = itm.ThetaVegaRatio,
                Vanna = itm.Vanna,
                Vega = itm.Vega,
                Veta = itm.Veta,
                Volga = itm.Volga,
                Zomma = itm.Zomma,
                PriceChangePercentage = itm.PriceChangePercentage,
                OpenInterestChange = itm.OpenInterestChange,
                PriceChange = itm.PriceChange
            }).ToArray();
            // The tag comes from value.Request.RefState, like the other streamed array handlers,
            // rather than from value.RefState.
            _callbackObject.OnRealtimeOptionChainGreeksResult(value.Request.RefState, result, result.Length);
        }
        /// <summary>
        /// Streamed gainers and losers, mapped field by field in the same way as
        /// LastRealtimeGainersLosers maps the one-off reply.
        /// </summary>
        void OnRealtimeGainersLosersResult(object sender, syraVik.DataStream.DS_RealtimeGainersLosersResult value)
        {
            var result = value.Result.Select(itm => new Quote()
            {
                AverageTradedPrice = itm.AverageTradedPrice,
                BuyPrice = itm.BuyPrice,
                BuyQty = itm.BuyQty,
                Close = itm.Close,
                Exchange = itm.Exchange,
                High = itm.High,
                InstrumentIdentifier = itm.InstrumentIdentifier,
                LastTradePrice = itm.LastTradePrice,
                LastTradeQty = itm.LastTradeQty,
                LastTradeTime = itm.LastTradeTime.ToUnixTime(),
                Low = itm.Low,
                Open = itm.Open,
                OpenInterest = itm.OpenInterest,
                PreOpen = itm.PreOpen,
                QuotationLot = itm.QuotationLot,
                SellPrice = itm.SellPrice,
                SellQty = itm.SellQty,
                ServerTime = itm.ServerTime.ToUnixTime(),
                TotalQtyTraded = itm.TotalQtyTraded,
                Value = itm.Value,
                BackadjustedInstrumentIdentifier = itm.BackadjustedInstrumentIdentifier,
                OpenInterestChange = itm.OpenInterestChange,
                PriceChange = itm.PriceChange,
                PriceChangePercentage = itm.PriceChangePercentage
            }).ToArray();
            _callbackObject.OnRealtimeGainersLosersResult(value.Request.RefState, result, result.Length);
        }
        #endregion
        #region Realtime Handlers
        /// <summary>
        /// One Quote per update, tagged with the result's own RefState. LastTradeTime and
        /// ServerTime are converted to unix time.
        /// </summary>
        void RealtimeResult(object sender, syraVik.DataStream.DS_RealtimeResult value)
        {
            _callbackObject.OnRealtimeResult(value.RefState, new Quote
            {
                AverageTradedPrice = value.AverageTradedPrice,
                BuyPrice = value.BuyPrice,
                BuyQty = value.BuyQty,
                Close = value.Close,
                Exchange = value.Exchange,
                High = value.High,
                InstrumentIdentifier = value.InstrumentIdentifier,
                LastTradePrice = value.LastTradePrice,
                LastTradeQty = value.LastTradeQty,
                LastTradeTime = value.LastTradeTime.ToUnixTime(),
                Low = value.Low,
                Open = value.Open,
                OpenInterest = value.OpenInterest,
                PreOpen = value.PreOpen,
                QuotationLot = value.QuotationLot,
                SellPrice = value.SellPrice,
                SellQty = value.SellQty,
                ServerTime = value.ServerTime.ToUnixTime(),
                TotalQtyTraded = value.TotalQtyTraded,
                Value = value.Value,
                BackadjustedInstrumentIdentifier = value.BackadjustedInstrumentIdentifier,
                OpenInterestChange = value.OpenInterestChange,
                PriceChange = value.PriceChange,
                PriceChangePercentage = value.PriceChangePercentage
            });
        }
        /// <summary>
        /// Handles streamed snapshots. Periodicity is narrowed to a byte for the Snapshot type, and
        /// Period is copied unchanged.
        /// </summary>
        void SnapshotResult(object sender, syraVik.DataStream.DS_RealtimeSnapshotResult value)
        {
            _callbackObject.OnRealtimeSnapshotResult(value.RefState, new Snapshot
            {
                Close = value.Close,
                Exchange = value.Exchange,
                High = value.High,
                InstrumentIdentifier = value.InstrumentIdentifier,
                LastTradeTime = value.LastTradeTime.ToUnixTime(),
                Low = value.Low,
                Open = value.Open,
                OpenInterest = value.OpenInterest,
                Periodicity = (byte)value.Periodicity,
                TradedQty = value.TradedQty,
                Period = value.Period
            });
        }
        /// <summary>
        /// One Greeks object per streamed update, with Timestamp converted to unix time.
        /// </summary>
        void RealtimeGreeksResult(object sender, syraVik.DataStream.DS_RealtimeGreeksResult value)
        {
            _callbackObject.OnRealtimeGreeksResult(value.RefState, new Greeks
            {
                Exchange = value.Exchange,
                Timestamp = value.Timestamp.ToUnixTime(),
                Token = value.Token,

                Charm = value.Charm,
                Color = value.Color,
                DTR = value.DTR,
                Delta = value.Delta,
                Gamma = value.Gamma,
                IV = value.IV,
                IVVwap = value.IVVwap,
                Speed = value.Speed,
                Theta = value.Theta,
                ThetaGammaRatio = value.ThetaGammaRatio,
                ThetaVegaRatio = value.ThetaVegaRatio,
                Vanna = value.Vanna,
                Vega = value.Vega,
                Veta = value.Veta,
                Volga = value.Volga,
                Zomma = value.Zomma
            });
        }

        #endregion
        #region Get Response Handlers
        /// <summary>
        /// Answer to GetLastQuote, mapped the same way as the streamed RealtimeResult.
        /// </summary>
        void LastQuoteResult(object sender, syraVik.DataStream.DS_LastQuoteResult value)
        {
            _callbackObject.OnLastQuoteResult(value.RefState, new Quote
            {
                AverageTradedPrice = value.AverageTradedPrice,
                BuyPrice = value.BuyPrice,
                BuyQty = value.BuyQty,
                Close = value.Close,
                Exchange = value.Exchange,
                High = value.High,
                InstrumentIdentifier = value.InstrumentIdentifier,
                LastTradePrice = value.LastTradePrice,
                LastTradeQty = value.LastTradeQty,
                LastTradeTime = value.LastTradeTime.ToUnixTime(),
                Low = value.Low,
                Open = value.Open,
                OpenInterest = value.OpenInterest,
                PreOpen = value.PreOpen,
                QuotationLot = value.QuotationLot,
                SellPrice = value.SellPrice,
                SellQty = value.SellQty,
                ServerTime = value.ServerTime.ToUnixTime(),
                TotalQtyTraded = value.TotalQtyTraded,
                Value = value.Value,
                BackadjustedInstrumentIdentifier = value.BackadjustedInstrumentIdentifier,
                OpenInterestChange = value.OpenInterestChange,
                PriceChange = value.PriceChange,
                PriceChangePercentage = value.PriceChangePercentage
            });
        }
        /// <summary>
        /// Builds a list in a loop and copies it to an array, because the callback takes an array
        /// together with its count.
        /// </summary>
        void LastQuoteArrayResult(object sender, syraVik.DataStream.DS_LastQuoteArrayResult value)
        {
            var result = new List<Quote>();

            foreach (var itm in value.Result)
                result.Add(new Quote
                {
                    AverageTradedPrice = itm.AverageTradedPrice,
                    BuyPrice = itm.BuyPrice,
                    BuyQty = itm.BuyQty,
                    Close = itm.Close,
                    Exchange = itm.Exchange,
                    High = itm.High,
                    InstrumentIdentifier = itm.InstrumentIdentifier,
                    LastTradePrice = itm.LastTradePrice,
                    LastTradeQty = itm.LastTradeQty,
                    LastTradeTime = itm.LastTradeTime.ToUnixTime(),
                    Low = itm.Low,
                    Open = itm.Open,
                    OpenInterest = itm.OpenInterest,
                    PreOpen = itm.PreOpen,
                    QuotationLot = itm.QuotationLot,
                    SellPrice = itm.SellPrice,
                    SellQty = itm.SellQty,
                    ServerTime = itm.ServerTime.ToUnixTime(),
                    TotalQtyTraded = itm.TotalQtyTraded,
                    Value = itm.Value,
                    BackadjustedInstrumentIdentifier = itm.BackadjustedInstrumentIdentifier,
                    OpenInterestChange = itm.OpenInterestChange,
                    PriceChange = itm.PriceChange,
                    PriceChangePercentage = itm.PriceChangePercentage
                });
            var results = result.ToArray();
            _callbackObject.OnLastQuoteArrayResult(value.RefState, results, results.Length);
        }

        /// <summary>
        /// Answer to GetLastGainersLosers, tagged with the request's RefState.
        /// </summary>
        void LastRealtimeGainersLosers(object sender, syraVik.DataStream.DS_LastGainersLosersResult value)
        {
            var result = value.Result.Select(itm => new Quote()
            {
                AverageTradedPrice = itm.AverageTradedPrice,
                BuyPrice = itm.BuyPrice,
                BuyQty = itm.BuyQty,
                Close = itm.Close,
                Exchange = itm.Exchange,
                High = itm.High,
                InstrumentIdentifier = itm.InstrumentIdentifier,
                LastTradePrice = itm.LastTradePrice,
                LastTradeQty = itm.LastTradeQty,
                LastTradeTime = itm.LastTradeTime.ToUnixTime(),
                Low = itm.Low,
                Open = itm.Open,
                OpenInterest = itm.OpenInterest,
                PreOpen = itm.PreOpen,
                QuotationLot = itm.QuotationLot,
                SellPrice = itm.SellPrice,
                SellQty = itm.SellQty,
                ServerTime = itm.ServerTime.ToUnixTime(),
                TotalQtyTraded = itm.TotalQtyTraded,
                Value = itm.Value,
                BackadjustedInstrumentIdentifier = itm.BackadjustedInstrumentIdentifier,
                OpenInterestChange = itm.OpenInterestChange,
                PriceChange = itm.PriceChange,
                PriceChangePercentage = itm.PriceChangePercentage
            }).ToArray();
            _callbackObject.OnLastGainersLosersResult(value.Request.RefState, result, result.Length);
        }

        /// <summary>
        /// Answer to GetLastQuoteOptionChain. The quotes are mapped as elsewhere, but the first
        /// callback argument is a string built from the request.
        /// </summary>
        void LastRealtimeOptionChain(object sender, syraVik.DataStream.DS_LastQuoteOptionChainResult value)
        {
            var result = value.Result.Select(itm => new Quote()
            {
                AverageTradedPrice = itm.AverageTradedPrice,
                BuyPrice = itm.BuyPrice,
                BuyQty = itm.BuyQty,
                Close = itm.Close,
                Exchange = itm.Exchange,
                High = itm.High,
                InstrumentIdentifier = itm.InstrumentIdentifier,
                LastTradePrice = itm.LastTradePrice,
                LastTradeQty = itm.LastTradeQty,
                LastTradeTime = itm.LastTradeTime.ToUnixTime(),
                Low = itm.Low,
                Open = itm.Open,
                OpenInterest = itm.OpenInterest,
                PreOpen = itm.PreOpen,
                QuotationLot = itm.QuotationLot,
                SellPrice = itm.SellPrice,
                SellQty = itm.SellQty,
                ServerTime = itm.ServerTime.ToUnixTime(),
                TotalQtyTraded = itm.TotalQtyTraded,
                Value = itm.Value,
                BackadjustedInstrumentIdentifier = itm.BackadjustedInstrumentIdentifier,
                OpenInterestChange = itm.OpenInterestChange,
                PriceChange = itm.PriceChange,
                PriceChangePercentage = itm.PriceChangePercentage
            }).ToArray();

            // Joins the request fields with '-' and upper-cases the result; string.Join treats
            // null fields as empty. Example: exchange "x", product "abc" and no other filters give
            // "GETLASTQUOTEOPTIONCHAIN-X-ABC---". This string takes the place of RefState.
            var requestString = string.Join("-", new string[]
            {
                "GetLastQuoteOptionChain",
                value.Request.Exchange,
                value.Request.Product,
                value.Request.Expiry,
                value.Request.OptionType,
                value.Request.StrikePrice
            }).ToUpper();

            _callbackObject.OnLastQuoteOptionChainResult(requestString, result, result.Length);
        }
        /// <summary>
        /// Two-level mapping. Each group keeps its LastTradeTime as given and gets its own
        /// SnapshotItem array, whose times are converted. The callback receives the number of
        /// groups, not the total number of items.
        /// </summary>
        void ExchangeSnapshotResult(object sender, syraVik.DataStream.DS_ExchangeSnapshotResult value)
        {
            var resultGrouped = value.Result.Select(exchangeSnapshot => new ExchangeSnapshot()
            {
                LastTradeTime = exchangeSnapshot.LastTradeTime,
                SnapshotItems = exchangeSnapshot.Result.Select(snapshot => new SnapshotItem
                {
                    Close = snapshot.Close,
                    Exchange = snapshot.Exchange,
                    High = snapshot.High,
                    InstrumentIdentifier = snapshot.InstrumentIdentifier,
                    TradedQty = snapshot.TradedQty,
                    LastTradeTime = snapshot.LastTradeTime.ToUnixTime(),
                    Low = snapshot.Low,
                    Open = snapshot.Open,
                    OpenInterest = snapshot.OpenInterest,
                    BackadjustedInstrumentIdentifier = snapshot.BackadjustedInstrumentIdentifier
                }).ToArray()
            }).ToArray();
            _callbackObject.OnExchangeSnapshotResult(value.Request.RefState, resultGrouped, resultGrouped.Length);
        }

        /// <summary>
        /// Answer to GetSnapshot. Each result item becomes a SnapshotItem with its LastTradeTime in
        /// unix time.
        /// </summary>
        void SnapshotResult(object sender, syraVik.DataStream.DS_SnapshotResult value)
        {
            var results = new List<SnapshotItem>();
            foreach (var itm in value.Result)
            {
                results.Add(new SnapshotItem
                {
                    Close = itm.Close,
                    Exchange = itm.Exchange,
                    High = itm.High,
                    InstrumentIdentifier = itm.InstrumentIdentifier,
                    TradedQty = itm.TradedQty,
                    LastTradeTime = itm.LastTradeTime.ToUnixTime(),
                    Low = itm.Low,
                    Open = itm.Open,
                    OpenInterest = itm.OpenInterest,
                    BackadjustedInstrumentIdentifier = itm.BackadjustedInstrumentIdentifier
                });
            }
            var result = results.ToArray();   

            _callbackObject.OnSnapshotResult(value.RefState, result, result.Length);
        }

        /// <summary>
        /// Converts the full market message list. The single-item event is handled by
        /// LastMarketMessagesItemResult.
        /// </summary>
        void LastMarketMessagesResult(object sender, syraVik.DataStream.DS_LastMarketMessagesResult value)
        {
            var results = new List<MarketMessage>();
            foreach (var itm in value.Result)
            {
                results.Add(new MarketMessage
                {
                    Exchange = itm.Exchange,
                    MarketType = itm.MarketType,
                    ServerTime = itm.ServerTime.ToUnixTime(),
                    SessionID = itm.SessionID
                });
            }
            var result = results.ToArray();

            _callbackObject.OnLastMarketMessagesResult(value.RefState, result, result.Length);
        }

        /// <summary>
        /// Converts the full exchange message list. The single-item event is handled by
        /// LastExchangeMessagesItemResult.
        /// </summary>
        void LastExchangeMessagesResult(object sender, syraVik.DataStream.DS_LastExchangeMessagesResult value)
        {
            var results = new List<ExchangeMessage>();
            foreach (var itm in value.Result)
            {
                results.Add(new ExchangeMessage
                {
                    Exchange = itm.Exchange,
                    Identifier = itm.Identifier,
                    Message = itm.Message,
                    ServerTime = itm.ServerTime.ToUnixTime()
                });
            }
            var result = results.ToArray();

            _callbackObject.OnLastExchangeMessagesResult(value.RefState, result, result.Length);
        }

        /// <summary>
        /// Delivers one market message through a separate callback from the list form.
        /// </summary>
        void LastMarketMessagesItemResult(object sender, syraVik.DataStream.DS_LastMarketMessagesResultItem value)
        {
            _callbackObject.OnLastMarketMessageResult(value.RefState, new MarketMessage
            {
                Exchange = value.Exchange,
                MarketType = value.MarketType,
                ServerTime = value.ServerTime.ToUnixTime(),
                SessionID = value.SessionID
            });
        }

        /// <summary>
        /// Delivers one exchange message through a separate callback from the list form.
        /// </summary>
        void LastExchangeMessagesItemResult(object sender, syraVik.DataStream.DS_LastExchangeMessagesResultItem value)
        {
            _callbackObject.OnLastExchangeMessageResult(value.RefState, new ExchangeMessage
            {
                Exchange = value.Exchange,
                Identifier = value.Identifier,
                Message = value.Message,
                ServerTime = value.ServerTime.ToUnixTime()
            });
        }

        /// <summary>
        /// Instrument fields are copied as they are; none of them goes through ToUnixTime here.
        /// </summary>
        void InstrumentsResult(object sender, syraVik.DataStream.DS_InstrumentsResult value)
        {
            var results = new List<Instrument>();
            foreach (var itm in value.Result)
            {
                results.Add(new Instrument
                {
                    Expiry = itm.Expiry,
                    Identifier = itm.Identifier,
                    IndexName = itm.IndexName,
                    Name = itm.Name,
                    OptionType = itm.OptionType,
                    PriceQuotationUnit = itm.PriceQuotationUnit,
                    Product = itm.Product,
                    ProductMonth = itm.ProductMonth,
                    StrikePrice = itm.StrikePrice,
                    UnderlyingAsset = itm.UnderlyingAsset,
                    UnderlyingAssetExpiry = itm.UnderlyingAssetExpiry
                });
            }
            var result = results.ToArray();

            _callbackObject.OnInstrumentsResult(value.RefState, result, result.Length);
        }

        /// <summary>
        /// Same mapping as InstrumentsResult. The callback also gets the request's exchange and
        /// search text, so the caller can tell which search this answers.
        /// </summary>
        void InstrumentsOnSearchResult(object sender, syraVik.DataStream.DS_InstrumentsOnSearchResult value)
        {
            var results = new List<Instrument>();
            foreach (var itm in value.Result)
            {
                results.Add(new Instrument
                {
                    Expiry = itm.Expiry,
                    Identifier = itm.Identifier,
                    IndexName = itm.IndexName,
                    Name = itm.Name,
                    OptionType = itm.OptionType,
                    PriceQuotationUnit = itm.PriceQuotationUnit,
                    Product = itm.Product,
                    ProductMonth = itm.ProductMonth,
                    StrikePrice = itm.StrikePrice,
                    UnderlyingAsset = itm.UnderlyingAsset,
                    UnderlyingAssetExpiry = itm.UnderlyingAssetExpiry
                });
            }
            var result = results.ToArray();

            _callbackObject.OnInstrumentsOnSearchResult(value.RefState, value.Request.Exchange, value.Request.Search, result, result.Length);
        }

        /// <summary>
        /// Sends the tick rows together with an echo of the request. The echo's From and To are
        /// converted to unix time and its periodicity is narrowed to a byte. userState is the
        /// client's third handler argument, passed on unchanged.
        /// </summary>
        void HistoryTickResult(object sender, syraVik.DataStream.DS_HistoryTickResult value, string userState)
        {
            var results = new List<HistoryTick>();
            foreach (var itm in value.Result)
            {
                results.Add(new HistoryTick
                {
                    BuyPrice = itm.BuyPrice,
                    BuyQty = itm.BuyQty,
                    LastTradePrice = itm.LastTradePrice,
                    LastTradeTime = itm.LastTradeTime.ToUnixTime(),
                    OpenInterest = itm.OpenInterest,
                    QuotationLot = itm.QuotationLot,
                    SellPrice = itm.SellPrice,
                    SellQty = itm.SellQty,
                    TradedQty = itm.TradedQty
                });
            }

            var request = new HistoryRequest
            {
                Exchange = value.Request.Exchange,
                From = value.Request.From.ToUnixTime(),
                InstrumentIdentifier = value.Request.InstrumentIdentifier,
                Max = value.Request.Max,
                Period = value.Request.Period,
                Periodicity = (byte)value.Request.Periodicity,
                To = value.Request.To.ToUnixTime()
            };

            var result = results.ToArray();
            _callbackObject.OnHistoryTickResult(value.RefState, request, result, result.Length, userState);
        }

        /// <summary>
        /// Fills an array sized from Result.Count by index. A count of 0 gives an empty array and a
        /// callback with length 0.
        /// </summary>
        void HistoryOHLCResult(object sender, syraVik.DataStream.DS_HistoryOHLCResult value, string userState)
        {
            var results = new HistoryOHLC[value.Result.Count];
            for (int i = 0; i < value.Result.Count; i++)
            {
                var item = value.Result[i];
                results[i] = new HistoryOHLC
                {
                    Close = item.Close,
                    High = item.High,
                    LastTradeTime = item.LastTradeTime.ToUnixTime(),
                    Low = item.Low,
                    Open = item.Open,
                    OpenInterest = item.OpenInterest,
                    QuotationLot = item.QuotationLot,
                    TradedQty = item.TradedQty
                };
            }

            // The request echo is built the same way as in HistoryTickResult.
            var request = new HistoryRequest
            {
                Exchange = value.Request.Exchange,
                From = value.Request.From.ToUnixTime(),
                InstrumentIdentifier = value.Request.InstrumentIdentifier,
                Max = value.Request.Max,
                Period = value.Request.Period,
                Periodicity = (byte)value.Request.Periodicity,
                To = value.Request.To.ToUnixTime()
            };


            _callbackObject.OnHistoryOHLCResult(value.RefState, request, results, results.Length, userState);
        }

        /// <summary>
        /// Keeps only each entry's Value string.
        /// </summary>
        void ExchangesResult(object sender, syraVik.DataStream.DS_ExchangesResult value)
        {
            var results = new List<string>();
            foreach (var itm in value.Result)
            {
                results.Add(itm.Value);
            }
            var result = results.ToArray();

            _callbackObject.OnExchangesResult(value.RefState, result, result.Length);
        }

        /// <summary>
        /// The dictionary handlers from here down project each entry to its Value and send the
        /// array with its length.
        /// </summary>
        void InstrumentTypesResult(object sender, syraVik.DataStream.DS_InstrumentTypesResult value)
        {
            var result = value.Result.Select(x => x.Value).ToArray();
            _callbackObject.OnInstrumentsTypesResult(value.RefState, result, result.Length);
        }

        void ProductsResult(object sender, syraVik.DataStream.DS_ProductsResult value)
        {
            var result = value.Result.Select(x => x.Value).ToArray();
            _callbackObject.OnProductsResult(value.RefState, result, result.Length);
        }

        void ExpiryDatesResult(object sender, syraVik.DataStream.DS_ExpiryDatesResult value)
        {
            var result = value.Result.Select(x => x.Value).ToArray();
            _callbackObject.OnExpiryDatesResult(value.RefState, result, result.Length);
        }

        void StrikePricesResult(object sender, syraVik.DataStream.DS_StrikePricesResult value)
        {
            var result = value.Result.Select(x => x.Value).ToArray();
            _callbackObject.OnStrikePricesResult(value.RefState, result, result.Length);
        }

        /// <summary>
        /// Each optional section is checked on its own, so a missing one leaves defaults instead of
        /// failing. Without GeneralParams, limitInfo keeps its default fields. Without
        /// AllowedExchanges or AllowedFunctions, the callback gets empty arrays.
        /// </summary>
        void LimitationResult(object sender, syraVik.DataStream.DS_LimitationResult value)
        {
            var limitInfo = new LimitationInfo();
            if (value.GeneralParams != null)
            {
                limitInfo.AllowedBandwidthPerHour = value.GeneralParams.AllowedBandwidthPerHour;
                limitInfo.AllowedCallsPerHour = value.GeneralParams.AllowedCallsPerHour;

                limitInfo.AllowedBandwidthPerMonth = value.GeneralParams.AllowedBandwidthPerMonth;
                limitInfo.AllowedCallsPerMonth = value.GeneralParams.AllowedCallsPerMonth;

                limitInfo.Enabled = value.GeneralParams.Enabled;
                // A null or DateTime.MinValue expiration is not converted, and ExpirationDate
                // keeps its default.
                if (value.GeneralParams.ExpirationDate != null && value.GeneralParams.ExpirationDate.Value != DateTime.MinValue)
                    limitInfo.ExpirationDate = value.GeneralParams.ExpirationDate.Value.ToUnixTime();
            }
            var limitResults = new List<ExchangePermissions>();
            if (value.AllowedExchanges != null)
                foreach (var itm in value.AllowedExchanges)
                {
                    var limit = new ExchangePermissions
                    {
                        ExchangeName = itm.ExchangeName,
                        DataDelay = itm.DataDelay,
                        AllowedInstruments = itm.AllowedInstruments,
                    };
                    // Sets an empty array instead of null, so UsedInstrumentsInThisSession is
                    // never null in what the callback receives.
                    if (itm.UsedInstrumentsInThisSession != null && itm.UsedInstrumentsInThisSession.Count > 0)
                        limit.UsedInstrumentsInThisSession = itm.UsedInstrumentsInThisSession.Select(x => x.Value).ToArray();
                    else
                        limit.UsedInstrumentsInThisSession = new string[0];

                    limitResults.Add(limit);
                }

            var limitResult = limitResults.ToArray();

            var funtionPermissions = new List<FunctionPermissions>();
            if (value.AllowedFunctions != null)
                foreach (var itm in value.AllowedFunctions)
                {
                    funtionPermissions.Add(new FunctionPermissions
                    {
                        FunctionName = itm.FunctionName,
                        IsEnabled = itm.IsEnabled
                    });
                }
            var funtionPermission = funtionPermissions.ToArray();


            // HistoryLimitation stays unset when the reply has none. Otherwise every flag and
            // maximum is copied one to one.
            if (value.HistoryLimitation != null)
            {

                limitInfo.HistoryLimitation = new Result.HistoryLimitation
                {
                    WeekEnabled = value.HistoryLimitation.WeekEnabled,
                    MonthEnabled = value.HistoryLimitation.MonthEnabled,
                    DayEnabled = value.HistoryLimitation.DayEnabled,
                    TickEnabled = value.HistoryLimitation.TickEnabled,
                    MaxEOD = value.HistoryLimitation.MaxEOD,
                    MaxIntraday = value.HistoryLimitation.MaxIntraday,
                    MaxTicks = value.HistoryLimitation.MaxTicks,
                    Hour_12Enabled = value.HistoryLimitation.Hour_12Enabled,
                    Hour_1Enabled = value.HistoryLimitation.Hour_1Enabled,
                    Hour_2Enabled = value.HistoryLimitation.Hour_2Enabled,
                    Hour_3Enabled = value.HistoryLimitation.Hour_3Enabled,
                    Hour_4Enabled = value.HistoryLimitation.Hour_4Enabled,
                    Hour_6Enabled = value.HistoryLimitation.Hour_6Enabled,
                    Hour_8Enabled = value.HistoryLimitation.Hour_8Enabled,
                    Minute_1Enabled = value.HistoryLimitation.Minute_1Enabled,
                    Minute_2Enabled = value.HistoryLimitation.Minute_2Enabled,
                    Minute_3Enabled = value.HistoryLimitation.Minute_3Enabled,
                    Minute_4Enabled = value.HistoryLimitation.Minute_4Enabled,
                    Minute_5Enabled = value.HistoryLimitation.Minute_5Enabled,
                    Minute_6Enabled = value.HistoryLimitation.Minute_6Enabled,
                    Minute_10Enabled = value.HistoryLimitation.Minute_10Enabled,
                    Minute_12Enabled = value.HistoryLimitation.Minute_12Enabled,
                    Minute_15Enabled = value.HistoryLimitation.Minute_15Enabled,
                    Minute_20Enabled = value.HistoryLimitation.Minute_20Enabled,
                    Minute_30Enabled = value.HistoryLimitation.Minute_30Enabled,
                };
            }

            // Passes two arrays, each followed by its own length.
            _callbackObject.OnLimitationResult(value.RefState, limitInfo, limitResult, limitResult.Length, funtionPermission,
                funtionPermission.Length);
        }

        /// <summary>
        /// Only ServerID is carried over.
        /// </summary>
        void _client_ServerInfoResult(object sender, syraVik.DataStream.DS_ServerInfoResult value)
        {
            var serverInfo = new ServerInfo
            {
                ServerID = value.ServerID
            };

            _callbackObject.OnServerInfoResult(value.RefState, serverInfo);
        }

        /// <summary>
        /// Answer to GetLastQuoteOptionGreeks, mapped like the streamed Greeks update.
        /// </summary>
        void LastQuoteOptionGreeksResult(object sender, syraVik.DataStream.DS_LastQuoteOptionGreeksResult value)
        {
            _callbackObject.OnLastQuoteOptionGreeksResult(value.RefState, new Greeks
            {
                Exchange = value.Exchange,
                Timestamp = value.Timestamp.ToUnixTime(),
                Token = value.Token,
                Charm = value.Charm,
                Color = value.Color,
                DTR = value.DTR,
                Delta = value.Delta,
                Gamma = value.Gamma,
                IV = value.IV,
                IVVwap = value.IVVwap,
                Speed = value.Speed,
                Theta = value.Theta,
                ThetaGammaRatio = value.ThetaGammaRatio,
                ThetaVegaRatio = value.ThetaVegaRatio,
                Vanna = value.Vanna,
                Vega = value.Vega,
                Veta = value.Veta,
                Volga = value.Volga,
                Zomma = value.Zomma
            });
        }

        /// <summary>
        /// Answer to GetLastQuoteArrayOptionGreeks: one Greeks object for each token in the reply.
        /// </summary>
        void LastQuoteArrayLastQuoteOptionGreeksResult(object sender, syraVik.DataStream.DS_LastQuoteArrayOptionGreeksResult value)
        {
            var result = value.Result.Select(itm => new Greeks()
            {
                Exchange = itm.Exchange,
                Timestamp = itm.Timestamp.ToUnixTime(),
                Token = itm.Token,
                Charm = itm.Charm,
                Color = itm.Color,
                DTR = itm.DTR,
                Delta = itm.Delta,
                Gamma = itm.Gamma,
                IV = itm.IV,
                IVVwap = itm.IVVwap,
                Speed = itm.Speed,
                Theta = itm.Theta,
                ThetaGammaRatio = itm.ThetaGammaRatio,
                ThetaVegaRatio = itm.ThetaVegaRatio,
                Vanna = itm.Vanna,
                Vega = itm.Vega,
                Veta = itm.Veta,
                Volga = itm.Volga,
                Zomma = itm.Zomma
            }).ToArray();

            _callbackObject.OnLastQuoteArrayOptionGreeksResult(value.RefState, result, result.Length);
        }
        /// <summary>
        /// Answer to GetLastQuoteOptionGreeksChain, mapped field by field like the streamed Greeks
        /// chain.
        /// </summary>
        void LastQuoteOptionGreeksChainResult(object sender, syraVik.DataStream.DS_LastQuoteOptionGreeksChainResult value)
        {
            var result = value.Result.Select(itm => new GreeksWithQuote()
            {
                AverageTradedPrice = itm.AverageTradedPrice,
                BuyPrice = itm.BuyPrice,
                BuyQty = itm.BuyQty,
                Close = itm.Close,
                Exchange = itm.Exchange,
                High = itm.High,
                InstrumentIdentifier = itm.InstrumentIdentifier,
                LastTradePrice = itm.LastTradePrice,
                LastTradeQty = itm.LastTradeQty,
                LastTradeTime = itm.LastTradeTime.ToUnixTime(),
                Low = itm.Low,
                Open = itm.Open,
                OpenInterest = itm.OpenInterest,
                PreOpen = itm.PreOpen,
                QuotationLot = itm.QuotationLot,
                SellPrice = itm.SellPrice,
                SellQty = itm.SellQty,
                TotalQtyTraded = itm.TotalQtyTraded,
                Value = itm.Value,
                Charm = itm.Charm,
                Color = itm.Color,
                DTR = itm.DTR,
                Delta = itm.Delta,
                Gamma = itm.Gamma,
                IV = itm.IV,
                IVVwap = itm.IVVwap,
                Speed = itm.Speed,
                Theta = itm.Theta,
                ThetaGammaRatio = itm.ThetaGammaRatio,
                ThetaVegaRatio = itm.ThetaVegaRatio,
                Vanna = itm.Vanna,
                Vega = itm.Vega,
                Veta = itm.Veta,
                Volga = itm.Volga,
                Zomma = itm.Zomma,
                PriceChangePercentage = itm.PriceChangePercentage,
                OpenInterestChange=itm.OpenInterestChange,
                PriceChange=itm.PriceChange
            }).ToArray();

            _callbackObject.OnLastQuoteOptionGreeksChain(value.RefState, result, result.Length);
        }


        #endregion
        #region Universal Handlers
        /// <summary>
        /// Only PaketID is used, and only inside the message text. No request state reaches the
        /// callback.
        /// </summary>
        void RequestAcceptResult(object sender, syraVik.DataStream.DS_RequestAcceptResult value)
        {
            _callbackObject.OnRequestAcceptResult(new OperationResult
            {
                Success = true,
                Message = string.Format("Request [{0}] accepted", value.PaketID)
            });
        }

        /// <summary>
        /// Success is false, and both PaketID and the server's message are folded into one string.
        /// </summary>
        void RequestErrorResult(object sender, syraVik.DataStream.DS_RequestError value)
        {
            _callbackObject.OnRequestErrorResult(new OperationResult
            {
                Success = false,
                Message = string.Format("Server returned error for last request [{0}]: {1}", value.PaketID, value.Message)
            });
        }

        /// <summary>
        /// On success the callback runs before ResubscribeRealtime, so the caller hears of success
        /// before the replayed subscriptions go out. A failed authentication replays nothing and
        /// carries the server's message.
        /// </summary>
        void AuthenticateResult(object sender, syraVik.DataStream.DS_AuthenticateResult value)
        {
            if (value.Complete)
            {
                _callbackObject.OnAuthenticateResult(new OperationResult
                {
                    Success = true,
                    Message = "Authentication complete. Now you can make data requests"
                });

                ResubscribeRealtime();
            }
            else
            {
                _callbackObject.OnAuthenticateResult(new OperationResult
                {
                    Success = false,
                    Message = "Authentication failed with message: " + value.Message
                });
            }
        }
        void ConnectComple(object sender, EventArgs e)
        {
            _callbackObject.OnConnectComple(new OperationResult
            {
                Success = true,
                Message = "Connection Complete."
            });
        }
        /// <summary>
        /// Reports Success true; the message text carries the broken-connection state.
        /// </summary>
        void Reconnecting(object sender, EventArgs e)
        {
            _callbackObject.OnReconnecting(new OperationResult
            {
                Success = true,
                Message = "Connection was broken. Reconnecting to server"
            });
        }
        /// <summary>
        /// The only connection status reported with Success false.
        /// </summary>
        void ConnectFailed(object sender, EventArgs e)
        {
            _callbackObject.OnConnectFailed(new OperationResult
            {
                Success = false,
                Message = "Connect Failed. Check Host and Port."
            });
        }
        void BeginConnect(object sender, EventArgs e)
        {
            _callbackObject.OnBeginConnect(new OperationResult
            {
                Success = true,
                Message = "Connection Started."
            });
        }
        #endregion
        #region Other

        void ConnectInit()
        {
           
        }
        #endregion
        #endregion

        /// <summary>
        /// Keeps one list of values for each exchange key, guarded by one lock. Whether two values
        /// are the same is decided by the caller's predicate, not by equality of T.
        /// </summary>
        private class SubscriptionsManager<T>
        {
            private object _locker = new object();
            private Dictionary<string, List<T>> _subscriptions = new Dictionary<string, List<T>>();

            /// <summary>
            /// Returns true only when value was added. For an exchange already present, the
            /// predicate decides whether a matching entry exists, so it has to describe the same
            /// value. The first value for a new exchange creates that exchange's list without
            /// asking the predicate.
            /// </summary>
            public bool Subscribe(string exchange, T value, Func<T, bool> findPredicate)
            {
                lock (_locker)
                {
                    if (!_subscriptions.ContainsKey(exchange))
                    {
                        _subscriptions.Add(exchange, new List<T>() { value });
                        return true;
                    }
                    else
                    {
                        var curValues = _subscriptions[exchange];
                        if (!curValues.Any(x => findPredicate(x)))
                        {
                            curValues.Add(value);
                            return true;
                        }
                    }
                }
                // Reached only when a matching entry already exists, which tells the caller not to
                // send another request.
                return false;
            }

            /// <summary>
            /// Removes only the first match. The exchange key stays even when its list becomes
            /// empty, and ForAll then simply finds nothing under it.
            /// </summary>
            public bool UnSubscribe(string exchange, Func<T, bool> findPredicate)
            {
                lock (_locker)
                {
                    if (!_subscriptions.ContainsKey(exchange))
                        return false;

                    var curValues = _subscriptions[exchange];
                    var index = curValues.FindIndex(x => findPredicate(x));
                    if (index < 0)
                        return false;

                    curValues.RemoveAt(index);
                    return true;
                }
            }
            /// <summary>
            /// The action runs inside the lock. It must not subscribe or unsubscribe on the same
            /// manager: the lock is reentrant, so there is no deadlock, but changing the dictionary
            /// or a list during the foreach throws InvalidOperationException.
            /// </summary>
            public void ForAll(Action<string, T> action)
            {
                lock (_locker)
                {
                    foreach (var val in _subscriptions)
                        foreach(var itm in val.Value)
                            action(val.Key, itm);
                }
            }
        }
    }
}
