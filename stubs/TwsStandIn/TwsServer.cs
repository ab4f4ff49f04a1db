// Stands in for TWS (Interactive Brokers' Trader Workstation), which can't be had here: a plain server
// on 127.0.0.1 that answers the IB client replacement's messages from a book of its own (orders,
// positions, cash) that lasts while it runs. A limit order fills at once at its limit price; a market
// order stays working, as there is no market to price it.
// Start: TwsStandIn.exe PORT ACCOUNT CASH
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IBApi;

namespace TwsStandIn
{
    public class TwsServer
    {
        private readonly string _account;
        private readonly double _startCash;
        private readonly TextWriter _log;
        private readonly object _book = new object();
        private readonly List<BookedOrder> _orders = new List<BookedOrder>();
        private readonly Dictionary<string, Holding> _holdings = new Dictionary<string, Holding>();
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private double _cash;
        private int _nextOrderId = 1;
        private int _nextPermId = 1;
        private TcpListener _listener;

        public TwsServer(string account, double cash, TextWriter log)
        {
            _account = account;
            _startCash = _cash = cash;
            _log = TextWriter.Synchronized(log);
        }

        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("usage: TwsStandIn.exe PORT ACCOUNT CASH");
                return 1;
            }
            var server = new TwsServer(args[1], double.Parse(args[2], CultureInfo.InvariantCulture), Console.Out);
            server.Start(int.Parse(args[0]));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Listens on 127.0.0.1 (port 0: a free one) and returns the port.
        /// </summary>
        public int Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _log.WriteLine("TWS stand-in listening on 127.0.0.1:" + port);
            new Thread(Accept) { IsBackground = true }.Start();
            return port;
        }

        public void Stop()
        {
            _listener.Stop();
            lock (_clients)
            {
                _clients.ForEach(c => c.Close());
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    lock (_clients)
                    {
                        _clients.Add(client);
                    }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            int clientId = 0;
            try
            {
                var reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
                var writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lock (_book)
                    {
                        Answer(new WireMessage(line), writer, ref clientId);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            client.Close();
            _log.WriteLine("client " + clientId + " gone");
        }

        private void Answer(WireMessage m, TextWriter writer, ref int clientId)
        {
            // Requests not listed here, such as cancels or market data, get no reply at all, while
            // TWS answers them.
            switch (m.Name)
            {
                case "clientId":
                    clientId = m.Int();
                    _log.WriteLine("client " + clientId + " connected");
                    Wire.Send(writer, "nextValidId", _nextOrderId);
                    Wire.Send(writer, "managedAccounts", _account);
                    // The connect reply always ends with one fixed 2104 farm notice, whereas TWS
                    // sends such notices according to its real data-farm connections.
                    Wire.Send(writer, "error", -1, 2104, "Market data farm connection is OK");
                    break;
                case "placeOrder":
                    Place(new BookedOrder { Id = m.Int(), Contract = m.Contract(), Order = m.Order(), ClientId = clientId }, writer);
                    break;
                case "reqAllOpenOrders":
                    foreach (BookedOrder booked in _orders.Where(o => o.CompletedTime == null))
                    {
                        Wire.Send(writer, "openOrder", booked.Id, booked.Contract, booked.Order, new OrderState { Status = "Submitted" });
                        SendStatus(writer, booked, "Submitted", 0);
                    }
                    Wire.Send(writer, "openOrderEnd");
                    break;
                case "reqCompletedOrders":
                    foreach (BookedOrder booked in _orders.Where(o => o.CompletedTime != null))
                    {
                        Wire.Send(writer, "completedOrder", booked.Contract, booked.Order, new OrderState { Status = "Filled", CompletedTime = booked.CompletedTime });
                    }
                    Wire.Send(writer, "completedOrdersEnd");
                    break;
                case "reqPositions":
                    foreach (Holding holding in _holdings.Values)
                    {
                        Wire.Send(writer, "position", _account, holding.Contract, holding.Quantity, holding.AveragePrice);
                    }
                    Wire.Send(writer, "positionEnd");
                    break;
                case "reqAccountSummary":
                    int reqId = m.Int();
                    // the group: the book has one account
                    m.Text();
                    Dictionary<string, double> figures = Figures();
                    foreach (string tag in m.Text().Split(',').Where(figures.ContainsKey))
                    {
                        // Every figure is tagged "USD" here, where TWS gives each value in the
                        // account's own currency.
                        Wire.Send(writer, "accountSummary", reqId, _account, tag, figures[tag], "USD");
                    }
                    Wire.Send(writer, "accountSummaryEnd", reqId);
                    break;
            }
        }

        private void Place(BookedOrder booked, TextWriter writer)
        {
            Contract c = booked.Contract;
            Order o = booked.Order;
            _log.WriteLine("placeOrder " + booked.Id + ": " + o.Action + " " + o.TotalQuantity + " " + c.SecType + " " + c.Symbol + " " + c.Exchange + " " + c.LastTradeDateOrContractMonth + " x" + c.Multiplier + " " + o.OrderType + " " + o.LmtPrice);
            if (o.TotalQuantity == 0 || string.IsNullOrEmpty(c.Symbol))
            {
                Wire.Send(writer, "error", booked.Id, 201, "Order rejected - reason: " + (o.TotalQuantity == 0 ? "the quantity is 0" : "no symbol"));
                return;
            }
            if (string.IsNullOrEmpty(o.Account))
            {
                o.Account = _account;
            }
            o.PermId = _nextPermId++;
            _nextOrderId = Math.Max(_nextOrderId, booked.Id + 1);
            _orders.Add(booked);
            Wire.Send(writer, "openOrder", booked.Id, c, o, new OrderState { Status = "Submitted" });
            SendStatus(writer, booked, "Submitted", 0);

            if (o.OrderType == "LMT")
            {
                Fill(c, o.Action == "BUY" ? o.TotalQuantity : -o.TotalQuantity, o.LmtPrice);
                o.FilledQuantity = o.TotalQuantity;
                booked.CompletedTime = DateTime.Now.ToString("yyyyMMdd-HH:mm:ss");
                SendStatus(writer, booked, "Filled", o.LmtPrice);
            }
        }

        private static void SendStatus(TextWriter writer, BookedOrder booked, string status, double avgFillPrice)
        {
            Order o = booked.Order;
            // The parent id, why-held text and market cap price are fixed at 0, "" and 0.0, and
            // the last fill price is the average price passed in; TWS fills these from the order's
            // actual executions.
            Wire.Send(writer, "orderStatus", booked.Id, status, o.FilledQuantity, o.TotalQuantity - o.FilledQuantity, avgFillPrice, o.PermId, 0, avgFillPrice, booked.ClientId, "", 0.0);
        }

        /// <summary>
        /// Moves the position and the cash by a fill of quantity (negative: sold) at price.
        /// </summary>
        private void Fill(Contract contract, double quantity, double price)
        {
            _cash -= quantity * price * Multiplier(contract);
            string key = string.Join(" ", contract.SecType, contract.Symbol, contract.Exchange, contract.LastTradeDateOrContractMonth, contract.Multiplier);
            Holding holding;
            if (!_holdings.TryGetValue(key, out holding))
            {
                holding = _holdings[key] = new Holding { Contract = contract };
            }
            double held = holding.Quantity + quantity;
            if (held == 0)
            {
                _holdings.Remove(key);
            }
            else if (Math.Sign(held) != Math.Sign(holding.Quantity))
            {
                holding.AveragePrice = price;
            }
            else if (Math.Abs(held) > Math.Abs(holding.Quantity))
            {
                holding.AveragePrice = (holding.AveragePrice * holding.Quantity + price * quantity) / held;
            }
            holding.Quantity = held;
        }

        private Dictionary<string, double> Figures()
        {
            // Positions are valued at their average cost, not at market prices as TWS does, so
            // buying alone leaves NetLiquidation unchanged. For example, with 100000 cash, buying
            // 10 at 150 (multiplier 1) gives cash 98500, atCost 1500 and net 100000. Margin is the
            // full gross cost of 1500, far from TWS's margin rules, which leaves AvailableFunds at
            // 98500.
            double atCost = _holdings.Values.Sum(h => h.Quantity * h.AveragePrice * Multiplier(h.Contract));
            double gross = _holdings.Values.Sum(h => Math.Abs(h.Quantity) * h.AveragePrice * Multiplier(h.Contract));
            double net = _cash + atCost;
            return new Dictionary<string, double>
            {
                { "NetLiquidation", net },
                { "EquityWithLoanValue", net },
                { "PreviousEquityWithLoanValue", _startCash },
                { "InitMarginReq", gross },
                { "MaintMarginReq", gross },
                { "AvailableFunds", net - gross }
            };
        }

        private static double Multiplier(Contract contract)
        {
            return string.IsNullOrEmpty(contract.Multiplier) ? 1 : double.Parse(contract.Multiplier, CultureInfo.InvariantCulture);
        }

        private class BookedOrder
        {
            public int Id { get; set; }
            public Contract Contract { get; set; }
            public Order Order { get; set; }
            public int ClientId { get; set; }
            public string CompletedTime { get; set; }
        }

        private class Holding
        {
            public Contract Contract { get; set; }
            public double Quantity { get; set; }
            public double AveragePrice { get; set; }
        }
    }
}
