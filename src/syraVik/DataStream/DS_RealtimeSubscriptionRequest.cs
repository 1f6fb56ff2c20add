/*
 * Describes a request to start or stop real-time data for one instrument on one exchange, and
 * converts it to and from a packet. The byte constructor gets the body from Factory.GetPacketBody
 * and reads three fields with BytesReader. GetBytes writes the same three fields with BytesWriter
 * and passes them to Factory.CompletePacket, so both sides must keep the order Exchange,
 * InstrumentIdentifier, Unsubscribe. RefState builds a key from the exchange and the instrument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    public class DS_RealtimeSubscriptionRequest : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.RealtimeSubscriptionRequest;
            }
        }
        public override string RefState
        {
            get
            {
                // The whole key is uppercased, so the case of the exchange or instrument does not
                // change it: Exchange "nse" with instrument "abc" gives
                // "REALTIMESUBSCRIPTION:NSEABC". Unsubscribe is not part of the key, so a
                // subscribe and an unsubscribe for the same instrument produce the same key.
                return ("REALTIMESUBSCRIPTION:" + Exchange + InstrumentIdentifier).ToUpper();
            }
        }
        /// <summary>
        /// This parameter specifies the exchange name. Required parameter.
        /// </summary>
        public string Exchange { get; set; }
        /// <summary>
        /// This parameter specifies the instrument identifier. Required parameter.
        /// </summary>
        private string _instrumentIdentifier;
        public string InstrumentIdentifier
        {
            get { return _instrumentIdentifier; }
            // The identifier is stored uppercased, and a null value stays null because of the
            // null-conditional call; Exchange has no such step and keeps its case.
            set { _instrumentIdentifier = value?.ToUpper(); }
        }
        /// <summary>
        /// This parameter specifies whether we want to unsubscribe from this instrument.
        /// Otherwise, we want to subscribe. Required parameter.
        /// </summary>
        public bool Unsubscribe { get; set; }

        public DS_RealtimeSubscriptionRequest() { }
        public DS_RealtimeSubscriptionRequest(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key, false);
            // A null body leaves both strings null and Unsubscribe false.
            if (body != null)
            {
                var chank = new BytesReader(body);

                Exchange = chank.GetString();
                InstrumentIdentifier = chank.GetString();
                Unsubscribe = chank.GetBool();
            }
        }

        public override Byte[] GetBytes(byte[] AES_key = null)
        {
            var body = new BytesWriter();

            body.SetData(Exchange);
            body.SetData(InstrumentIdentifier);
            body.SetData(Unsubscribe);

            return Factory.CompletePacket(MsgID, body.GetBytes(), AES_key, false);
        }

        public override string[] GetCsvLines()
        {
            var result = new List<string>();

            // One header row and one value row; the bool prints as True or False, and a null
            // string gives an empty cell.
            result.Add(string.Join(",",
                                "Exchange",
                                "InstrumentIdentifier",
                                "Unsubscribe"));

            result.Add(string.Join(",",
                                Exchange,
                                InstrumentIdentifier,
                                Unsubscribe));

            return result.ToArray();
        }
    }
}
