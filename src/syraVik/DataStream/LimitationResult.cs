/*
 * Models the account limits sent in the data stream and converts each part to and from packets.
 * DS_LimitationResult is the outer packet. Factory.GetBlockPackages splits its body into up to
 * four positional blocks: general limits, a block of exchange permissions, a block of function
 * permissions, and history limits. Each block is parsed by its own class with a null key, so
 * AES_key applies only to the outer packet. The part classes either read flat fields in a fixed
 * order or, for exchange permissions, nest a simple block and a list block of their own. Every
 * class writes in GetBytes the same order its byte constructor reads, and GetCsvLines flattens it
 * into a header row and a value row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Runtime.InteropServices;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    public class DS_LimitationResult : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.LimitationResult;
            }
        }
        public override string RefState
        {
            get
            {
                // The key is fixed, so every limitation result shares it, whatever its contents.
                return "LIMITATIONRESULT";
            }
        }

        /// <summary>
        /// This is block 0 of the body; it stays null when the body has no blocks.
        /// </summary>
        public DS_GeneralLimitationParamsResult GeneralParams { get; set; }
        /// <summary>
        /// This is block 1, split again into one packet per exchange. The constructor sets it to an
        /// empty list when that block is missing.
        /// </summary>
        public List<DS_ExchangePermissionsParamsResult> AllowedExchanges { get; set; }
        /// <summary>
        /// This is block 2, one packet per function. After parsing it is empty rather than null
        /// when the block is missing.
        /// </summary>
        public List<DS_FunctionPermissionsParamsResult> AllowedFunctions { get; set; }
        /// <summary>
        /// This is block 3 and is optional: it is null when absent on read, and skipped on write
        /// when null.
        /// </summary>
        public DS_HistoryLimitationParamsResult HistoryLimitation { get; set; }

        public DS_LimitationResult() { }

        public DS_LimitationResult(byte[] value, byte[] AES_key = null)
        {
            // The true flag is passed here and in DS_ExchangePermissionsParamsResult, the two
            // classes whose bodies are then split with GetBlockPackages; the flat part classes
            // pass false. A null body leaves every property null, lists included, because the list
            // assignments sit inside this check.
            var body = Factory.GetPacketBody(MsgID, value, AES_key, true);
            if (body != null)
            {
                // Blocks are taken by position. A body with only two blocks yields GeneralParams
                // and the exchanges, an empty function list and a null HistoryLimitation.
                var blocklist = Factory.GetBlockPackages(body);
                if (blocklist.Count > 0)
                    GeneralParams = new DS_GeneralLimitationParamsResult(blocklist[0], null);
                AllowedExchanges = new List<DS_ExchangePermissionsParamsResult>();
                if (blocklist.Count > 1)
                {
                    // A second split turns block 1 into one packet per exchange, each parsed as a
                    // full exchange-permissions packet with no key.
                    foreach (var item in Factory.GetBlockPackages(blocklist[1]))
                    {
                        AllowedExchanges.Add(new DS_ExchangePermissionsParamsResult(item, null));
                    }
                }

                AllowedFunctions = new List<DS_FunctionPermissionsParamsResult>();
                if (blocklist.Count > 2)
                {
                    foreach (var item in Factory.GetBlockPackages(blocklist[2]))
                    {
                        AllowedFunctions.Add(new DS_FunctionPermissionsParamsResult(item, null));
                    }
                }

                if (blocklist.Count > 3)
                    HistoryLimitation = new DS_HistoryLimitationParamsResult(blocklist[3], null);
            }
        }

        public override Byte[] GetBytes(byte[] AES_key = null)
        {
            // These calls follow the block order the constructor reads (0 general, 1 exchanges, 2
            // functions, 3 history) and must keep it, or the reading side takes each block as the
            // wrong part.
            var result = new byte[0];

            // GeneralParams must be set before calling, because it is dereferenced with no null
            // check, while HistoryLimitation is only written when present. Inner parts are
            // serialised without a key, and AES_key is applied once, to the outer packet.
            result = BytesWriter.InsertBytes(GeneralParams.GetBytes(), result);
            // Each list goes in as a single block built by Factory.GetBytesBlock. This matches the
            // constructor, which splits blocks 1 and 2 again into item packets.
            result = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_ExchangePermissionsParamsResult>(AllowedExchanges, null), result);
            result = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_FunctionPermissionsParamsResult>(AllowedFunctions, null), result);
            if (HistoryLimitation != null)
                result = BytesWriter.InsertBytes(HistoryLimitation.GetBytes(), result);

            return Factory.CompletePacket(MsgID, result, AES_key, true);
        }

        /// <summary>
        /// Builds a multi-line text report with one section per part that is set. A null part is
        /// left out, so a result with no parts gives an empty string.
        /// </summary>
        public override string ToString()
        {
            string str = string.Empty;

            if (GeneralParams != null)
            {
                // No culture is passed here, so the doubles and ExpirationDate in this section
                // follow the current culture, unlike the invariant formatting used in the two list
                // sections.
                str += string.Format("\r\nGeneralParams:\r\n\tAllowedBandwidthPerHour - {0}\r\n\tAllowedBandwidthPerMonth - {1}\r\n\tAllowedCallsPerHour - {2}\r\n\tAllowedCallsPerMonth - {3}\r\n\tEnabled - {4}\r\n\tExpirationDate - {5}",
                    GeneralParams.AllowedBandwidthPerHour,
                    GeneralParams.AllowedBandwidthPerMonth,
                    GeneralParams.AllowedCallsPerHour,
                    GeneralParams.AllowedCallsPerMonth,
                    GeneralParams.Enabled,
                    GeneralParams.ExpirationDate);
            }

            if (AllowedExchanges != null)
            {
                var exch = string.Empty;
                foreach (DS_ExchangePermissionsParamsResult item in AllowedExchanges)
                {
                    // Every entry is followed by ", ", the last one included, so two exchanges
                    // give "X, Y, ". Each entry's text comes from the item's own ToString, and a
                    // null item adds only the separator.
                    exch += item?.ToString() + ", ";
                }
                str += string.Format(CultureInfo.InvariantCulture, "\r\nAllowedExchanges: - {0}", exch);
            }

            if (AllowedFunctions != null)
            {
                var funcs = string.Empty;
                foreach (DS_FunctionPermissionsParamsResult item in AllowedFunctions)
                {
                    // Each function is shown as its name and IsEnabled flag, formatted with the
                    // invariant culture.
                    funcs += string.Format(CultureInfo.InvariantCulture, "{0} - Enabled:{1}", item.FunctionName, item.IsEnabled);
                }
                str += string.Format("\r\nAllowedFunctions:\r\n - {0}", funcs);
            }

            if (HistoryLimitation != null)
            {
                // Lists all 25 history fields, one per tab-indented line, in the same order the
                // history part reads them from the wire.
                str += string.Format("\r\nHistoryLimitation:\r\n\tTickEnabled - {0}\r\n\tDayEnabled - {1}\r\n\tWeekEnabled - {2}\r\n\tMonthEnabled - {3}\r\n\tMaxEOD - {4}\r\n\tMaxIntraday - {5}\r\n\tHour_1Enabled - {6}\r\n\tHour_2Enabled - {7}\r\n\tHour_3Enabled - {8}\r\n\tHour_4Enabled - {9}\r\n\tHour_6Enabled - {10}\r\n\tHour_8Enabled - {11}\r\n\tHour_12Enabled - {12}\r\n\tMinute_1Enabled - {13}\r\n\tMinute_2Enabled - {14}\r\n\tMinute_3Enabled - {15}\r\n\tMinute_4Enabled - {16}\r\n\tMinute_5Enabled - {17}\r\n\tMinute_6Enabled - {18}\r\n\tMinute_10Enabled - {19}\r\n\tMinute_12Enabled - {20}\r\n\tMinute_15Enabled - {21}\r\n\tMinute_20Enabled - {22}\r\n\tMinute_30Enabled - {23}\r\n\tMaxTicks - {24}",
                    HistoryLimitation.TickEnabled,
                    HistoryLimitation.DayEnabled,
                    HistoryLimitation.WeekEnabled,
                    HistoryLimitation.MonthEnabled,
                    HistoryLimitation.MaxEOD,
                    HistoryLimitation.MaxIntraday,
                    HistoryLimitation.Hour_1Enabled,
                    HistoryLimitation.Hour_2Enabled,
                    HistoryLimitation.Hour_3Enabled,
                    HistoryLimitation.Hour_4Enabled,
                    HistoryLimitation.Hour_6Enabled,
                    HistoryLimitation.Hour_8Enabled,
                    HistoryLimitation.Hour_12Enabled,
                    HistoryLimitation.Minute_1Enabled,
                    HistoryLimitation.Minute_2Enabled,
                    HistoryLimitation.Minute_3Enabled,
                    HistoryLimitation.Minute_4Enabled,
                    HistoryLimitation.Minute_5Enabled,
                    HistoryLimitation.Minute_6Enabled,
                    HistoryLimitation.Minute_10Enabled,
                    HistoryLimitation.Minute_12Enabled,
                    HistoryLimitation.Minute_15Enabled,
                    HistoryLimitation.Minute_20Enabled,
                    HistoryLimitation.Minute_30Enabled,
                    HistoryLimitation.MaxTicks);
            }

            return str;
        }

        /// <summary>
        /// Flattens the whole result into one header row and one value row of 33 columns: six
        /// general columns, the two list columns, then the 25 history fields.
        /// </summary>
        public override string[] GetCsvLines()
        {
            var result = new List<string>();

            result.Add(string.Join(",",
                                "AllowedBandwidthPerHour",
                                "AllowedBandwidthPerMonth",
                                "AllowedCallsPerHour",
                                "AllowedCallsPerMonth",
                                "Enabled",
                                "ExpirationDate",
                                "AllowedExchanges",
                                "AllowedFunctions",
                                "TickEnabled",
                                "DayEnabled",
                                "WeekEnabled",
                                "MonthEnabled",
                                "MaxEOD",
                                "MaxIntraday",
                                "Hour_1Enabled",
                                "Hour_2Enabled",
                                "Hour_3Enabled",
                                "Hour_4Enabled",
                                "Hour_6Enabled",
                                "Hour_8Enabled",
                                "Hour_12Enabled",
                                "Minute_1Enabled",
                                "Minute_2Enabled",
                                "Minute_3Enabled",
                                "Minute_4Enabled",
                                "Minute_5Enabled",
                                "Minute_6Enabled",
                                "Minute_10Enabled",
                                "Minute_12Enabled",
                                "Minute_15Enabled",
                                "Minute_20Enabled",
                                "Minute_30Enabled",
                                "MaxTicks"));

            // Each list is joined with ";" so it stays in one comma-separated cell: exchanges by
            // ExchangeName, functions as "Name:True". A null list becomes an empty cell through
            // the ?? fallback. Doubles use the inherited _culture. Null-conditional access leaves
            // the HistoryLimitation columns empty when it is null, so the column count stays the
            // same.
            result.Add(string.Join(",",
                                GeneralParams?.AllowedBandwidthPerHour.ToString(_culture),
                                GeneralParams?.AllowedBandwidthPerMonth.ToString(_culture),
                                GeneralParams?.AllowedCallsPerHour,
                                GeneralParams?.AllowedCallsPerMonth,
                                GeneralParams?.Enabled,
                                GeneralParams?.ExpirationDate,
                                string.Join(";", AllowedExchanges?.Select(x => x.ExchangeName) ?? new List<string>()),
                                string.Join(";", AllowedFunctions?.Select(x => string.Format("{0}:{1}", x.FunctionName, x.IsEnabled)) ?? new List<string>()),
                                HistoryLimitation?.TickEnabled,
                                HistoryLimitation?.DayEnabled,
                                HistoryLimitation?.WeekEnabled,
                                HistoryLimitation?.MonthEnabled,
                                HistoryLimitation?.MaxEOD,
                                HistoryLimitation?.MaxIntraday,
                                HistoryLimitation?.Hour_1Enabled,
                                HistoryLimitation?.Hour_2Enabled,
                                HistoryLimitation?.Hour_3Enabled,
                                HistoryLimitation?.Hour_4Enabled,
                                HistoryLimitation?.Hour_6Enabled,
                                HistoryLimitation?.Hour_8Enabled,
                                HistoryLimitation?.Hour_12Enabled,
                                HistoryLimitation?.Minute_1Enabled,
                                HistoryLimitation?.Minute_2Enabled,
                                HistoryLimitation?.Minute_3Enabled,
                                HistoryLimitation?.Minute_4Enabled,
                                HistoryLimitation?.Minute_5Enabled,
                                HistoryLimitation?.Minute_6Enabled,
                                HistoryLimitation?.Minute_10Enabled,
                                HistoryLimitation?.Minute_12Enabled,
                                HistoryLimitation?.Minute_15Enabled,
                                HistoryLimitation?.Minute_20Enabled,
                                HistoryLimitation?.Minute_30Enabled,
                                HistoryLimitation?.MaxTicks));

            return result.ToArray();
        }
    }

    /// <summary>
    /// A flat part holding the account-wide call and bandwidth limits, an optional expiry and an
    /// enabled flag; it is stored as block 0 of DS_LimitationResult.
    /// </summary>
    [ComVisible(false)]
    public class DS_GeneralLimitationParamsResult : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.GeneralLimitationParamsResult;
            }
        }
        public override string RefState
        {
            get
            {
                // The part classes in this file all return an empty RefState and carry no key of
                // their own.
                return string.Empty;
            }
        }

        public double AllowedBandwidthPerHour { get; set; }
        public int AllowedCallsPerHour { get; set; }
        public int AllowedCallsPerMonth { get; set; }
        public double AllowedBandwidthPerMonth { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public bool Enabled { get; set; }

        public DS_GeneralLimitationParamsResult() { }
        public DS_GeneralLimitationParamsResult(byte[] value, byte[] AES_key = null)
        {
            // The read order is double, int, int, double, string, bool, with BandwidthPerMonth
            // after the two call counts. GetBytes must keep this order, even though the properties
            // and the CSV list the fields differently.
            var body = Factory.GetPacketBody(MsgID, value, AES_key, false);
            if (body != null)
            {
                var chank = new BytesReader(body);
                AllowedBandwidthPerHour = chank.GetDouble();
                AllowedCallsPerHour = chank.GetInt32();
                AllowedCallsPerMonth = chank.GetInt32();
                AllowedBandwidthPerMonth = chank.GetDouble();
                // The date travels as text and is turned back into a value by
                // Factory.ParseDateSpec, so the mask GetBytes uses must be one that ParseDateSpec
                // accepts.
                ExpirationDate = Factory.ParseDateSpec(chank.GetString());
                Enabled = chank.GetBool();
            }
        }

        public override Byte[] GetBytes(byte[] AES_key = null)
        {
            var body = new BytesWriter();

            body.SetData(AllowedBandwidthPerHour);
            body.SetData(AllowedCallsPerHour);
            body.SetData(AllowedCallsPerMonth);
            body.SetData(AllowedBandwidthPerMonth);

            // A missing date is sent as an empty string. Otherwise Factory.DATETIME_MASK with the
            // invariant culture keeps the text independent of the machine's locale.
            body.SetData(ExpirationDate == null ? string.Empty : ExpirationDate.Value.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture));
            
            body.SetData(Enabled);

            return Factory.CompletePacket(MsgID, body.GetBytes(), AES_key, false);
        }

        public override string[] GetCsvLines()
        {
            var result = new List<string>();

            result.Add(string.Join(",", 
                                "AllowedBandwidthPerHour", 
                                "AllowedBandwidthPerMonth", 
                                "AllowedCallsPerHour",
                                "AllowedCallsPerMonth",
                                "Enabled",
                                "ExpirationDate"));

            // Doubles go through the inherited _culture. ExpirationDate is passed as an object, so
            // Join formats it with the current culture, and a null date gives an empty cell.
            result.Add(string.Join(",",
                                AllowedBandwidthPerHour.ToString(_culture),
                                AllowedBandwidthPerMonth.ToString(_culture),
                                AllowedCallsPerHour,
                                AllowedCallsPerMonth,
                                Enabled,
                                ExpirationDate));

            return result.ToArray();
        }
    }

    /// <summary>
    /// Per-exchange permissions: an instrument allowance, a delay value and the exchange name, plus
    /// the instruments used in this session as DS_StringType items. Each of these is one packet
    /// inside block 1 of DS_LimitationResult.
    /// </summary>
    [ComVisible(false)]
    public class DS_ExchangePermissionsParamsResult : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.ExchangePermissionsParamsResult;
            }
        }
        public override string RefState
        {
            get
            {
                return string.Empty;
            }
        }
        public int AllowedInstruments { get; set; }
        public int DataDelay { get; set; }
        public string ExchangeName { get; set; }
        public List<DS_StringType> UsedInstrumentsInThisSession { get; set; }

        public DS_ExchangePermissionsParamsResult() { }
        public DS_ExchangePermissionsParamsResult(byte[] value, byte[] AES_key = null)
        {
            // This body is block-structured too: block 0 is a simple packet holding the three
            // scalars, and block 1 is a block of DS_StringType packets.
            var body = Factory.GetPacketBody(MsgID, value, AES_key, true);
            if (body != null)
            {
                var blocklist = Factory.GetBlockPackages(body);
                if (blocklist.Count > 0)
                {
                    // Factory.SimplesGetBody reads the body of the simple packet that GetBytes
                    // builds with Factory.SimplesGetBytes. The order AllowedInstruments,
                    // DataDelay, ExchangeName must match on both sides.
                    var chank = new BytesReader(Factory.SimplesGetBody(blocklist[0]));
                    AllowedInstruments = chank.GetInt32();
                    DataDelay = chank.GetInt32();
                    ExchangeName = chank.GetString();
                }

                // The list is set to empty even when block 1 is absent, so after a non-null body
                // callers get an empty list, never null.
                UsedInstrumentsInThisSession = new List<DS_StringType>();
                if (blocklist.Count > 1)
                {
                    // blocklist is reused for the inner items. This works only because no outer
                    // block is read afterwards; a further outer block would need its own variable.
                    blocklist = Factory.GetBlockPackages(blocklist[1]);
                    foreach (var item in blocklist)
                    {
                        UsedInstrumentsInThisSession.Add(new DS_StringType(item, null));
                    }
                }
            }
        }

        public override Byte[] GetBytes(byte[] AES_key = null)
        {
            var result = new byte[0];

            var chank = new BytesWriter();
            chank.SetData(AllowedInstruments);
            chank.SetData(DataDelay);
            chank.SetData(ExchangeName);
            // The scalars are wrapped as a simple packet before insertion, which is the form the
            // constructor expects to find as block 0.
            result = BytesWriter.InsertBytes(Factory.SimplesGetBytes(chank.GetBytes()), result);

            // The used-instrument list follows as the second block, serialised with no key like
            // the outer result's parts.
            result = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_StringType>(UsedInstrumentsInThisSession, null), result);

            return Factory.CompletePacket(MsgID, result, AES_key, true);
        }

        public override string[] GetCsvLines()
        {
            var result = new List<string>();

            result.Add(string.Join(",",
                                "AllowedInstruments",
                                "DataDelay",
                                "ExchangeName",
                                "UsedInstrumentsInThisSession"));

            // Used instruments are joined with ";" into one cell by their Value, and a null list
            // gives an empty cell.
            result.Add(string.Join(",",
                                AllowedInstruments,
                                DataDelay,
                                ExchangeName,
                                string.Join(";", UsedInstrumentsInThisSession?.Select(x => x.Value) ?? new List<string>())));

            return result.ToArray();
        }
    }

    /// <summary>
    /// A flat pair of a function name and its enabled flag; each is one packet in block 2 of
    /// DS_LimitationResult.
    /// </summary>
    [ComVisible(false)]
    public class DS_FunctionPermissionsParamsResult : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.FunctionPermissionsParamsResult;
            }
        }
        public override string RefState
        {
            get
            {
                return string.Empty;
            }
        }

        public string FunctionName { get; set; }
        public bool IsEnabled { get; set; }

        public DS_FunctionPermissionsParamsResult() { }
        public DS_FunctionPermissionsParamsResult(byte[] value, byte[] AES_key = null)
        {
            // A null body leaves FunctionName null and IsEnabled false. GetBytes writes the name
            // and then the flag, the same order read here.
            var body = Factory.GetPacketBody(MsgID, value, AES_key, false);
            if (body != null)
            {
                var chank = new BytesReader(body);
                FunctionName = chank.GetString();
                IsEnabled = chank.GetBool();
            }
        }

        public override Byte[] GetBytes(byte[] AES_key = null)
        {
            var body = new BytesWriter();

            body.SetData(FunctionName);
            body.SetData(IsEnabled);

            return Factory.CompletePacket(MsgID, body.GetBytes(), AES_key, false);
        }

        public override string[] GetCsvLines()
        {
            var result = new List<string>();

            result.Add(string.Join(",",
                                "FunctionName",
                                "IsEnabled"));

            result.Add(string.Join(",",
                                FunctionName,
                                IsEnabled));

            return result.ToArray();
        }
    }

    /// <summary>
    /// A flat record of 22 flags and three integer limits (MaxEOD, MaxIntraday, MaxTicks), stored
    /// as block 3 of DS_LimitationResult.
    /// </summary>
    [ComVisible(false)]
    public class DS_HistoryLimitationParamsResult : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.HistoryLimitationParamsResult;
            }
        }
        public override string RefState
        {
            get
            {
                return string.Empty;
            }
        }

        public bool TickEnabled { get; set; }
        public bool DayEnabled { get; set; }
        public bool WeekEnabled { get; set; }
        public bool MonthEnabled { get; set; }
        public int MaxEOD { get; set; }
        public int MaxIntraday { get; set; }
        public bool Hour_1Enabled { get; set; }
        public bool Hour_2Enabled { get; set; }
        public bool Hour_3Enabled { get; set; }
        public bool Hour_4Enabled { get; set; }
        public bool Hour_6Enabled { get; set; }
        public bool Hour_8Enabled { get; set; }
        public bool Hour_12Enabled { get; set; }
        public bool Minute_1Enabled { get; set; }
        public bool Minute_2Enabled { get; set; }
        public bool Minute_3Enabled { get; set; }
        public bool Minute_4Enabled { get; set; }
        public bool Minute_5Enabled { get; set; }
        public bool Minute_6Enabled { get; set; }
        public bool Minute_10Enabled { get; set; }
        public bool Minute_12Enabled { get; set; }
        public bool Minute_15Enabled { get; set; }
        public bool Minute_20Enabled { get; set; }
        public bool Minute_30Enabled { get; set; }
        public int MaxTicks { get; set; }

        public DS_HistoryLimitationParamsResult() { }
        public DS_HistoryLimitationParamsResult(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key, false);
            if (body != null)
            {
                // The 25 fields are read as four flags, MaxEOD and MaxIntraday as Int32 values,
                // seven hour flags, eleven minute flags, and MaxTicks last. GetBytes writes the
                // identical sequence. A field added on one side must be added at the same place on
                // the other, or every later value is read from the wrong bytes.
                var chank = new BytesReader(body);

                TickEnabled = chank.GetBool();
                DayEnabled = chank.GetBool();
                WeekEnabled = chank.GetBool();
                MonthEnabled = chank.GetBool();
                MaxEOD = chank.GetInt32();
                MaxIntraday = chank.GetInt32();
                Hour_1Enabled = chank.GetBool();
                Hour_2Enabled = chank.GetBool();
                Hour_3Enabled = chank.GetBool();
                Hour_4Enabled = chank.GetBool();
                Hour_6Enabled = chank.GetBool();
                Hour_8Enabled = chank.GetBool();
                Hour_12Enabled = chank.GetBool();
                Minute_1Enabled = chank.GetBool();
                Minute_2Enabled = chank.GetBool();
                Minute_3Enabled = chank.GetBool();
                Minute_4Enabled = chank.GetBool();
                Minute_5Enabled = chank.GetBool();
                Minute_6Enabled = chank.GetBool();
                Minute_10Enabled = chank.GetBool();
                Minute_12Enabled = chank.GetBool();
                Minute_15Enabled = chank.GetBool();
                Minute_20Enabled = chank.GetBool();
                Minute_30Enabled = chank.GetBool();
                MaxTicks = chank.GetInt32();
            }
        }

        public override Byte[] GetBytes(byte[] AES_key = null)
        {
            var body = new BytesWriter();

            body.SetData(TickEnabled);
            body.SetData(DayEnabled);
            body.SetData(WeekEnabled);
            body.SetData(MonthEnabled);
            body.SetData(MaxEOD);
            body.SetData(MaxIntraday);
            body.SetData(Hour_1Enabled);
            body.SetData(Hour_2Enabled);
            body.SetData(Hour_3Enabled);
            body.SetData(Hour_4Enabled);
            body.SetData(Hour_6Enabled);
            body.SetData(Hour_8Enabled);
            body.SetData(Hour_12Enabled);
            body.SetData(Minute_1Enabled);
            body.SetData(Minute_2Enabled);
            body.SetData(Minute_3Enabled);
            body.SetData(Minute_4Enabled);
            body.SetData(Minute_5Enabled);
            body.SetData(Minute_6Enabled);
            body.SetData(Minute_10Enabled);
            body.SetData(Minute_12Enabled);
            body.SetData(Minute_15Enabled);
            body.SetData(Minute_20Enabled);
            body.SetData(Minute_30Enabled);
            body.SetData(MaxTicks);

            return Factory.CompletePacket(MsgID, body.GetBytes(), AES_key, false);
        }

        public override string[] GetCsvLines()
        {
            var result = new List<string>();

            // The header and value rows list the fields in wire order, 25 columns each, and the
            // bools print as True or False.
            result.Add(string.Join(",",
                                "TickEnabled",
                                "DayEnabled",
                                "WeekEnabled",
                                "MonthEnabled",
                                "MaxEOD",
                                "MaxIntraday",
                                "Hour_1Enabled",
                                "Hour_2Enabled",
                                "Hour_3Enabled",
                                "Hour_4Enabled",
                                "Hour_6Enabled",
                                "Hour_8Enabled",
                                "Hour_12Enabled",
                                "Minute_1Enabled",
                                "Minute_2Enabled",
                                "Minute_3Enabled",
                                "Minute_4Enabled",
                                "Minute_5Enabled",
                                "Minute_6Enabled",
                                "Minute_10Enabled",
                                "Minute_12Enabled",
                                "Minute_15Enabled",
                                "Minute_20Enabled",
                                "Minute_30Enabled",
                                "MaxTicks"));

            result.Add(string.Join(",",
                                TickEnabled,
                                DayEnabled,
                                WeekEnabled,
                                MonthEnabled,
                                MaxEOD,
                                MaxIntraday,
                                Hour_1Enabled,
                                Hour_2Enabled,
                                Hour_3Enabled,
                                Hour_4Enabled,
                                Hour_6Enabled,
                                Hour_8Enabled,
                                Hour_12Enabled,
                                Minute_1Enabled,
                                Minute_2Enabled,
                                Minute_3Enabled,
                                Minute_4Enabled,
                                Minute_5Enabled,
                                Minute_6Enabled,
                                Minute_10Enabled,
                                Minute_12Enabled,
                                Minute_15Enabled,
                                Minute_20Enabled,
                                Minute_30Enabled,
                                MaxTicks));

            return result.ToArray();
        }
    }

    /// <summary>
    /// A flat record of seven flags, one hour flag followed by six minute flags, with its own
    /// MsgID. DS_LimitationResult does not read it as any of its four blocks.
    /// </summary>
    [ComVisible(false)]
    public class DS_SnapshotLimitationParamsResult : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.SnapshotLimitationParamsResult;
            }
        }
        public override string RefState
        {
            get
            {
                return string.Empty;
            }
        }

        public bool Hour_1Enabled { get; set; }
        public bool Minute_1Enabled { get; set; }
        public bool Minute_2Enabled { get; set; }
        public bool Minute_5Enabled { get; set; }
        public bool Minute_10Enabled { get; set; }
        public bool Minute_15Enabled { get; set; }
        public bool Minute_30Enabled { get; set; }

        public DS_SnapshotLimitationParamsResult() { }
        public DS_SnapshotLimitationParamsResult(byte[] value, byte[] AES_key = null)
        {
            // The read and write order is Hour_1Enabled first, then the minute flags from 1 up to
            // 30. A null body leaves all seven flags false.
            var body = Factory.GetPacketBody(MsgID, value, AES_key, false);
            if (body != null)
            {
                var chank = new BytesReader(body);
                Hour_1Enabled = chank.GetBool();
                Minute_1Enabled = chank.GetBool();
                Minute_2Enabled = chank.GetBool();
                Minute_5Enabled = chank.GetBool();
                Minute_10Enabled = chank.GetBool();
                Minute_15Enabled = chank.GetBool();
                Minute_30Enabled = chank.GetBool();
            }
        }

        public override Byte[] GetBytes(byte[] AES_key = null)
        {
            var body = new BytesWriter();

            body.SetData(Hour_1Enabled);
            body.SetData(Minute_1Enabled);
            body.SetData(Minute_2Enabled);
            body.SetData(Minute_5Enabled);
            body.SetData(Minute_10Enabled);
            body.SetData(Minute_15Enabled);
            body.SetData(Minute_30Enabled);

            return Factory.CompletePacket(MsgID, body.GetBytes(), AES_key, false);
        }

        public override string[] GetCsvLines()
        {
            var result = new List<string>();

            // One header row and one value row of seven columns, in the same order as the wire
            // fields.
            result.Add(string.Join(",",
                                "Hour_1Enabled",
                                "Minute_1Enabled",
                                "Minute_2Enabled",
                                "Minute_5Enabled",
                                "Minute_10Enabled",
                                "Minute_15Enabled",
                                "Minute_30Enabled"));

            result.Add(string.Join(",",
                                Hour_1Enabled,
                                Minute_1Enabled,
                                Minute_2Enabled,
                                Minute_5Enabled,
                                Minute_10Enabled,
                                Minute_15Enabled,
                                Minute_30Enabled));
            
            return result.ToArray();
        }
    }
}
