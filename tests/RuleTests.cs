/*
 * Checks request and packet rules against one connected client and Recorder shared through
 * ServerFixture. The client-level tests send requests and then use WaitForEarlierAnswers as a
 * barrier before reading what was recorded. The packet tests serialize DataStream objects to
 * bytes, drop the leading four bytes and parse them back through constructors, with no network
 * involved. One test inspects ICallbackService by reflection for its marshalling attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using syraVik.DataStream;
using syraVikCOMClient.Helpers;
using syraVikCOMClient.Result;
using Xunit;

namespace syraVikCOMClient.Tests
{
    /// <summary>
    /// The rules the jobs rest on: what ClientWrapper sends for duplicates, lists and dates, and
    /// the packets whose fields were lost on the way.
    /// </summary>
    public class RuleTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Shared with the other tests in the class, so recorded calls from earlier tests stay
        /// visible.
        /// </summary>
        private readonly ClientWrapper _client;
        private readonly Recorder _callbacks;

        public RuleTests(ServerFixture fixture)
        {
            _client = fixture.Client;
            _callbacks = fixture.Callbacks;
        }

        /// <summary>
        /// Answers come in the order of the requests, so the answer to a last request tells that
        /// the ones before it are answered.
        /// </summary>
        private void WaitForEarlierAnswers()
        {
            // The count is taken before sending, so waiting for count + 1 targets this request's
            // answer; with two earlier answers it waits for the third.
            var count = _callbacks.Calls("OnServerInfoResult").Count;
            _client.GetServerInfo();
            _callbacks.Wait("OnServerInfoResult", count: count + 1);
        }

        /// <summary>
        /// Drops the first four bytes of GetBytes output, so the remainder is what the parsing
        /// constructors read; the key, null by default, is passed straight to GetBytes.
        /// </summary>
        private static byte[] Frame(QueryBase query, byte[] key = null)
        {
            return query.GetBytes(key).Skip(4).ToArray();
        }

        [Fact]
        public void DuplicateSubscriptionSendsOneRequest()
        {
            _client.SubscribeRealtime("NSE", "XYZ");
            _client.SubscribeRealtime("NSE", "XYZ");
            // Ensures that whatever both subscribe calls produced has arrived before counting.
            WaitForEarlierAnswers();
            // Removes the subscription from the shared connection so later tests do not receive
            // its updates.
            _client.UnSubscribeRealtime("NSE", "XYZ");

            // Assert.Single fails on zero or on two matches, so the duplicate must yield exactly
            // one accepted request carrying this marker.
            Assert.Single(_callbacks.Calls("OnRequestAcceptResult", x => x.Arg<IOperationResult>(0).Message.Contains("[8]")));
        }

        [Fact]
        public void CommaListsSendEmptyForEmptyAndNothingForNull()
        {
            // The four calls are null with the flag, empty with the flag, two symbols, and null
            // without the flag.
            _client.GetLastQuoteArray("NSE", null, true);
            _client.GetLastQuoteArray("NSE", "", true);
            _client.GetLastQuoteArray("NSE", "XYZ,ABC");
            _client.GetLastQuoteArray("NSE", null);
            WaitForEarlierAnswers();

            var calls = _callbacks.Calls("OnLastQuoteArrayResult");
            // Only two answers are expected, with counts 0 and 2, so the null lists produce no
            // answer while the empty list produces an empty one. The assertion spans everything
            // recorded, so it holds only while no other test here triggers this callback.
            Assert.Equal(new[] { 0, 2 }, calls.Select(x => x.Arg<int>(2)));
            // The short flag comes after the empty list and still arrives.
            Assert.EndsWith("TRUE", calls[0].Arg<string>(0));
        }

        [Fact]
        public void HistoryDatesCloseOrOpenTheRange()
        {
            var from = new DateTime(2026, 12, 11, 9, 16, 0).ToUnixTime();
            var to = new DateTime(2026, 12, 11, 9, 20, 0).ToUnixTime();

            // A 0 for from or to leaves that end of the range open, and the last argument becomes
            // userState, which tells the four answers apart.
            _client.GetHistory(0, "NSE", "ABC", 1, from, to, "closed");
            _client.GetHistory(0, "NSE", "ABC", 1, from, 0, "open end");
            _client.GetHistory(0, "NSE", "ABC", 1, 0, to, "open start");
            _client.GetHistory(0, "NSE", "ABC", 1, 0, 0, "no range");

            // Waits per userState, so the order in which answers arrive does not matter.
            Func<string, double[]> prices = id => _callbacks.Wait("OnHistoryTickResult", x => x.Arg<string>(4) == id)
                .Arg<HistoryTick[]>(2).Select(x => x.LastTradePrice).ToArray();
            // Six ticks in all: the closed range keeps the middle two, the open end adds 108 after
            // them, and the open start adds 100, 102 and 103 before them.
            Assert.Equal(new[] { 105.0, 104 }, prices("closed"));
            Assert.Equal(new[] { 105.0, 104, 108 }, prices("open end"));
            Assert.Equal(new[] { 100.0, 102, 103, 105, 104 }, prices("open start"));
            Assert.Equal(new[] { 100.0, 102, 103, 105, 104, 108 }, prices("no range"));
        }

        [Fact]
        public void EachCallbackArrayTakesItsLengthFromTheCountAfterIt()
        {
            // Collects every array parameter across all callback methods.
            var arrays = typeof(ICallbackService).GetMethods().SelectMany(x => x.GetParameters()).Where(x => x.ParameterType.IsArray).ToList();

            // For example, the tick array at position 2 of OnHistoryTickResult must name index 3,
            // its count, and Single throws if the MarshalAs attribute is missing.
            Assert.All(arrays, x => Assert.Equal(x.Position + 1, ((MarshalAsAttribute)x.GetCustomAttributes(typeof(MarshalAsAttribute), false).Single()).SizeParamIndex));
            // The parameter that SizeParamIndex points to must also be an int.
            Assert.All(arrays, x => Assert.Equal(typeof(int), ((System.Reflection.MethodInfo)x.Member).GetParameters()[x.Position + 1].ParameterType));
        }

        [Fact]
        public void UnsubscribeFlagTravelsInTheOptionChainAndGainersRequests()
        {
            // Each request is round-tripped to check that the Unsubscribe flag survives parsing.
            var gainers = new DS_RealtimeGainersLosersSubscriptionRequest(Frame(new DS_RealtimeGainersLosersSubscriptionRequest { Exchange = "NSE", Count = 3, Unsubscribe = true }));
            var chain = new DS_RealtimeOptionChainSubscriptionRequest(Frame(new DS_RealtimeOptionChainSubscriptionRequest { Exchange = "NSE", Depth = 2, Unsubscribe = true }));
            var greeks = new DS_RealtimeOptionChainGreeksSubscriptionRequest(Frame(new DS_RealtimeOptionChainGreeksSubscriptionRequest { Exchange = "NSE", Depth = 2, Unsubscribe = true }));

            Assert.True(gainers.Unsubscribe && chain.Unsubscribe && greeks.Unsubscribe);
            // The neighbouring Count and Depth values must also come back intact alongside the
            // flag.
            Assert.Equal(3, gainers.Count);
            Assert.Equal(2, chain.Depth);
        }

        [Fact]
        public void EmptyBlocksKeepTheBlocksAfterThem()
        {
            // An empty exchange list sits between filled blocks, and the function and history
            // blocks after it must still parse.
            var limitation = new DS_LimitationResult(Frame(new DS_LimitationResult
            {
                GeneralParams = new DS_GeneralLimitationParamsResult { AllowedCallsPerHour = 5 },
                AllowedExchanges = new List<DS_ExchangePermissionsParamsResult>(),
                AllowedFunctions = new List<DS_FunctionPermissionsParamsResult> { new DS_FunctionPermissionsParamsResult { FunctionName = "GetHistory", IsEnabled = true } },
                HistoryLimitation = new DS_HistoryLimitationParamsResult { MaxTicks = 7 }
            }));
            // The snapshot's request has an empty instrument list, and the result list is empty
            // too, before the nested Request.
            var request = new DS_SnapshotRequest { Exchange = "NSE", Instruments = new List<DS_StringType>() };
            var snapshot = new DS_SnapshotResult(Frame(new DS_SnapshotResult
            {
                RequestRef = new DS_StringType { Value = request.RefState },
                Result = new List<DS_SnapshotResultItem>(),
                Request = request
            }));

            Assert.Equal("GetHistory", limitation.AllowedFunctions.Single().FunctionName);
            Assert.Equal(7, limitation.HistoryLimitation.MaxTicks);
            Assert.Equal("NSE", snapshot.Request.Exchange);
        }

        [Fact]
        public void EmptyCompressedListIsReadAsEmpty()
        {
            // The same generated key is used both to write and to read the packet.
            var key = AESManager.GenerateKey();

            var read = new DS_ExchangesResult(Frame(new DS_ExchangesResult { Result = new List<DS_StringType>() }, key), key);

            Assert.Empty(read.Result);
        }
    }
}
