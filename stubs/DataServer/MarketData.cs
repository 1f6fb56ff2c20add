// Part of the stand-in for the market-data server: the data file and what is computed from it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using syraVik.DataStream;

namespace DataServer
{
    class Tick
    {
        public DateTime Time;
        public double Price, Bid, Ask;
        public int Quantity, OpenInterest;
    }

    class Instrument
    {
        public string Exchange, Identifier, Type, Product, Expiry, OptionType, Token;
        public double Strike;
        public int Lot;
        public List<Tick> Ticks = new List<Tick>();
    }

    class GreeksRow
    {
        public string Token;
        public DateTime Time;
        public double IV, Delta, Gamma, Theta, Vega;
    }

    class Message
    {
        public string Exchange, Key, Text;
        public DateTime Time;
    }

    /// <summary>
    /// Everything the server answers is computed here from the lines of the data file and the
    /// request's own fields.
    /// </summary>
    class MarketData
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public readonly Dictionary<string, int> Exchanges = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        public readonly List<Instrument> Instruments = new List<Instrument>();
        public readonly List<GreeksRow> Greeks = new List<GreeksRow>();
        public readonly List<Message> ExchangeMessages = new List<Message>();
        public readonly List<Message> MarketMessages = new List<Message>();
        public readonly List<KeyValuePair<string, bool>> Functions = new List<KeyValuePair<string, bool>>();
        public string[] Limitation = new string[0];
        public string ServerId;

        public MarketData(string path)
        {
            foreach (var line in File.ReadAllLines(path).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
            {
                var f = line.Split(',').Select(x => x.Trim()).ToArray();
                switch (f[0])
                {
                    case "exchange": Exchanges[f[1]] = int.Parse(f[2]); break;
                    case "instrument":
                        Instruments.Add(new Instrument
                        {
                            Exchange = f[1], Identifier = f[2], Type = f[3], Product = f[4], Expiry = f[5], OptionType = f[6],
                            Strike = Number(f[7]), Lot = int.Parse(f[8]), Token = f[9]
                        });
                        break;
                    case "tick":
                        Find(f[1], f[2], false).Ticks.Add(new Tick
                        {
                            Time = Date(f[3]), Price = Number(f[4]), Quantity = int.Parse(f[5]),
                            Bid = Number(f[6]), Ask = Number(f[7]), OpenInterest = int.Parse(f[8])
                        });
                        break;
                    case "greeks":
                        Greeks.Add(new GreeksRow
                        {
                            Token = f[1], Time = Date(f[2]), IV = Number(f[3]), Delta = Number(f[4]),
                            Gamma = Number(f[5]), Theta = Number(f[6]), Vega = Number(f[7])
                        });
                        break;
                    case "exchangemessage": ExchangeMessages.Add(new Message { Exchange = f[1], Time = Date(f[2]), Key = f[3], Text = f[4] }); break;
                    case "marketmessage": MarketMessages.Add(new Message { Exchange = f[1], Time = Date(f[2]), Key = f[3], Text = f[4] }); break;
                    case "limitation": Limitation = f.Skip(1).ToArray(); break;
                    case "function": Functions.Add(new KeyValuePair<string, bool>(f[1], bool.Parse(f[2]))); break;
                    case "serverid": ServerId = f[1]; break;
                }
            }
            foreach (var instrument in Instruments)
                instrument.Ticks.Sort((a, b) => a.Time.CompareTo(b.Time));
        }

        public static double Number(string value)
        {
            return string.IsNullOrEmpty(value) ? 0 : double.Parse(value, Invariant);
        }

        private static DateTime Date(string value)
        {
            return DateTime.ParseExact(value, "yyyy-MM-dd HH:mm:ss", Invariant);
        }

        private static bool Matches(string filter, string value)
        {
            return string.IsNullOrEmpty(filter) || string.Equals(filter, value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A short identifier is the instrument's token.
        /// </summary>
        public Instrument Find(string exchange, string id, bool isShort)
        {
            return Instruments.FirstOrDefault(x => Matches(exchange, x.Exchange) && !string.IsNullOrEmpty(id) &&
                string.Equals(isShort ? x.Token : x.Identifier, id, StringComparison.OrdinalIgnoreCase));
        }

        public Instrument FindByToken(string token)
        {
            return Instruments.FirstOrDefault(x => x.Token == token);
        }

        public IEnumerable<Instrument> Filter(string exchange, string type, string product, string expiry, string optionType, string strike)
        {
            return Instruments.Where(x => Matches(exchange, x.Exchange) && Matches(type, x.Type) && Matches(product, x.Product)
                && Matches(expiry, x.Expiry) && Matches(optionType, x.OptionType)
                && (string.IsNullOrEmpty(strike) || Number(strike) == x.Strike));
        }

        /// <summary>
        /// Options of a product, cut to the depth strikes on each side of the strike nearest the
        /// given one when both are given.
        /// </summary>
        public List<Instrument> Chain(string exchange, string product, string expiry, string optionType, double strike, int depth)
        {
            var options = Filter(exchange, null, product, expiry, optionType, null).Where(x => x.OptionType.Length > 0).ToList();
            if (strike <= 0 || depth <= 0 || options.Count == 0)
                return options;
            var strikes = options.Select(x => x.Strike).Distinct().OrderBy(x => x).ToList();
            var nearest = strikes.IndexOf(strikes.OrderBy(x => Math.Abs(x - strike)).First());
            var kept = strikes.Skip(Math.Max(0, nearest - depth)).Take(2 * depth + 1).ToList();
            return options.Where(x => kept.Contains(x.Strike)).ToList();
        }

        /// <summary>
        /// The quote as it stood after the tick at index: the day's open, high, low, volume and
        /// value so far, and the change against the previous day's last price as close.
        /// </summary>
        public DS_LastQuoteResult Quote(Instrument instrument, int index)
        {
            var tick = instrument.Ticks[index];
            var day = instrument.Ticks.Take(index + 1).Where(x => x.Time.Date == tick.Time.Date).ToList();
            var previous = instrument.Ticks.LastOrDefault(x => x.Time.Date < tick.Time.Date);
            var close = previous != null ? previous.Price : day[0].Price;
            var quantity = day.Sum(x => x.Quantity);
            var value = day.Sum(x => x.Price * x.Quantity);
            return new DS_LastQuoteResult
            {
                Exchange = instrument.Exchange,
                InstrumentIdentifier = instrument.Identifier,
                LastTradeTime = tick.Time,
                ServerTime = tick.Time,
                AverageTradedPrice = quantity > 0 ? value / quantity : tick.Price,
                BuyPrice = tick.Bid,
                BuyQty = tick.Quantity,
                SellPrice = tick.Ask,
                SellQty = tick.Quantity,
                Close = close,
                Open = day[0].Price,
                High = day.Max(x => x.Price),
                Low = day.Min(x => x.Price),
                LastTradePrice = tick.Price,
                LastTradeQty = tick.Quantity,
                OpenInterest = tick.OpenInterest,
                OpenInterestChange = tick.OpenInterest - (previous != null ? previous.OpenInterest : day[0].OpenInterest),
                QuotationLot = instrument.Lot,
                TotalQtyTraded = quantity,
                Value = value,
                PriceChange = tick.Price - close,
                PriceChangePercentage = close != 0 ? (tick.Price - close) / close * 100 : 0
            };
        }

        public DS_LastQuoteResult LastQuote(Instrument instrument)
        {
            return Quote(instrument, instrument.Ticks.Count - 1);
        }

        /// <summary>
        /// Gainers by falling change, then losers by rising change, each cut to the count.
        /// </summary>
        public List<DS_LastQuoteResult> GainersLosers(string exchange, int count, int step)
        {
            var quotes = Instruments.Where(x => Matches(exchange, x.Exchange) && x.Ticks.Count > 0)
                .Select(x => step < 0 ? LastQuote(x) : Quote(x, step % x.Ticks.Count)).ToList();
            return quotes.Where(x => x.PriceChangePercentage > 0).OrderByDescending(x => x.PriceChangePercentage).Take(count)
                .Concat(quotes.Where(x => x.PriceChangePercentage < 0).OrderBy(x => x.PriceChangePercentage).Take(count)).ToList();
        }

        public static DateTime Bucket(DateTime time, HistoryType type, int period)
        {
            period = Math.Max(period, 1);
            switch (type)
            {
                case HistoryType.Minute:
                    var minutes = (int)time.TimeOfDay.TotalMinutes;
                    return time.Date.AddMinutes(minutes - minutes % period);
                case HistoryType.Hour:
                    return time.Date.AddHours(time.Hour - time.Hour % period);
                case HistoryType.Week:
                    var weeks = (time.Date - DateTime.MinValue).Days / 7;
                    return DateTime.MinValue.AddDays(7 * (weeks - weeks % period));
                case HistoryType.Month:
                    var months = time.Year * 12 + time.Month - 1;
                    months -= months % period;
                    return new DateTime(months / 12, months % 12 + 1, 1);
                default:
                    var days = (time.Date - DateTime.MinValue).Days;
                    return DateTime.MinValue.AddDays(days - days % period);
            }
        }

        /// <summary>
        /// OHLC bars of the ticks up to index, one per bucket of the periodicity and period.
        /// </summary>
        public List<DS_HistoryOHLCResultItem> Bars(Instrument instrument, HistoryType type, int period, int index = -1)
        {
            var ticks = index < 0 ? instrument.Ticks : instrument.Ticks.Take(index + 1).ToList();
            return ticks.GroupBy(x => Bucket(x.Time, type, period)).Select(g => new DS_HistoryOHLCResultItem
            {
                LastTradeTime = g.Key,
                Open = g.First().Price,
                High = g.Max(x => x.Price),
                Low = g.Min(x => x.Price),
                Close = g.Last().Price,
                TradedQty = g.Sum(x => x.Quantity),
                OpenInterest = g.Last().OpenInterest,
                QuotationLot = instrument.Lot
            }).ToList();
        }

        /// <summary>
        /// Copies the values of the properties that both types have.
        /// </summary>
        public static T Copy<T>(object source) where T : new()
        {
            var result = new T();
            foreach (var property in typeof(T).GetProperties().Where(x => x.CanWrite))
            {
                var from = source.GetType().GetProperty(property.Name);
                if (from != null && from.PropertyType == property.PropertyType)
                    property.SetValue(result, from.GetValue(source));
            }
            return result;
        }

        public static DS_SnapshotResultItem SnapshotItem(Instrument instrument, DS_HistoryOHLCResultItem bar)
        {
            var item = Copy<DS_SnapshotResultItem>(bar);
            item.InstrumentIdentifier = instrument.Identifier;
            item.Exchange = instrument.Exchange;
            item.TokenNumber = instrument.Token;
            return item;
        }

        /// <summary>
        /// Ticks from from to to; DateTime.MinValue leaves a side open. A max over 0 keeps the
        /// latest max items.
        /// </summary>
        public static List<T> Cut<T>(IEnumerable<T> items, Func<T, DateTime> time, DateTime from, DateTime to, int max)
        {
            var list = items.Where(x => (from == DateTime.MinValue || time(x) >= from) && (to == DateTime.MinValue || time(x) <= to)).ToList();
            return max > 0 ? list.Skip(Math.Max(0, list.Count - max)).ToList() : list;
        }

        public DS_LastQuoteOptionGreeksResult GreeksResult(GreeksRow row)
        {
            return new DS_LastQuoteOptionGreeksResult
            {
                Exchange = FindByToken(row.Token).Exchange,
                Token = row.Token,
                Timestamp = row.Time,
                IV = row.IV,
                Delta = row.Delta,
                Gamma = row.Gamma,
                Theta = row.Theta,
                Vega = row.Vega
            };
        }

        public GreeksRow LastGreeks(string token, int step = -1)
        {
            var rows = Greeks.Where(x => x.Token == token).ToList();
            if (rows.Count == 0)
                return null;
            return step < 0 ? rows.Last() : rows[step % rows.Count];
        }

        /// <summary>
        /// An option's quote at the step joined with its greeks at the same step.
        /// </summary>
        public DS_OptionGreeksChainWithQuoteResult GreeksWithQuote(Instrument instrument, int step)
        {
            var quote = step < 0 ? LastQuote(instrument) : Quote(instrument, step % instrument.Ticks.Count);
            var greeks = LastGreeks(instrument.Token, step) ?? new GreeksRow();
            var result = Copy<DS_OptionGreeksChainWithQuoteResult>(quote);
            result.IV = greeks.IV;
            result.Delta = greeks.Delta;
            result.Gamma = greeks.Gamma;
            result.Theta = greeks.Theta;
            result.Vega = greeks.Vega;
            return result;
        }
    }
}
