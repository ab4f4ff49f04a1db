/*
 * Holds the connection settings and the IBApi client socket, reader signal and reader for one
 * order session, along with flags and a message that describe connection and login state. The
 * constructor only stores what the caller passes in and resets that state; it does not open a
 * connection.
 */
using System.Text;
using IBApi;
using System.Windows.Forms;

namespace IBOrderAPI
{
    public class AxAPI
    {
        #region 設定參數
        public string IP { get; set; }
        public string Port { get; set; }
        public string AccountNo { get; set; }
        public string FamilyDocument { get; set; }

        public EClientSocket ClientSocket { get; set; }
        public EReaderSignal ReaderSignal { get; set; }
        public EReader Reader { get; set; }
        public bool IsConnecting { get; set; }
        public bool IsLogin { get; set; }
        public string ResultMsg { get; set; }
        public bool IsReceiveReply { get; set; }
        public bool IsConnectReply { get; set; }

        private UTF8Encoding _encoding = new UTF8Encoding();
        #endregion

        #region 初始化
        public AxAPI(string ip, string port, string accountno, string familydoc, EClientSocket clientSocket, EReaderSignal readerSignal, EReader reader)
        {
            IP = ip;
            Port = port;
            AccountNo = accountno;
            FamilyDocument = familydoc;
            ClientSocket = clientSocket;
            ReaderSignal = readerSignal;
            Reader = reader;
            // Connection and login flags start false and the result message starts empty.
            // IsReceiveReply and IsConnectReply are not set here, so they keep their default of
            // false.
            IsConnecting = false;
            IsLogin = false;
            ResultMsg = "";
        }
        #endregion
    }
}
