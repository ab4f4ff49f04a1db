// Replacement of the IB client library: the plain message format (not IB's own) that it and the TWS
// stand-in share. A message is one line: its name, then its fields, separated by tabs, each field
// escaped so that it holds no tab or line break.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace IBApi
{
    /// <summary>
    /// IB's own protocol frames each message with a four-byte length and ends every field with a
    /// NUL byte, so TWS cannot read these lines.
    /// </summary>
    public static class Wire
    {
        public static void Send(TextWriter writer, string name, params object[] fields)
        {
            var parts = new List<string> { name };
            foreach (object field in fields)
            {
                switch (field)
                {
                    case Contract c:
                        parts.AddRange(new[] { Text(c.ConId), c.Symbol, c.SecType, c.LastTradeDateOrContractMonth, Text(c.Strike), c.Right, c.Multiplier, c.Exchange, c.Currency, c.TradingClass });
                        break;
                    case Order o:
                        parts.AddRange(new[] { Text(o.PermId), o.Action, Text(o.TotalQuantity), o.OrderType, Text(o.LmtPrice), o.Tif, Text(o.OutsideRth), o.OpenClose, o.Account, o.FaProfile, Text(o.FilledQuantity) });
                        break;
                    case OrderState s:
                        parts.AddRange(new[] { s.Status, s.CompletedTime });
                        break;
                    default:
                        parts.Add(Text(field));
                        break;
                }
            }
            lock (writer)
            {
                writer.Write(string.Join("\t", parts.Select(p => Uri.EscapeDataString(p ?? ""))) + "\n");
                writer.Flush();
            }
        }

        private static string Text(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// One message as read: its name, and its fields taken one after another.
    /// </summary>
    public class WireMessage
    {
        private readonly string[] _fields;
        private int _next = 1;

        public WireMessage(string line)
        {
            _fields = line.Split('\t').Select(Uri.UnescapeDataString).ToArray();
        }

        public string Name
        {
            get { return _fields[0]; }
        }

        public string Text()
        {
            return _fields[_next++];
        }

        public int Int()
        {
            return int.Parse(Text(), CultureInfo.InvariantCulture);
        }

        public double Double()
        {
            return double.Parse(Text(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// bool.Parse wants True or False, as Send writes them; IB's protocol sends booleans as 0
        /// or 1.
        /// </summary>
        public bool Bool()
        {
            return bool.Parse(Text());
        }

        public Contract Contract()
        {
            return new Contract { ConId = Int(), Symbol = Text(), SecType = Text(), LastTradeDateOrContractMonth = Text(), Strike = Double(), Right = Text(), Multiplier = Text(), Exchange = Text(), Currency = Text(), TradingClass = Text() };
        }

        public Order Order()
        {
            return new Order { PermId = Int(), Action = Text(), TotalQuantity = Double(), OrderType = Text(), LmtPrice = Double(), Tif = Text(), OutsideRth = Bool(), OpenClose = Text(), Account = Text(), FaProfile = Text(), FilledQuantity = Double() };
        }

        public OrderState OrderState()
        {
            return new OrderState { Status = Text(), CompletedTime = Text() };
        }
    }
}
