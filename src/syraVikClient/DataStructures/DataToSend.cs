/*
 * Wraps a query waiting to be sent, caching its packed bytes and holding a count of bytes already
 * sent.
 */
using System.Diagnostics.CodeAnalysis;
using syraVik.DataStream;

namespace syraVikClient.DataStructures
{
    internal class DataToSend
    {
        public IQuery Query { get; }

        public DataToSend(IQuery query)
        {
            Query = query;
        }

        [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
        public int SentBytes { get; set; }

        public byte[] Bytes { get; private set; }
        public void PackToBytes(byte[] key)
        {
            // Packing happens once; later calls return early even with a different key, so the
            // bytes made with the first key are kept.
            if (Bytes != null)
            {
                // уже запакован
                return;
            }

            Bytes = Query.GetBytes(key);
        }
    }
}
