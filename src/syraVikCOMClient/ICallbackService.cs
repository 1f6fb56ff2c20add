/*
 * Defines the IUnknown-based COM interface through which the server pushes requested data back to
 * the client, with one method per kind of result. Most methods take a refState string first and
 * then either one result object or an array followed by its count. Arrays are marshalled as
 * C-style arrays whose length is read from the parameter named by SizeParamIndex, a zero-based
 * position in the parameter list, so each count must sit at exactly that position. Request-status
 * and connection notifications carry only an IOperationResult and no refState.
 */
using System.Runtime.InteropServices;

namespace syraVikCOMClient
{
    /// <summary>
    /// Описывает методы, с помощью которых сервер возвращает клиенту запрошенные данные
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICallbackService
    {
        /// <summary>
        /// SizeParamIndex = 2 points at count (refState is 0, value is 1), so a native caller
        /// passing 5 quotes must pass 5 in count, and the marshaller reads that many elements.
        /// </summary>
        void OnRealtimeOptionChainResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]Result.Quote[] value, int count);
        void OnRealtimeOptionChainGreeksResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]Result.GreeksWithQuote[] value, int count);

        void OnRealtimeGainersLosersResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]Result.Quote[] value, int count);
        /// <summary>
        /// Single-value callbacks pass one result object and no count, so no array sizing applies.
        /// </summary>
        void OnRealtimeResult(string refState, Result.Quote value);

        void OnRealtimeGreeksResult(string refState, Result.Greeks value);

        void OnInstrumentsTypesResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] string[] value, int count);

        void OnProductsResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] string[] value, int count);

        void OnExpiryDatesResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] string[] value, int count);

        void OnStrikePricesResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] string[] value, int count);

        void OnRealtimeSnapshotResult(string refState, Result.Snapshot value);

        void OnExchangeSnapshotResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] Result.ExchangeSnapshot[] value, int count);

        void OnLastQuoteResult(string refState, Result.Quote value);

        void OnLastQuoteArrayResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]Result.Quote[] value, int count);

        void OnLastQuoteOptionChainResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]Result.Quote[] value, int count);
        void OnLastGainersLosersResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]Result.Quote[] value, int count);

        void OnSnapshotResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]Result.SnapshotItem[] value, int count);

        void OnLastMarketMessagesResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]Result.MarketMessage[] value, int count);

        void OnLastExchangeMessagesResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]Result.ExchangeMessage[] value, int count);

        void OnLastMarketMessageResult(string refState, Result.MarketMessage value);
        void OnLastExchangeMessageResult(string refState, Result.ExchangeMessage value);
        void OnInstrumentsResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]Result.Instrument[] value, int count);
        
        /// <summary>
        /// Two extra strings come before the array here, so the size index shifts to 4: refState 0,
        /// exchange 1, search 2, value 3, count 4.
        /// </summary>
        void OnInstrumentsOnSearchResult(string refState, string exchange, string search, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)]Result.Instrument[] value, int count);

        /// <summary>
        /// requestInfo takes position 1 and the array position 2, so count is at 3; userState comes
        /// after count and plays no part in sizing.
        /// </summary>
        void OnHistoryTickResult(string refState, Result.HistoryRequest requestInfo, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)]Result.HistoryTick[] value, int count, string userState);

        void OnHistoryOHLCResult(string refState, Result.HistoryRequest requestInfo, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)]Result.HistoryOHLC[] value, int count, string userState);

        void OnExchangesResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]string[] value, int count);

        void OnLastQuoteOptionGreeksResult(string refState, Result.Greeks value);
        void OnLastQuoteArrayOptionGreeksResult(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]Result.Greeks[] value, int count);
        void OnLastQuoteOptionGreeksChain(string refState, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]Result.GreeksWithQuote[] value, int count);

        /// <summary>
        /// Each array takes its length from its own count parameter.
        /// </summary>
        void OnLimitationResult(string refState, Result.LimitationInfo value, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)]Result.ExchangePermissions[] exchangePermissions, int countExchangePermissions, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)]Result.FunctionPermissions[] functionPermissions, int countFunctionPermissions);
        void OnServerInfoResult(string refState, Result.ServerInfo value);

        /// <summary>
        /// Request and authentication outcomes have no refState and report only through the Success
        /// and Message members of IOperationResult.
        /// </summary>
        void OnRequestAcceptResult(Result.IOperationResult value);
        void OnRequestErrorResult(Result.IOperationResult value);
        void OnAuthenticateResult(Result.IOperationResult value);

        /// <summary>
        /// The connection lifecycle notifications each carry only an IOperationResult.
        /// </summary>
        void OnConnectComple(Result.IOperationResult value);
        void OnReconnecting(Result.IOperationResult value);
        void OnConnectFailed(Result.IOperationResult value);
        void OnBeginConnect(Result.IOperationResult value);
    }
}
