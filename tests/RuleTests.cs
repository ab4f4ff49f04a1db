using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using IBApi;
using OrderMaster.ClassLib;
using Xunit;

namespace IBOrderAPI.Tests
{
    public class RuleTests : PluginTest
    {
        public RuleTests(PluginFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void AddOrderNoRefusesASecondTwsABadPortAndAPortWithNoListener()
        {
            Connect();
            string errMsg;
            Assert.False(Api.AddOrderNo("localhost", Account, Port, "1", "", "", false, false, false, out errMsg));
            Assert.Contains("TWS", errMsg);

            Api.InitAPIOrder();
            Assert.False(Api.AddOrderNo(Host, Account, "port", "1", "", "", false, false, false, out errMsg));
            Assert.NotEqual("", errMsg);

            Api.InitAPIOrder();
            // Binding to port 0 and stopping at once yields a port that was just free and now has
            // no listener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string closedPort = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Assert.False(Api.AddOrderNo(Host, Account, closedPort, "1", "", "", false, false, false, out errMsg));
            Assert.NotEqual("", errMsg);
            Assert.False(Form.IsLogin);
        }

        [Fact]
        public void OrderWithoutConnectionOrRejectedByTwsFails()
        {
            // With no connection the call returns false and raises exactly one order-fail event.
            Assert.False(Stock("AAPL", 1));
            Assert.Single(Events.All<EventArgsAPIOrderFail>());

            Connect();
            Events.Clear();
            Assert.True(Stock("AAPL", 0, 150));
            Assert.Contains("201Order rejected", Events.WaitFor<EventArgsAPIOrderFail>(e => true).Message);
        }

        [Fact]
        public void TwsErrorsGoToAlertLogErrorOrTheOrdersReply()
        {
            // Calling the callbacks directly needs no TWS connection.
            EWrapper wrapper = Form;
            wrapper.error(7, 399, "Order Message: Warning: outside trading hours");
            wrapper.error(7, 202, "Order Canceled");
            Assert.Equal(2, Events.All<EventArgsAPIAlert>().Count);

            Events.Clear();
            // Code 2104 with id -1 raises no event at all and only goes to the day's log file,
            // named by date under OMLog.
            wrapper.error(-1, 2104, "Market data farm is OK 42");
            Assert.Empty(Events.All<System.EventArgs>());
            Assert.Contains("2104Market data farm is OK 42", File.ReadAllText(Path.Combine("OMLog", System.DateTime.Now.ToString("yyyyMMdd") + ".txt")));

            wrapper.error(-1, 1100, "Connectivity between IB and TWS has been lost");
            Assert.Equal("1100Connectivity between IB and TWS has been lost", Events.All<EventArgsAPIError>().Single().Message);

            Connect();
            Stock("MSFT", 5);
            WaitForReply("SMART-MSFT", EnumReplyType.Submitted);
            wrapper.error(1, 161, "Cancel attempted when order is not in a cancellable state");
            Assert.Equal("161:Cancel attempted when order is not in a cancellable state", Events.Replies().Last().Message);
        }

        [Fact]
        public void LostConnectionResetsTheLogin()
        {
            Connect();
            Events.Clear();
            Tws.Stop();
            Assert.False(Events.WaitFor<EventArgsResetLogin>(e => true).IsLogin);
            Events.WaitFor<EventArgsAPIError>(e => true);
            Assert.False(Form.IsLogin);
        }

        [Fact]
        public void NoReportsForAnAccountNotSetToReceiveThem()
        {
            Connect(isReceiveReply: false);
            Stock("AAPL", 10, 150.5);
            // Waiting for the position gives the filled limit order's reports time to arrive
            // before checking that none came.
            QueryOI(1);
            Assert.Empty(Events.Replies());
        }
    }
}
