using syraVik.DataStream;

namespace syraVikClient.Helpers
{
    /// <summary>
    /// Carries the history request and its request ID so that a reply can be matched to its caller.
    /// </summary>
    public class UserState
    {
        /// <summary>
        /// История запроса
        /// </summary>
        public DS_HistoryRequest Request { get; set; }

        /// <summary>
        /// RefState
        /// </summary>
        public string RequestId { get; set; }
    }
}
