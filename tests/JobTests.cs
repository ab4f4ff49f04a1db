/*
 * Exercises the IB order plugin end to end against a simulated TWS: licensing, login and logout,
 * stock and future orders, replaying replies, and the position and money queries. Each test first
 * calls Connect, then places orders through the shared helpers or the Api object. It then blocks
 * on the recorded Events until the expected reply or event arrives. Events.Clear is called before
 * a later step so that the following WaitFor cannot match an event left over from an earlier step.
 */
using System;
using System.ComponentModel;
using System.Linq;
using IBApi;
using OrderMaster.ClassLib;
using Xunit;

namespace IBOrderAPI.Tests
{
    public class JobTests : PluginTest
    {
        private readonly PluginFixture _fixture;

        public JobTests(PluginFixture fixture) : base(fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void LicenceIsTheProvidersKey()
        {
            // The key the license provider issues for FormAPI must equal the key the fixture
            // holds.
            License fromProvider = new APILicenseProvider().GetLicense(LicenseManager.CurrentContext, typeof(FormAPI), Form, true);
            Assert.IsType<APILicense>(_fixture.License);
            Assert.Equal(fromProvider.LicenseKey, _fixture.License.LicenseKey);
        }

        [Fact]
        public void ConnectLogsInAndLogoutResetsTheLogin()
        {
            Connect();
            Assert.True(Form.IsLogin);
            Assert.True(Events.All<EventArgsResetLogin>().Last().IsLogin);

            // Clearing first makes the next WaitFor return the reset raised by the logout, not the
            // one raised by Connect.
            Events.Clear();
            Api.Logout(false);
            Assert.False(Events.WaitFor<EventArgsResetLogin>(e => true).IsLogin);
            Assert.False(Form.IsLogin);
        }

        [Fact]
        public void LimitStockOrderFillsAtItsPriceAndMarketOrderStaysSubmitted()
        {
            Connect();
            Assert.True(Stock("AAPL", 10, 150.5));
            APIReplyData filled = WaitForReply("SMART-AAPL", EnumReplyType.Filled);
            // The first recorded reply is the Submitted one that precedes the fill, and it must
            // carry the same side, count and price.
            APIReplyData submitted = Events.Replies()[0];
            Assert.Equal(EnumReplyType.Submitted, submitted.ReplyType);
            Assert.Equal(new[] { "Buy", "10", "150.5", "Buy", "10", "150.5" }, new[] { submitted.BuySell, submitted.OrderCount, submitted.OrderPrice, filled.BuySell, filled.OrderCount, filled.OrderPrice });

            // A negative quantity becomes a Sell, and the underscore in the name becomes the dash
            // of the symbol data.
            Assert.True(Stock("NASDAQ_MSFT", -5));
            Assert.Equal("Sell", WaitForReply("NASDAQ-MSFT", EnumReplyType.Submitted).BuySell);
            // answered in order: once the positions are in, a fill would be too
            Assert.Equal(new[] { "AAPL" }, QueryOI(1).Select(oi => oi.SymbolID));
            Assert.DoesNotContain(Events.Replies(), r => r.SymbolData == "NASDAQ-MSFT" && r.ReplyType == EnumReplyType.Filled);
        }

        [Fact]
        public void ForeignFutureOrderReachesTwsWithItsMultiplier()
        {
            Connect();
            SymData dax = Api.DicSymData["DAX"];
            string errMsg;
            // Quantity 1 is a buy; the expiry 2027-03-01 becomes 2703 in the symbol data and
            // 202703 in the TWS line, which also carries the x25 multiplier.
            Assert.True(Api.OrderExFuture(1, Host, Account, Port, dax.ExchangeID, dax.SymID, new DateTime(2027, 3, 1), 1, false, 18000, EnumOrderType.New, EnumOrderCondition.ROD, false, out errMsg));
            APIReplyData filled = WaitForReply("EUREX-DAX_2703", EnumReplyType.Filled);
            Assert.Equal(EnumMarketType.Future, filled.MarketType);
            Assert.Contains("BUY 1 FUT DAX EUREX 202703 x25 LMT 18000", TwsLog.ToString());
        }

        [Fact]
        public void ConnectReplyReportsCompletedAndWorkingOrders()
        {
            Connect();
            Stock("AAPL", 10, 150.5);
            Stock("MSFT", 5);
            WaitForReply("SMART-MSFT", EnumReplyType.Submitted);
            // Only replies replayed by ConnectReply are seen after this, so the waits below prove
            // the replay.
            Events.Clear();

            string errMsg;
            Assert.True(Api40.ConnectReply(EnumAccSymbolType.F, out errMsg));
            Assert.True(Api.IsConnectReply);
            WaitForReply("SMART-MSFT", EnumReplyType.Submitted);
            APIReplyData completed = WaitForReply("SMART-AAPL", EnumReplyType.Filled);
            Assert.Equal(DateTime.Now.ToString("yyyyMMdd"), completed.OrderDate);
            // The order time is six digits, HHmmss, with an hour digit of 0 to 2.
            Assert.Matches("^[0-2][0-9][0-5][0-9][0-5][0-9]$", completed.OrderTime);
            Assert.Equal("10", completed.OrderCount);

            Assert.True(Api40.CloseReply(out errMsg));
            Assert.False(Api.IsConnectReply);
        }

        [Fact]
        public void QueryOIGivesEachHeldContract()
        {
            Connect();
            Stock("AAPL", 10, 150.5);
            SymData dax = Api.DicSymData["DAX"];
            string errMsg;
            // Selling 2 leaves a short position, reported as Sell with a count of -2.
            Api.OrderExFuture(1, Host, Account, Port, dax.ExchangeID, dax.SymID, new DateTime(2027, 3, 1), -2, false, 18000, EnumOrderType.New, EnumOrderCondition.ROD, false, out errMsg);
            WaitForReply("EUREX-DAX_2703", EnumReplyType.Filled);

            // Sorting by symbol makes AAPL come before DAX, whatever order the positions arrive
            // in.
            BalanceOI[] held = QueryOI(2).OrderBy(oi => oi.SymbolID).ToArray();
            Assert.Equal(new[] { "S AAPL  Buy 10 150.5", "F DAX 202703 Sell -2 18000" }, held.Select(oi => string.Join(" ", oi.SymbolType, oi.SymbolID, oi.MonthStr, oi.BuySell, oi.OICount, oi.AvgPrice)));
        }

        [Fact]
        public void QueryMoneyGivesTheFiguresOfTheBook()
        {
            Connect();
            Stock("AAPL", 10, 150.5);
            Stock("AAPL", -4, 160);
            // Both fills must be in before the query, or the figures would miss the second trade.
            Events.Wait(() => Events.Replies().Count(r => r.ReplyType == EnumReplyType.Filled) == 2);

            string errMsg;
            Assert.True(Api.QueryMoney(Port, Host, Account, EnumAccSymbolType.F, out errMsg));
            AccountMoney money = Events.WaitFor<EventArgsQueryMoney>(e => true).AccountMoney;
            // The figures agree with 4 shares sold at a gain of 9.5 each: 38 over 100,000 gives
            // 100,038. The 6 shares left at 150.5 give 903, and 100,038 less 903 leaves 99,135
            // free.
            Assert.Equal(new[] { Account, "USD", "100,038.00", "100,038.00", "100,000.00", "903.00", "903.00", "99,135.00" },
                new[] { money.AccountNo, money.Currency, money.AllEquity, money.TodayMoney, money.PrevDayMoney, money.OriMargin, money.MantMargin, money.FreeMargin });

            // a summary of several managed accounts gives each account its own record
            Events.Clear();
            // Calling the EWrapper callbacks directly feeds the form a summary as TWS would send
            // it.
            EWrapper wrapper = Form;
            wrapper.accountSummary(99, "DU200", "NetLiquidation", "5", "USD");
            wrapper.accountSummary(99, Account, "NetLiquidation", "7", "USD");
            wrapper.accountSummaryEnd(99);
            // Sorting the strings makes the check independent of event order; the value 7 is shown
            // as 7.00.
            Assert.Equal(new[] { Account + " 7.00", "DU200 5.00" }, Events.All<EventArgsQueryMoney>().Select(e => e.AccountNo + " " + e.AccountMoney.AllEquity).OrderBy(s => s));
        }
    }
}
