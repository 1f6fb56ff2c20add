/*
 * Records every callback the client makes as a Call holding its name and arguments, in one list
 * guarded by a lock. Each callback method funnels into Add, which appends under the lock and wakes
 * all waiting threads. Tests read the record in two ways. Calls returns a snapshot filtered by
 * name and an optional predicate. Wait blocks until enough matching calls exist or a deadline
 * passes. The list is never cleared, so every lookup sees everything recorded since the Recorder
 * was created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using syraVikCOMClient.Result;
using Xunit;

namespace syraVikCOMClient.Tests
{
    /// <summary>
    /// The test's own ICallbackService: keeps every callback with its arguments.
    /// </summary>
    public class Recorder : ICallbackService
    {
        /// <summary>
        /// One recorded callback, with Args in the same order as the callback's parameters, so
        /// index 0 is refState for most callbacks and the IOperationResult for the connection and
        /// request ones.
        /// </summary>
        public class Call
        {
            public string Name;
            public object[] Args;
            /// <summary>
            /// Casts directly, so a wrong type or index throws; a boxed int count only unboxes as
            /// int.
            /// </summary>
            public T Arg<T>(int index) { return (T)Args[index]; }
        }

        /// <summary>
        /// Also serves as the monitor for both locking and signalling, and it keeps growing for the
        /// life of the Recorder.
        /// </summary>
        private readonly List<Call> _calls = new List<Call>();

        /// <summary>
        /// Callbacks can arrive on client threads, so the append and the signal both happen under
        /// the same lock that Wait holds while checking.
        /// </summary>
        private void Add(string name, params object[] args)
        {
            lock (_calls)
            {
                _calls.Add(new Call { Name = name, Args = args });
                // PulseAll rather than Pulse, since several waiters may be waiting for different
                // names and each must re-check its own condition.
                Monitor.PulseAll(_calls);
            }
        }

        /// <summary>
        /// Returns a new list, so callers can iterate it without the lock while callbacks keep
        /// arriving; it is empty when nothing matches, and a null match accepts every call of that
        /// name.
        /// </summary>
        public List<Call> Calls(string name, Func<Call, bool> match = null)
        {
            lock (_calls)
                return _calls.Where(x => x.Name == name && (match == null || match(x))).ToList();
        }

        /// <summary>
        /// The first callback of that name that matches, waiting for it up to the timeout.
        /// </summary>
        public Call Wait(string name, Func<Call, bool> match = null, int timeout = 30000, int count = 1)
        {
            // The deadline is fixed once, so wake-ups for unrelated callbacks do not stretch the
            // total wait beyond the timeout.
            var end = DateTime.UtcNow.AddMilliseconds(timeout);
            // Holding the lock from the check through Monitor.Wait means a callback cannot slip in
            // unseen, because Add blocks until Wait releases the lock.
            lock (_calls)
            {
                while (true)
                {
                    // Re-enters the lock already held, which Monitor allows for the owning thread.
                    var found = Calls(name, match);
                    // count selects the nth match in arrival order, counted from the start of the
                    // recording; count 3 returns found[2] once three matching calls exist.
                    if (found.Count >= count)
                        return found[count - 1];
                    var left = end - DateTime.UtcNow;
                    // Once the deadline has passed, this fails the test with the callback's name
                    // instead of waiting on a zero or negative span.
                    Assert.True(left > TimeSpan.Zero, "no " + name + " callback");
                    // Releases the lock until a pulse or the remaining time runs out; either way
                    // the loop re-checks before deciding.
                    Monitor.Wait(_calls, left);
                }
            }
        }

        /// <summary>
        /// Each callback stores its own method name as a string together with all its parameters,
        /// which is the name tests pass to Calls and Wait.
        /// </summary>
        public void OnRealtimeOptionChainResult(string refState, Quote[] value, int count) { Add("OnRealtimeOptionChainResult", refState, value, count); }
        public void OnRealtimeOptionChainGreeksResult(string refState, GreeksWithQuote[] value, int count) { Add("OnRealtimeOptionChainGreeksResult", refState, value, count); }
        public void OnRealtimeGainersLosersResult(string refState, Quote[] value, int count) { Add("OnRealtimeGainersLosersResult", refState, value, count); }
        public void OnRealtimeResult(string refState, Quote value) { Add("OnRealtimeResult", refState, value); }
        public void OnRealtimeGreeksResult(string refState, Greeks value) { Add("OnRealtimeGreeksResult", refState, value); }
        public void OnInstrumentsTypesResult(string refState, string[] value, int count) { Add("OnInstrumentsTypesResult", refState, value, count); }
        public void OnProductsResult(string refState, string[] value, int count) { Add("OnProductsResult", refState, value, count); }
        public void OnExpiryDatesResult(string refState, string[] value, int count) { Add("OnExpiryDatesResult", refState, value, count); }
        public void OnStrikePricesResult(string refState, string[] value, int count) { Add("OnStrikePricesResult", refState, value, count); }
        public void OnRealtimeSnapshotResult(string refState, Snapshot value) { Add("OnRealtimeSnapshotResult", refState, value); }
        public void OnExchangeSnapshotResult(string refState, ExchangeSnapshot[] value, int count) { Add("OnExchangeSnapshotResult", refState, value, count); }
        public void OnLastQuoteResult(string refState, Quote value) { Add("OnLastQuoteResult", refState, value); }
        public void OnLastQuoteArrayResult(string refState, Quote[] value, int count) { Add("OnLastQuoteArrayResult", refState, value, count); }
        public void OnLastQuoteOptionChainResult(string refState, Quote[] value, int count) { Add("OnLastQuoteOptionChainResult", refState, value, count); }
        public void OnLastGainersLosersResult(string refState, Quote[] value, int count) { Add("OnLastGainersLosersResult", refState, value, count); }
        public void OnSnapshotResult(string refState, SnapshotItem[] value, int count) { Add("OnSnapshotResult", refState, value, count); }
        public void OnLastMarketMessagesResult(string refState, MarketMessage[] value, int count) { Add("OnLastMarketMessagesResult", refState, value, count); }
        public void OnLastExchangeMessagesResult(string refState, ExchangeMessage[] value, int count) { Add("OnLastExchangeMessagesResult", refState, value, count); }
        public void OnLastMarketMessageResult(string refState, MarketMessage value) { Add("OnLastMarketMessageResult", refState, value); }
        public void OnLastExchangeMessageResult(string refState, ExchangeMessage value) { Add("OnLastExchangeMessageResult", refState, value); }
        public void OnInstrumentsResult(string refState, Instrument[] value, int count) { Add("OnInstrumentsResult", refState, value, count); }
        public void OnInstrumentsOnSearchResult(string refState, string exchange, string search, Instrument[] value, int count) { Add("OnInstrumentsOnSearchResult", refState, exchange, search, value, count); }
        /// <summary>
        /// Argument positions matter to readers: the tick array is index 2 and userState is index
        /// 4.
        /// </summary>
        public void OnHistoryTickResult(string refState, HistoryRequest requestInfo, HistoryTick[] value, int count, string userState) { Add("OnHistoryTickResult", refState, requestInfo, value, count, userState); }
        public void OnHistoryOHLCResult(string refState, HistoryRequest requestInfo, HistoryOHLC[] value, int count, string userState) { Add("OnHistoryOHLCResult", refState, requestInfo, value, count, userState); }
        public void OnExchangesResult(string refState, string[] value, int count) { Add("OnExchangesResult", refState, value, count); }
        public void OnLastQuoteOptionGreeksResult(string refState, Greeks value) { Add("OnLastQuoteOptionGreeksResult", refState, value); }
        public void OnLastQuoteArrayOptionGreeksResult(string refState, Greeks[] value, int count) { Add("OnLastQuoteArrayOptionGreeksResult", refState, value, count); }
        public void OnLastQuoteOptionGreeksChain(string refState, GreeksWithQuote[] value, int count) { Add("OnLastQuoteOptionGreeksChain", refState, value, count); }
        public void OnLimitationResult(string refState, LimitationInfo value, ExchangePermissions[] exchangePermissions, int countExchangePermissions, FunctionPermissions[] functionPermissions, int countFunctionPermissions) { Add("OnLimitationResult", refState, value, exchangePermissions, countExchangePermissions, functionPermissions, countFunctionPermissions); }
        public void OnServerInfoResult(string refState, ServerInfo value) { Add("OnServerInfoResult", refState, value); }
        public void OnRequestAcceptResult(IOperationResult value) { Add("OnRequestAcceptResult", value); }
        public void OnRequestErrorResult(IOperationResult value) { Add("OnRequestErrorResult", value); }
        public void OnAuthenticateResult(IOperationResult value) { Add("OnAuthenticateResult", value); }
        /// <summary>
        /// The recorded name is spelled exactly as the method, and that is the name the fixture
        /// waits on after connecting.
        /// </summary>
        public void OnConnectComple(IOperationResult value) { Add("OnConnectComple", value); }
        public void OnReconnecting(IOperationResult value) { Add("OnReconnecting", value); }
        public void OnConnectFailed(IOperationResult value) { Add("OnConnectFailed", value); }
        public void OnBeginConnect(IOperationResult value) { Add("OnBeginConnect", value); }
    }
}
