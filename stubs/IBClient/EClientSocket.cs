// Replacement of the IB client library: the connection to TWS, over which each request is one message.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace IBApi
{
    public class EClientSocket
    {
        private readonly EReaderSignal _signal;
        private readonly object _lock = new object();
        private TcpClient _client;
        private StreamWriter _writer;
        private volatile bool _isConnected;

        public EClientSocket(EWrapper wrapper, EReaderSignal eReaderSignal)
        {
            Wrapper = wrapper;
            _signal = eReaderSignal;
        }

        internal EWrapper Wrapper { get; }

        internal Stream Stream { get; private set; }

        /// <summary>
        /// Held while a message is handed on and while the connection closes, so that nothing is
        /// reported once eDisconnect has returned.
        /// </summary>
        internal object SyncRoot
        {
            get { return _lock; }
        }

        public void eConnect(string host, int port, int clientId)
        {
            var client = new TcpClient();
            client.Connect(host, port);
            _client = client;
            Stream = client.GetStream();
            _writer = new StreamWriter(Stream, new UTF8Encoding(false));
            _isConnected = true;
            // IB's eConnect first exchanges API versions and then sends startApi; this stub sends
            // one clientId line.
            Send("clientId", clientId);
        }

        public bool IsConnected()
        {
            return _isConnected;
        }

        public void eDisconnect(bool resetState)
        {
            Close();
            _signal.issueSignal();
        }

        internal void Close()
        {
            lock (_lock)
            {
                _isConnected = false;
                _client?.Close();
            }
        }

        public void placeOrder(int id, Contract contract, Order order)
        {
            Send("placeOrder", id, contract, order);
        }

        public void reqPositions()
        {
            Send("reqPositions");
        }

        public void cancelPositions()
        {
            Send("cancelPositions");
        }

        public void reqAccountSummary(int reqId, string group, string tags)
        {
            Send("reqAccountSummary", reqId, group, tags);
        }

        public void cancelAccountSummary(int reqId)
        {
            Send("cancelAccountSummary", reqId);
        }

        public void reqAllOpenOrders()
        {
            Send("reqAllOpenOrders");
        }

        public void reqCompletedOrders(bool apiOnly)
        {
            Send("reqCompletedOrders", apiOnly);
        }

        private void Send(string name, params object[] fields)
        {
            if (!_isConnected)
            {
                // Throws here when not connected; IB's client instead reports error 504, not
                // connected, through EWrapper.error and sends nothing.
                throw new InvalidOperationException("Not connected");
            }
            Wire.Send(_writer, name, fields);
        }
    }
}
