// The start: a short console program that does the part of the host trading program (which can't be
// had here). It checks the plug-in's licence, loads the plug-in, prints its events, and turns each line
// of standard input into a call of the plug-in.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using IBOrderAPI;
using OrderMaster.ClassLib;

namespace Example
{
    public static class Program
    {
        private const string Usage = "usage: connect HOST PORT ACCOUNT CLIENTID [FAPROFILE] | reply | closereply | stock SYMBOL QTY [PRICE] | future CODE YYYYMM QTY [PRICE] | oi | money | logout";
        /// <summary>
        /// Print sets it on every plug-in event, and Main waits on it after each command; one
        /// successful WaitOne consumes the signal, so several events between two waits count once.
        /// </summary>
        private static readonly AutoResetEvent _eventSeen = new AutoResetEvent(false);
        private static IOrderAPIComponent _api;
        private static IOrderAPI40 _api40;
        /// <summary>
        /// Set only by connect; before it, the order and query commands pass empty strings.
        /// </summary>
        private static string _host = "";
        private static string _port = "";
        private static string _account = "";
        /// <summary>
        /// Pre-incremented by each stock or future order, so the first order sent gets 1.
        /// </summary>
        private static long _orderID;

        public static int Main()
        {
            // checked on the instance: for a type alone, LicenseManager also checks the base types and gives out no licence
            var form = new FormAPI();
            try
            {
                // Validate throws LicenseException when no valid licence is granted; the catch
                // prints the reason and exits with 1 before the plug-in is used.
                License license = LicenseManager.Validate(typeof(FormAPI), form);
                Console.WriteLine("licence key: " + license.LicenseKey);
            }
            catch (Exception ex)
            {
                Console.WriteLine("licence refused: " + ex.Message);
                return 1;
            }
            _api = form;
            _api40 = form;
            Console.WriteLine(_api.ApiName + ": " + _api.DicSymData.Count + " products");
            // Handlers are attached before InitAPIOrder, so events raised from initialisation on
            // are printed, and each one releases Main's wait through Print.
            _api.EventAPIResetLogin += (s, e) => Print("ResetLogin " + e.ApiName + " " + e.IsLogin);
            _api.EventAPIAlert += (s, e) => Print("Alert " + e.AccountNo + " " + e.Message);
            _api.EventAPIError += (s, e) => Print("Error " + e.AccountNo + " " + e.Message);
            _api.EventAPIOrderFail += (s, e) => Print("OrderFail " + e.AccountNo + " " + e.Title + " " + e.Message);
            _api40.EventAPIReplyData += (s, e) => Print(string.Format("Reply {0} {1} {2} {3} {4} {5} {6} {7}@{8} book {9} {10} {11} {12}", e.AccountNo, e.ReplyData.ReplyType, e.ReplyData.ReplyResult,
                e.ReplyData.MarketType, e.ReplyData.SymbolData, e.ReplyData.BuySell, e.ReplyData.BSPrice, e.ReplyData.OrderCount, e.ReplyData.OrderPrice, e.ReplyData.BookNo, e.ReplyData.OrderDate, e.ReplyData.OrderTime, e.ReplyData.Message));
            _api.EventAPIQueryOI += (s, e) => Print(string.Format("OI {0} {1} {2} {3} {4} {5}@{6}", e.AccountNo, e.BalanceOI.SymbolType, e.BalanceOI.SymbolID, e.BalanceOI.MonthStr, e.BalanceOI.BuySell, e.BalanceOI.OICount, e.BalanceOI.AvgPrice));
            _api.EventAPIQueryMoney += (s, e) => Print(string.Format("Money {0} {1} AllEquity {2} TodayMoney {3} PrevDayMoney {4} OriMargin {5} MantMargin {6} FreeMargin {7}", e.AccountNo, e.AccountMoney.Currency,
                e.AccountMoney.AllEquity, e.AccountMoney.TodayMoney, e.AccountMoney.PrevDayMoney, e.AccountMoney.OriMargin, e.AccountMoney.MantMargin, e.AccountMoney.FreeMargin));
            _api.InitAPIOrder();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Only spaces separate words, and runs of them give no empty words: "  stock  ABC
                // 10 " becomes stock, ABC, 10.
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                try
                {
                    // False only for an unknown command or too few words; a failing plug-in call
                    // still gives true, as Show has printed its result.
                    if (!Run(words))
                    {
                        Console.WriteLine(Usage);
                    }
                }
                catch (FormatException)
                {
                    Console.WriteLine(Usage);
                }
                // let the plug-in's answers arrive before the next command
                while (_eventSeen.WaitOne(500))
                {
                }
            }
            // true also asks the plug-in to dispose, unlike the logout command, which passes
            // false.
            _api.Logout(true);
            return 0;
        }

        private static bool Run(string[] words)
        {
            string errMsg;
            switch (words[0])
            {
                case "connect":
                    if (words.Length < 5)
                    {
                        return false;
                    }
                    _host = words[1];
                    _port = words[2];
                    _account = words[3];
                    // IB settings ride on the host's parameter names: companyID takes the host,
                    // userID the port, loginPW the client id and ekeyPW the optional FAPROFILE,
                    // empty if absent.
                    Show("AddOrderNo", _api.AddOrderNo(_host, _account, _port, words[4], "", words.Length > 5 ? words[5] : "", false, false, false, out errMsg), errMsg);
                    _api.SetOrderNoSetting(new OrderNoSetting { AccountNo = _account, IsReceiveReply = true });
                    Show("Login", _api.Login(_host, _account, _port, words[4], out errMsg), errMsg);
                    return true;
                case "reply":
                    Show("ConnectReply", _api40.ConnectReply(EnumAccSymbolType.F, out errMsg), errMsg);
                    Console.WriteLine("IsConnectReply: " + _api.IsConnectReply);
                    return true;
                case "closereply":
                    Show("CloseReply", _api40.CloseReply(out errMsg), errMsg);
                    return true;
                case "stock":
                    if (words.Length < 3)
                    {
                        return false;
                    }
                    // Without PRICE the order is a market one at 0: "stock ABC 10" gives isMarket
                    // true and price 0, "stock ABC 10 12.5" gives false and 12.5.
                    Show("OrderStock", _api.OrderStock(++_orderID, _host, _account, _port, words[1], int.Parse(words[2]), words.Length < 4, Price(words, 3), 0, default(EnumStockType), EnumOrderCondition.ROD, false, out errMsg), errMsg);
                    return true;
                case "future":
                    if (words.Length < 4)
                    {
                        return false;
                    }
                    SymData symData;
                    // A CODE that is not a key of DicSymData prints a note and returns true, so no
                    // usage line follows.
                    if (!_api.DicSymData.TryGetValue(words[1], out symData))
                    {
                        Console.WriteLine("no product " + words[1] + " in DicSymData");
                        return true;
                    }
                    // Only six digits, year then month, are accepted; the day becomes 1 and any
                    // other text throws FormatException.
                    DateTime month = DateTime.ParseExact(words[2], "yyyyMM", CultureInfo.InvariantCulture);
                    // Exchange and symbol come from the SymData entry rather than from CODE
                    // itself; the order is always New and ROD.
                    Show("OrderExFuture", _api.OrderExFuture(++_orderID, _host, _account, _port, symData.ExchangeID, symData.SymID, month, int.Parse(words[3]), words.Length < 5, Price(words, 4), EnumOrderType.New, EnumOrderCondition.ROD, false, out errMsg), errMsg);
                    return true;
                case "oi":
                    // These queries take userID first, so the port leads here, unlike the order
                    // calls.
                    Show("QueryOI", _api.QueryOI(_port, _host, _account, EnumAccSymbolType.F, out errMsg), errMsg);
                    return true;
                case "money":
                    Show("QueryMoney", _api.QueryMoney(_port, _host, _account, EnumAccSymbolType.F, out errMsg), errMsg);
                    return true;
                case "logout":
                    Show("Logout", _api.Logout(false), "");
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A missing word gives 0; invariant parsing reads "12.5" as 12.5 on any machine, and "1,5"
        /// as 15, the comma being a thousands separator.
        /// </summary>
        private static double Price(string[] words, int index)
        {
            return words.Length > index ? double.Parse(words[index], CultureInfo.InvariantCulture) : 0;
        }

        /// <summary>
        /// An empty errMsg adds nothing: Show("Login", false, "timeout") prints "Login: False
        /// timeout".
        /// </summary>
        private static void Show(string call, bool result, string errMsg)
        {
            Console.WriteLine(call + ": " + result + (errMsg == "" ? "" : " " + errMsg));
        }

        private static void Print(string line)
        {
            Console.WriteLine(line);
            _eventSeen.Set();
        }
    }
}
