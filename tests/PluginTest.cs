using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using IBOrderAPI;
using OrderMaster.ClassLib;
using TwsStandIn;
using Xunit;

namespace IBOrderAPI.Tests
{
    /// <summary>
    /// The one plug-in of the test process, created and licence-checked as the host does.
    /// </summary>
    public class PluginFixture
    {
        public PluginFixture()
        {
            Form = new FormAPI();
            License = LicenseManager.Validate(typeof(FormAPI), Form);
            // The form is passed twice because it implements both event interfaces the recorder
            // subscribes to.
            Events = new EventRecorder(Form, Form);
        }

        public FormAPI Form { get; }
        public License License { get; }
        public EventRecorder Events { get; }
    }

    [CollectionDefinition("plugin")]
    public class PluginCollection : ICollectionFixture<PluginFixture>
    {
    }

    public class EventRecorder
    {
        /// <summary>
        /// Filled from plug-in callback threads and read by test threads, so every access holds the
        /// lock on this list, which is also the monitor that waiters sleep on.
        /// </summary>
        private readonly List<EventArgs> _seen = new List<EventArgs>();

        public EventRecorder(IOrderAPIComponent api, IOrderAPI40 api40)
        {
            api.EventAPIResetLogin += Add;
            api.EventAPIAlert += Add;
            api.EventAPIError += Add;
            api.EventAPIOrderFail += Add;
            api.EventAPIQueryOI += Add;
            api.EventAPIQueryMoney += Add;
            api40.EventAPIReplyData += Add;
        }

        private void Add(object sender, EventArgs e)
        {
            lock (_seen)
            {
                _seen.Add(e);
                // Wakes every thread blocked in Wait so it re-checks its condition against the new
                // event.
                Monitor.PulseAll(_seen);
            }
        }

        public void Clear()
        {
            lock (_seen)
            {
                _seen.Clear();
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while further events
        /// keep arriving.
        /// </summary>
        public List<T> All<T>()
        {
            lock (_seen)
            {
                return _seen.OfType<T>().ToList();
            }
        }

        public List<APIReplyData> Replies()
        {
            return All<EventArgsReplyData>().Select(e => e.ReplyData).ToList();
        }

        public T WaitFor<T>(Func<T, bool> match)
        {
            T found = default(T);
            // The match is stored from inside the condition, so the loop that checks it also
            // yields it. All re-takes the lock Wait already holds, which Monitor allows.
            Wait(() => (found = All<T>().FirstOrDefault(match)) != null);
            return found;
        }

        public void Wait(Func<bool> done)
        {
            // One 60-second deadline covers the whole wait. Each Monitor.Wait gets only the time
            // still left and releases the lock meanwhile, so Add can record events. When time runs
            // out, the Assert fails the test.
            DateTime deadline = DateTime.Now.AddSeconds(60);
            lock (_seen)
            {
                while (!done())
                {
                    TimeSpan left = deadline - DateTime.Now;
                    Assert.True(left > TimeSpan.Zero, "timed out waiting for the plug-in's events");
                    Monitor.Wait(_seen, left);
                }
            }
        }
    }

    /// <summary>
    /// Each test gets a new TWS stand-in and the shared plug-in, reset with InitAPIOrder as the host does.
    /// </summary>
    [Collection("plugin")]
    public abstract class PluginTest : IDisposable
    {
        protected const string Host = "127.0.0.1";
        protected const string Account = "DU100";
        protected readonly StringWriter TwsLog = new StringWriter();
        protected readonly TwsServer Tws;
        protected readonly string Port;
        protected readonly FormAPI Form;
        protected readonly IOrderAPIComponent Api;
        protected readonly IOrderAPI40 Api40;
        protected readonly EventRecorder Events;

        protected PluginTest(PluginFixture fixture)
        {
            Form = fixture.Form;
            Api = Form;
            Api40 = Form;
            Events = fixture.Events;
            // The form is reset before the recorder is cleared, so events raised by the reset, or
            // left over from the previous test on the shared form, are not seen.
            Api.InitAPIOrder();
            Events.Clear();
            Tws = new TwsServer(Account, 100000, TwsLog);
            Port = Tws.Start(0).ToString();
        }

        public void Dispose()
        {
            Api.InitAPIOrder();
            Tws.Stop();
        }

        protected void Connect(bool isReceiveReply = true)
        {
            string errMsg;
            Assert.True(Api.AddOrderNo(Host, Account, Port, "1", "", "", false, false, false, out errMsg), errMsg);
            Api.SetOrderNoSetting(new OrderNoSetting { AccountNo = Account, IsReceiveReply = isReceiveReply });
            Assert.True(Api.Login(Host, Account, Port, "1", out errMsg));
            // Login can return while the connection is still being made, so this waits until the
            // form stops connecting, re-checking each time an event arrives.
            Events.Wait(() => !Form.IsConnecting);
        }

        protected bool Stock(string symID, int quantity, double price = 0)
        {
            string errMsg;
            // A price of 0 turns the order into a market order through the price == 0 argument.
            // Stock("AAPL", 1) is a market order, while Stock("AAPL", 10, 150.5) is a limit order
            // at 150.5.
            return Api.OrderStock(1, Host, Account, Port, symID, quantity, price == 0, price, 0, default(EnumStockType), EnumOrderCondition.ROD, false, out errMsg);
        }

        protected APIReplyData WaitForReply(string symbolData, EnumReplyType replyType)
        {
            return Events.WaitFor<EventArgsReplyData>(e => e.ReplyData.SymbolData == symbolData && e.ReplyData.ReplyType == replyType).ReplyData;
        }

        protected List<BalanceOI> QueryOI(int count)
        {
            string errMsg;
            Assert.True(Api.QueryOI(Port, Host, Account, EnumAccSymbolType.F, out errMsg));
            // Waits until at least count QueryOI events have been recorded, then returns all of
            // them, so more than count can come back.
            Events.Wait(() => Events.All<EventArgsQueryOI>().Count >= count);
            return Events.All<EventArgsQueryOI>().Select(e => e.BalanceOI).ToList();
        }
    }
}
