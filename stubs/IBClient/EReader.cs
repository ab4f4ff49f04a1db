// Replacement of the IB client library: reads TWS's messages on a thread of its own and hands each,
// when processed, to the matching EWrapper callback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace IBApi
{
    public class EReader
    {
        private readonly EClientSocket _clientSocket;
        private readonly EReaderSignal _signal;
        private readonly Stream _stream;
        private readonly Queue<string> _queue = new Queue<string>();

        public EReader(EClientSocket clientSocket, EReaderSignal signal)
        {
            _clientSocket = clientSocket;
            _signal = signal;
            _stream = clientSocket.Stream;
        }

        public void Start()
        {
            new Thread(Read) { IsBackground = true }.Start();
        }

        private void Read()
        {
            try
            {
                var reader = new StreamReader(_stream, new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Enqueue(line);
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            // null stands for the end of the connection
            Enqueue(null);
        }

        private void Enqueue(string line)
        {
            lock (_queue)
            {
                _queue.Enqueue(line);
            }
            _signal.issueSignal();
        }

        public void processMsgs()
        {
            EWrapper wrapper = _clientSocket.Wrapper;
            while (true)
            {
                string line;
                lock (_queue)
                {
                    if (_queue.Count == 0)
                    {
                        return;
                    }
                    line = _queue.Dequeue();
                }

                lock (_clientSocket.SyncRoot)
                {
                    // after the client's own eDisconnect nothing is reported
                    if (!_clientSocket.IsConnected())
                    {
                        continue;
                    }
                    if (line != null)
                    {
                        Dispatch(wrapper, new WireMessage(line));
                    }
                    else
                    {
                        wrapper.error(new EndOfStreamException("The connection to TWS was closed."));
                        wrapper.connectionClosed();
                        _clientSocket.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Only these twelve message names reach the wrapper and any other line is dropped; IB's
        /// reader decodes many more kinds, such as ticks, executions and contract details.
        /// </summary>
        private static void Dispatch(EWrapper wrapper, WireMessage m)
        {
            switch (m.Name)
            {
                case "nextValidId":
                    wrapper.nextValidId(m.Int());
                    break;
                case "managedAccounts":
                    wrapper.managedAccounts(m.Text());
                    break;
                case "error":
                    wrapper.error(m.Int(), m.Int(), m.Text());
                    break;
                case "orderStatus":
                    wrapper.orderStatus(m.Int(), m.Text(), m.Double(), m.Double(), m.Double(), m.Int(), m.Int(), m.Double(), m.Int(), m.Text(), m.Double());
                    break;
                case "openOrder":
                    wrapper.openOrder(m.Int(), m.Contract(), m.Order(), m.OrderState());
                    break;
                case "openOrderEnd":
                    wrapper.openOrderEnd();
                    break;
                case "completedOrder":
                    wrapper.completedOrder(m.Contract(), m.Order(), m.OrderState());
                    break;
                case "completedOrdersEnd":
                    wrapper.completedOrdersEnd();
                    break;
                case "position":
                    wrapper.position(m.Text(), m.Contract(), m.Double(), m.Double());
                    break;
                case "positionEnd":
                    wrapper.positionEnd();
                    break;
                case "accountSummary":
                    wrapper.accountSummary(m.Int(), m.Text(), m.Text(), m.Text(), m.Text());
                    break;
                case "accountSummaryEnd":
                    wrapper.accountSummaryEnd(m.Int());
                    break;
            }
        }
    }
}
