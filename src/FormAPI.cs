/*
 * Adapts the IB API's socket-and-callback model to the host's IOrderAPI40 order interface, using
 * one Windows Form that both sends requests and receives every EWrapper callback. AddOrderNo opens
 * a single socket under a host+port key and starts a background thread that pumps reader messages,
 * so every callback below runs off the UI thread. OrderStock and OrderExFuture place orders, and
 * QueryOI and QueryMoney send queries. Replies come back through openOrder, orderStatus,
 * completedOrder, position and accountSummary, which turn IB fields into APIReplyData, BalanceOI
 * or AccountMoney and raise the host events. dic_order and dic_money carry state between those
 * callbacks, and nearly every callback also writes a timestamped line to IB_logfile.
 */
using IBApi;
using OrderMaster.ClassLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace IBOrderAPI
{
    /// <summary>
    /// The class implements EWrapper itself, so the instance that sends requests is also the
    /// wrapper given to every EClientSocket built in AddOrderNo, and it receives all of that
    /// socket's callbacks. Licensing goes through the standard component licensing attribute with
    /// APILicenseProvider.
    /// </summary>
    [LicenseProvider(typeof(APILicenseProvider))]
    public class FormAPI : Form, IOrderAPIComponent, EWrapper, IOrderAPI40
    {
        /// <summary>
        /// Constant identifier returned by ApiID. accountSummaryEnd passes it as the first argument
        /// of EventArgsQueryMoney, while the reply, position and money records carry _apiName
        /// instead.
        /// </summary>
        private string _apiID;
        /// <summary>
        /// Display name returned by ApiName. It is copied into APIName on every APIReplyData,
        /// BalanceOI and AccountMoney built below, and it is passed with every EventArgsResetLogin.
        /// </summary>
        private string _apiName;
        private string _prevErrMsg;
        /// <summary>
        /// Symbol table keyed by the host-side symbol code, which is the first AddSymData argument.
        /// It is filled once in the constructor and handed out as the live dictionary through
        /// DicSymData.
        /// </summary>
        private Dictionary<string, SymData> _dicSymData;
        private SortedList<string, AxAPI> _axAllAccountList;
        /// <summary>
        /// Maps an IB order id to the last APIReplyData built by OpenOrderEvent. orderStatus and
        /// error(int, int, string) only report orders whose id is already here, so an order becomes
        /// visible to the host only after openOrder has run for it.
        /// </summary>
        private Dictionary<int, APIReplyData> dic_order;
        /// <summary>
        /// Account summary rows being collected. The key is request id plus account because one
        /// reqAccountSummary call for the group All returns rows for every account.
        /// QueryMoneyReceived fills the entries, accountSummaryEnd raises them, and only
        /// InitAPIOrder removes them.
        /// </summary>
        private Dictionary<(int reqId, string account), AccountMoney> dic_money;
        /// <summary>
        /// Capability flags set only in the constructor and read through IsFuture, IsOption,
        /// IsStock and IsExFuture. Stock and exchange futures are on, matching OrderStock and
        /// OrderExFuture being the only entry points that call placeOrder.
        /// </summary>
        private bool _isFuture;
        private bool _isOption;
        private bool _isStock;
        private bool _isExFuture;
        /// <summary>
        /// Never assigned outside the constructor, so IsMainAccLogin always reports false.
        /// </summary>
        private bool _isMainAccLogin;
        /// <summary>
        /// Per-day append log opened in the constructor and closed in Dispose. Almost every
        /// callback writes one timestamped line and flushes it, so the file follows the callbacks
        /// in the order they arrive.
        /// </summary>
        private StreamWriter IB_logfile;
        /// <summary>
        /// Next IB order id, seeded by the nextValidId callback. OrderStock, OrderExFuture and
        /// QueryMoney all take Interlocked.Increment(ref nextOrderId) - 1, which yields the value
        /// before the increment: with a seed of 100 the first caller uses 100 and leaves 101. Order
        /// ids and account summary request ids therefore come from the same sequence.
        /// </summary>
        private int nextOrderId;
        /// <summary>
        /// Holds the raw accounts string last delivered by managedAccounts. error(int, int, string)
        /// attaches it to every alert, order failure and error it raises, because those IB messages
        /// carry no account of their own.
        /// </summary>
        private string OrdermasterAccount;
        /// <summary>
        /// Designer container. InitializeComponent never creates it, so it stays null and the
        /// matching branch in Dispose is skipped.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Events raised from IB callbacks fire on the background pump thread started in
        /// AddOrderNo, not on the UI thread. EventAPIResetLogin is also raised directly from
        /// AddOrderNo and Logout, on the caller's thread.
        /// </summary>
        public event EventHandler<EventArgsResetLogin> EventAPIResetLogin;
        public event EventHandler<EventArgsVerify> EventAPIVerify;
        public event EventHandler<EventArgsAPIAlert> EventAPIAlert;
        public event EventHandler<EventArgsAPIError> EventAPIError;
        public event EventHandler<EventArgsAPIOrderFail> EventAPIOrderFail;
        public event EventHandler<EventArgsOrderReport> EventAPIOrderReport1;
        public event EventHandler<EventArgsOrderReport> EventAPIOrderReport2;
        public event EventHandler<EventArgsMatchReport> EventAPIMatchReport;
        public event EventHandler<EventArgsQueryOrder> EventAPIQueryOrder;
        public event EventHandler<EventArgsQueryMatch> EventAPIQueryMatch;
        public event EventHandler<EventArgsQueryOI> EventAPIQueryOI;
        public event EventHandler<EventArgsQueryMoney> EventAPIQueryMoney;

        /// <summary>
        /// Sets fixed capability and UI flags, builds the symbol table, lays out the form and opens
        /// the log file. Cross-thread control checks are switched off first because callbacks that
        /// may touch this form run on the pump thread. That property is static, so the setting
        /// applies to every form in the process.
        /// </summary>
        public FormAPI()
        {
            //不檢查呼叫錯誤
            Form.CheckForIllegalCrossThreadCalls = false;

            _apiID = "IB";
            _apiName = "盈透";
            _isMainAccLogin = false;
            // Created empty here. Only AddOrderNo adds entries, and only InitAPIOrder and Logout
            // clear it.
            _axAllAccountList = new SortedList<string, AxAPI>();
            _isFuture = false;
            _isOption = false;
            _isStock = true;
            _isExFuture = true;

            //交易畫面主色
            APIColor = Color.FromArgb(255, 192, 192);

            //密碼登入程式的設置
            LoginType = EnumLoginType.Always;

            // The login form's fields are reused for the socket. AddOrderNo reads companyID as the
            // host, userID as the port and loginPW as the numeric IB client id, so all three are
            // shown. The e-key password field is shown too and its value is passed to the AxAPI
            // constructor, while the e-key path stays hidden.
            IsInputCompanyID = true;
            IsInputUserID = true;
            IsInputLoginPW = true;
            IsInputEkeyPW = true;
            IsInputEkeyPath = false;

            //密碼查詢區塊的設置
            IsRangeMarket = false;

            //交易min區塊的設置
            //true/false 使用該欄位顯示 
            IsInputSpecialOption = false;
            //大於該長度自動隱藏過長內容
            SpecialOptionTitle = "特別選項";
            //一般選項顯示內容
            SpecialOptionText = "";
            //滑鼠停在輸入欄位上時顯示提示
            SpecialOptionToolTip = "";
            //true/false 使用該欄位顯示 
            IsInputSpecialOption2 = false;
            //大於該長度自動隱藏過長內容
            SpecialOptionTitle2 = "";
            //一般選項顯示內容
            SpecialOptionText2 = "";
            //滑鼠停在輸入欄位上時顯示提示
            SpecialOptionToolTip2 = "";

            // Empty paths and an all-files filter are the values exposed through OpenTestPath,
            // OpenLogFolder and OpenLogFilter. The IB log itself is written under IBLog in the
            // current directory.
            OpenTestPath = "";

            //檢視log檔時開啟的資料夾
            OpenLogFolder = "";

            //檢視log檔時log檔篩選條件
            OpenLogFilter = "*.*";

            VerMemo = "(目前只有此版本)";

            //目前是否可以呼叫Order函式
            IsOrderReply = true;

            //是否能查詢庫存
            IsQryMoneyOI = true;

            //是否能呼叫OrderQuote函式，進行報價委託
            IsPriceQuote = false;

            // The three dictionaries must exist before the AddSymData calls that follow, because
            // AddSymData adds straight into _dicSymData.
            _dicSymData = new Dictionary<string, SymData>();
            dic_order = new Dictionary<int, APIReplyData>();
            dic_money = new Dictionary<(int reqId, string account), AccountMoney>();
            // Each call supplies host code, display text, tick size, exchange and IB symbol.
            // Dictionary.Add throws on a repeated host code, so every first argument in this list
            // must be unique or the constructor fails.
            AddSymData("STWN", "Singapore-FTSE:Taiwan(富時台灣指數)", 0.25, "SGX", "TWN", EnumAccSymbolType.F);
            AddSymData("SSI", "Singapore-SGX:Nikkei225(日經225指數)", 5, "SGX", "SGXNK", EnumAccSymbolType.F);
            AddSymData("SIN", "Singapore-CNX:Nifty(印度指數)", 0.5, "SGX", "NIFTY", EnumAccSymbolType.F);
            AddSymData("SCN", "Singapore-FTSE:XinhuaChinaA50(中國A50指數)", 1, "SGX", "XINA50", EnumAccSymbolType.F);
            AddSymData("SGP", "Singapore-MSCI:Singapore(新加坡指數)", 0.05, "SGX", "SSG", EnumAccSymbolType.F);
            AddSymData("HSI", "HongKong-HangSengStock(恆生指數)", 1, "HKFE", "HSI", EnumAccSymbolType.F);
            AddSymData("MHI", "HongKong-MiniHangSeng(小恆生指數)", 1, "HKFE", "MHI", EnumAccSymbolType.F);
            // The IB symbol may differ from the host code: HHI is sent as HHI.HK and MCH as MCH.HK
            // on HKFE.
            AddSymData("HHI", "HongKong-HangSengChinaEnterprise(H股指數)", 1, "HKFE", "HHI.HK", EnumAccSymbolType.F);
            AddSymData("MCH", "HongKong-MiniHangSengChinaEnterprises(小H股指數)", 1, "HKFE", "MCH.HK", EnumAccSymbolType.F);
            AddSymData("HMTW", "HongKong-MSCI:Taiwan(USD)(摩根台指)", 0.1, "HKFE", "MTW", EnumAccSymbolType.F);
            AddSymData("JNI", "Japan-Nikkei 225(日經225指數)", 10, "OSE.JPN", "N225", EnumAccSymbolType.F);
            AddSymData("JNM", "Japan-Nikkei 225 Mini(小日經225指數)", 5, "OSE.JPN", "N225M", EnumAccSymbolType.F);
            AddSymData("JTI", "Japan-TOPIX Index(東證指數)", 0.5, "OSE.JPN", "TOPX", EnumAccSymbolType.F);
            AddSymData("JMT", "Japan-Japan Mini Topix(迷你東證指數)", 0.25, "OSE.JPN", "MNTPX", EnumAccSymbolType.F);
            AddSymData("YM", "UnitedStates-Mini Sized Dow Jones Industrial Average $5(小道瓊)", 1, "ECBOT", "YM", EnumAccSymbolType.F);
            AddSymData("MYM", "UnitedStates-Micro E-Mini Dow Jones Industrial Average Index(微型小道瓊)", 1, "ECBOT", "MYM", EnumAccSymbolType.F);
            // The Treasury tick sizes halve down the list: 0.03125, 0.015625, 0.0078125 and
            // 0.00390625 are 1/32, 1/64, 1/128 and 1/256.
            AddSymData("ZB", "UnitedStates-30 Year US Treasury Bond(30年債券)", 0.03125, "ECBOT", "ZB", EnumAccSymbolType.F);
            AddSymData("ZN", "UnitedStates-10 Year US Treasury Note(十年債券)", 0.015625, "ECBOT", "ZN", EnumAccSymbolType.F);
            AddSymData("ZF", "UnitedStates-5 Year US Treasury Note(五年債券)", 0.0078125, "ECBOT", "ZF", EnumAccSymbolType.F);
            AddSymData("ZT", "UnitedStates-2 Year US Treasury Note(二年債券)", 0.00390625, "ECBOT", "ZT", EnumAccSymbolType.F);
            AddSymData("ZC", "UnitedStates-CornFutures(玉米)", 0.0025, "ECBOT", "ZC", EnumAccSymbolType.F);
            AddSymData("ZS", "UnitedStates-SoybeanFutures(黃豆)", 0.0025, "ECBOT", "ZS", EnumAccSymbolType.F);
            AddSymData("ZW", "UnitedStates-WheatFutures(小麥)", 0.0025, "ECBOT", "ZW", EnumAccSymbolType.F);
            AddSymData("ES", "UnitedStates-E-mini S&P 500(小SP指數)", 0.25, "GLOBEX", "ES", EnumAccSymbolType.F);
            AddSymData("MES", "UnitedStates-Micro E-Mini S&P 500 Stock Price Index(微型小SP指數)", 0.25, "GLOBEX", "MES", EnumAccSymbolType.F);
            AddSymData("NQ", "UnitedStates-E-mini NASDAQ 100 Futures(小NASDAQ指數)", 0.25, "GLOBEX", "NQ", EnumAccSymbolType.F);
            AddSymData("MNQ", "UnitedStates-Micro E-Mini Nasdaq-100 Index(微型小NASDAQ指數)", 0.25, "GLOBEX", "MNQ", EnumAccSymbolType.F);
            AddSymData("RTY", "UnitedStates-E-Mini Russell 2000 Index(小羅素2000)", 0.1, "GLOBEX", "RTY", EnumAccSymbolType.F);
            AddSymData("M2K", "UnitedStates-Micro E-Mini Russell 2000 Index(微型小羅素2000)", 0.1, "GLOBEX", "M2K", EnumAccSymbolType.F);
            AddSymData("6A", "UnitedStates-Australian dollar(澳幣)", 0.0001, "GLOBEX", "AUD", EnumAccSymbolType.F);
            AddSymData("6B", "UnitedStates-British pound(英鎊)", 0.0001, "GLOBEX", "GBP", EnumAccSymbolType.F);
            AddSymData("6C", "UnitedStates-Canadian dollar(加幣)", 0.00005, "GLOBEX", "CAD", EnumAccSymbolType.F);
            AddSymData("6E", "UnitedStates-European Monetary Union Euro(歐元)", 0.00005, "GLOBEX", "EUR", EnumAccSymbolType.F);
            AddSymData("E7", "UnitedStates-European Monetary Union Euro(小歐元)", 0.0001, "CME", "E7", EnumAccSymbolType.F);
            AddSymData("M6E", "UnitedStates-European Monetary Union Euro(微型歐元)", 0.0001, "GLOBEX", "M6E", EnumAccSymbolType.F);
            // Tick sizes are stored as double, so very small values such as 0.0000005 carry the
            // usual binary rounding of that type.
            AddSymData("6J", "UnitedStates-Japanese yen(日圓)", 0.0000005, "GLOBEX", "JPY", EnumAccSymbolType.F);
            AddSymData("6N", "UnitedStates-New Zealand dollar(紐西蘭幣)", 0.00005, "GLOBEX", "NZD", EnumAccSymbolType.F);
            AddSymData("6S", "UnitedStates-Swiss franc(瑞士法郎)", 0.0001, "GLOBEX", "CHF", EnumAccSymbolType.F);
            AddSymData("NKD", "UnitedStates-Dollar Denominated Nikkei 225 Index(美元日經)", 5, "CME", "NKD", EnumAccSymbolType.F);
            AddSymData("GE", "UnitedStates-GLOBEX Euro-Dollar(歐洲美元)", 0.005, "GLOBEX", "GE", EnumAccSymbolType.F);
            AddSymData("MBT", "UnitedStates-Micro Bitcoin(微型比特幣)", 5, "CMECRYPTO", "MBT", EnumAccSymbolType.F);
            AddSymData("MET", "UnitedStates-Micro Ether(微型乙太幣)", 0.5, "CME", "MET", EnumAccSymbolType.F);
            AddSymData("BTC", "UnitedStates-CME CF Bitcoin Reference Rate(比特幣)", 5, "CMECRYPTO", "BRR", EnumAccSymbolType.F);
            AddSymData("ETH", "UnitedStates-CME CF Ether-Dollar Reference Rate(乙太幣)", 0.5, "CMECRYPTO", "ETHUSDRR", EnumAccSymbolType.F);
            AddSymData("BTM", "UnitedStates-ICE Bakkt Bitcoin(Bakkt比特幣)", 2.5, "ICECRYPTO", "BAKKT", EnumAccSymbolType.F);
            AddSymData("LC", "UnitedStates-Live Cattle(活牛)", 0.025, "GLOBEX", "LE", EnumAccSymbolType.F);
            AddSymData("LH", "UnitedStates-Lean Hogs(瘦豬)", 0.025, "GLOBEX", "HE", EnumAccSymbolType.F);
            AddSymData("CL", "UnitedStates-Light Sweet Crude Oil(輕原油)", 0.01, "NYMEX", "CL", EnumAccSymbolType.F);
            AddSymData("QM", "UnitedStates-NYMEX MINY Light Sweet Crude Oil(小輕原油)", 0.025, "NYMEX", "QM", EnumAccSymbolType.F);
            AddSymData("NG", "UnitedStates-Henry Hub Natural Gas(天然氣)", 0.001, "NYMEX", "NG", EnumAccSymbolType.F);
            AddSymData("RB", "UnitedStates-NYMEX RBOB Gasoline Index(無鉛汽油)", 0.0001, "NYMEX", "RB", EnumAccSymbolType.F);
            AddSymData("HO", "UnitedStates-Heating Oil(熱燃油)", 0.0001, "NYMEX", "HO", EnumAccSymbolType.F);
            AddSymData("BZ", "UnitedStates-Brent Crude Oil - Last Day(布蘭特原油)", 0.01, "NYMEX", "BZ", EnumAccSymbolType.F);
            AddSymData("GC", "UnitedStates-Gold(黃金)", 0.1, "NYMEX", "GC", EnumAccSymbolType.F);
            AddSymData("MGC", "UnitedStates-E-Micro Gold(微型黃金)", 0.1, "NYMEX", "MGC", EnumAccSymbolType.F);
            AddSymData("PL", "UnitedStates-NYMEX Platinum Index(白金)", 0.1, "NYMEX", "PL", EnumAccSymbolType.F);
            // An IB symbol containing an underscore matches the split in OrderExFuture. If SI_5000
            // reaches it as symID, the contract gets Symbol SI and Multiplier 5000. DAX_25 and
            // ESTX50_10 below split the same way.
            AddSymData("SI", "UnitedStates-NYMEX Silver Index[5000](白銀)", 0.005, "NYMEX", "SI_5000", EnumAccSymbolType.F);
            AddSymData("HG", "UnitedStates-NYMEX Copper Index(銅)", 0.0005, "NYMEX", "HG", EnumAccSymbolType.F);
            AddSymData("DX", "UnitedStates-NYBOT US Dollar FX(美元指數)", 0.005, "NYBOT", "DX", EnumAccSymbolType.F);
            AddSymData("KC", "UnitedStates-Coffee C(咖啡)", 0.0005, "NYBOT", "KC", EnumAccSymbolType.F);
            AddSymData("CC", "UnitedStates-Cocoa NYBOT(可可)", 1, "NYBOT", "CC", EnumAccSymbolType.F);
            AddSymData("SB", "UnitedStates-Sugar No. 11(11號糖)", 0.0001, "NYBOT", "SB", EnumAccSymbolType.F);
            AddSymData("CT", "UnitedStates-Cotton No. 2(棉花)", 0.0001, "NYBOT", "CT", EnumAccSymbolType.F);
            AddSymData("OJ", "UnitedStates-FC Orange Juice A(橘子汁)", 0.0005, "NYBOT", "OJ", EnumAccSymbolType.F);
            // The host code VX maps to the IB symbol VIX. OrderExFuture adds TradingClass VX
            // whenever the symbol is VIX.
            AddSymData("VX", "UnitedStates-CBOE Volatility Index(波動率指數)", 0.05, "CFE", "VIX", EnumAccSymbolType.F);
            AddSymData("DAX", "Germany-DAX 40 Index[25](德國DAX指數)", 1, "EUREX", "DAX_25", EnumAccSymbolType.F);
            AddSymData("DXM", "Germany-Midcap DAX(小德國DAX指數)", 1, "EUREX", "MDAX", EnumAccSymbolType.F);
            AddSymData("ESX", "Germany-Dow Jones Euro STOXX50[10](藍籌50指數)", 0.5, "EUREX", "ESTX50_10", EnumAccSymbolType.F);
            AddSymData("FFI", "UnitedKingdom-FTSE 100 Index(英國金融時報指數)", 0.005, "ICEEU", "Z", EnumAccSymbolType.F);
            AddSymData("FLG", "UnitedKingdom-10 Year Euro Swapnote(英國十年債)", 0.01, "ICEEU", "P", EnumAccSymbolType.F);
            AddSymData("LCO", "UnitedKingdom-ICE Brent Crude(英國布蘭特原油)", 0.01, "IPE", "COIL", EnumAccSymbolType.F);

            // Layout runs after the table is built and before the log is opened.
            InitializeComponent();
            // The folder is resolved against Environment.CurrentDirectory at construction time, so
            // the log location follows whatever working directory the process has at that moment.
            // AppendSysLog uses a relative OMLog folder in the same way.
            if (!Directory.Exists(Environment.CurrentDirectory + "\\IBLog\\"))
            {
                Directory.CreateDirectory(Environment.CurrentDirectory + "\\IBLog\\");
            }
            // The file name is the construction day formatted yyyyMMdd followed by IB_LOG.txt. The
            // append flag keeps earlier lines when the component is rebuilt on the same day. A
            // process that runs past midnight keeps writing to the file named for the day it
            // started.
            IB_logfile = new StreamWriter(Environment.CurrentDirectory + "\\IBLog\\" + DateTime.Now.ToString("yyyyMMdd") + "IB_LOG.txt", true);
        }

        /// <summary>
        /// 交易畫面主色
        /// </summary>
        public Color APIColor { get; set; }

        /// <summary>
        /// 密碼登入程式的設置
        /// </summary>
        public EnumLoginType LoginType { get; private set; }
        public string NowUseAPIStr { get; set; }

        /// <summary>
        /// true/false 使用該欄位顯示 
        /// </summary>
        public bool IsInputCompanyID { get; private set; }

        /// <summary>
        /// true/false 使用該欄位顯示 
        /// </summary>
        public bool IsInputUserID { get; private set; }

        /// <summary>
        /// true/false 使用該欄位顯示 
        /// </summary>
        public bool IsInputLoginPW { get; private set; }

        /// <summary>
        /// true/false 使用該欄位顯示 
        /// </summary>
        public bool IsInputEkeyPW { get; private set; }

        /// <summary>
        /// true/false 使用該欄位顯示 
        /// </summary>
        public bool IsInputEkeyPath { get; private set; }

        /// <summary>
        /// true/false 使用該欄位顯示 
        /// </summary>
        public bool IsInputSpecialOption { get; private set; }

        /// <summary>
        /// true/false 使用該欄位顯示 
        /// </summary>
        public bool IsInputSpecialOption2 { get; private set; }

        /// <summary>
        /// 大於該長度自動隱藏過長內容
        /// </summary>
        public string SpecialOptionTitle { get; private set; }

        /// <summary>
        /// 大於該長度自動隱藏過長內容
        /// </summary>
        public string SpecialOptionTitle2 { get; private set; }

        /// <summary>
        /// 一般選項顯示內容
        /// </summary>
        public string SpecialOptionText { get; private set; }

        /// <summary>
        /// 一般選項顯示內容
        /// </summary>
        public string SpecialOptionText2 { get; private set; }

        /// <summary>
        /// 滑鼠停在輸入欄位上時顯示提示
        /// </summary>
        public string SpecialOptionToolTip { get; private set; }

        /// <summary>
        /// 滑鼠停在輸入欄位上時顯示提示
        /// </summary>
        public string SpecialOptionToolTip2 { get; private set; }

        /// <summary>
        /// 開啟TEST.INI的路徑
        /// </summary>
        public string OpenTestPath { get; private set; }

        /// <summary>
        /// 檢視log檔時開啟的資料夾
        /// </summary>
        public string OpenLogFolder { get; private set; }

        /// <summary>
        /// 檢視log檔時log檔篩選條件
        /// </summary>
        public string OpenLogFilter { get; private set; }

        /// <summary>
        /// 版本說明
        /// </summary>
        public string VerMemo { get; private set; }

        /// <summary>
        /// 目前是否可以呼叫Order函式
        /// </summary>
        public bool IsOrderReply { get; private set; }

        /// <summary>
        /// 密碼查詢區塊的設置
        /// </summary>
        public bool IsRangeMarket { get; private set; }

        /// <summary>
        /// 是否能呼叫OrderQuote函式，進行報價委託
        /// </summary>
        public bool IsPriceQuote { get; private set; }

        #region - 連線登入 -
        /// <summary>
        /// Tears down every connection and forgets all cached orders and account rows, returning
        /// the component to its freshly built state. nextOrderId is left unchanged, and the next
        /// connection's nextValidId callback reseeds it.
        /// </summary>
        public bool InitAPIOrder()
        {
            // Each write is followed by Flush, so the line is already on disk if the process stops
            // right after.
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " InitAPIOrder");
            IB_logfile.Flush();
            _prevErrMsg = "";
            foreach (var singleAccount in _axAllAccountList.Values)
            {
                // Only connected sockets are disconnected. Entries whose connection failed are
                // simply dropped by the Clear below.
                if (singleAccount.ClientSocket.IsConnected())
                    singleAccount.ClientSocket.eDisconnect(true);
            }
            _axAllAccountList.Clear();
            // After dic_order is cleared, orderStatus for orders placed before the reset is
            // ignored until openOrder reports them again, for example after ConnectReply.
            dic_order.Clear();
            dic_money.Clear();
            return true;
        }

        /// <summary>
        /// Registers and connects the single IB socket. A true result means the connect attempt
        /// started, not that login succeeded. Success is confirmed later, when managedAccounts
        /// marks the connection logged in.
        /// </summary>
        public bool AddOrderNo(string companyID, string accountNo, string userID, string loginPW, string ekeyPath, string ekeyPW, bool isSpecialOption, bool isSpecialOption2, bool isTradeOSFuture, out string errMsg)
        {
            errMsg = "";
            AxAPI nowAPI = null;
            // Both parts are trimmed before the key is formed. QueryOI, QueryMoney and the order
            // methods must trim and join the same fields in the same order to find this
            // connection, and they do.
            string host = companyID.Trim();
            string port = userID.Trim();
            int clientID = 0;
            // A non-numeric client id is only logged. clientID stays 0 and the connection still
            // proceeds with client id 0.
            try
            {
                clientID = int.Parse(loginPW);
            }
            catch (Exception ex)
            {
                IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " AddOrderNo.ClientID:" + ex.Message);
                IB_logfile.Flush();
            }

            //只能連到一套TWS或IBG
            if (_axAllAccountList.Count > 0 && _axAllAccountList.Keys[0] != host + port)
            {
                // Reached when a connection already exists under a different host+port key;
                // re-adding the same host and port skips this and reuses the existing entry. With
                // the entry 127.0.0.17497 present, a request for port 4001 on the same host builds
                // 127.0.0.14001 and is rejected.
                errMsg = "目前一套下單大師只能連到一套TWS或IBG\r\n請刪除其中一組盈透下單帳號";
                return false;
            }

            if (!_axAllAccountList.ContainsKey(host + port))
            {
                // A new entry gets its own signal and socket, with this form as the wrapper. The
                // reader stays null until the connect below succeeds.
                EReaderSignal readerSignal = new EReaderMonitorSignal();
                EClientSocket clientSocket = new EClientSocket(this, readerSignal);
                EReader reader = null;
                nowAPI = new AxAPI(host, port, accountNo.Trim(), ekeyPW.Trim(), clientSocket, readerSignal, reader);
                _axAllAccountList.Add(host + port, nowAPI);
            }
            else
                nowAPI = _axAllAccountList[host + port];

            // An already connected socket is not reconnected. The flags are set to the logged-in
            // state and the host is notified at once.
            if (nowAPI.ClientSocket.IsConnected())
            {
                nowAPI.IsConnecting = false;
                nowAPI.IsLogin = true;
                EventAPIResetLogin?.Invoke(this, new EventArgsResetLogin(this.ApiName, this.CheckLogin()));
                return true;
            }

            // IsLogin is set true before the handshake, so IsLogin and CheckLogin already report
            // true while IsConnecting is still true. managedAccounts later clears IsConnecting,
            // and error(Exception) treats the both-true state as a failure during this handshake.
            nowAPI.IsConnecting = true;
            nowAPI.IsLogin = true;
            nowAPI.ResultMsg = "";
            try
            {
                // A non-numeric port throws here and lands in the catch, which clears both flags
                // and returns the exception text as errMsg.
                int portNo = int.Parse(port.Trim());
                nowAPI.ClientSocket.eConnect(host, portNo, clientID);
                // The reader is created only after eConnect because it reads from the connected
                // socket. Start runs its read loop, which raises the signal whenever messages are
                // queued.
                nowAPI.Reader = new EReader(nowAPI.ClientSocket, nowAPI.ReaderSignal);
                nowAPI.Reader.Start();
                // Every EWrapper callback in this class runs on this loop. It waits for the
                // reader's signal, then processMsgs dispatches the queued messages. The loop ends
                // once the socket reports disconnected, and IsBackground keeps the thread from
                // holding the process open.
                new Thread(() =>
                {
                    while (nowAPI.ClientSocket.IsConnected())
                    {
                        nowAPI.ReaderSignal.waitForSignal();
                        nowAPI.Reader.processMsgs();
                    }
                }) { IsBackground = true }.Start();

                // Raised right after the threads start. Because IsLogin was set above, CheckLogin
                // reports true here even though managedAccounts has not arrived yet.
                EventAPIResetLogin?.Invoke(this, new EventArgsResetLogin(this.ApiName, this.CheckLogin()));
                return true;
            }
            catch (Exception ex)
            {
                // On failure the entry stays in _axAllAccountList with both flags false, so
                // IsLogin reports false. A retry through AddOrderNo with the same host and port
                // reuses this entry.
                nowAPI.IsLogin = false;
                nowAPI.IsConnecting = false;
                errMsg = nowAPI.ResultMsg = ex.Message;
                EventAPIResetLogin?.Invoke(this, new EventArgsResetLogin(this.ApiName, this.CheckLogin()));
                return false;
            }
        }

        /// <summary>
        /// The credentials are ignored. The result only reflects whether AddOrderNo has registered
        /// a connection.
        /// </summary>
        public bool Login(string companyID, string accountNo, string userID, string loginPW, out string errMsg)
        {
            errMsg = "";
            if (_axAllAccountList.Count <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// Disconnects and forgets every connection and notifies the host, after which IsLogin
        /// reports false because the list is empty. isDispose is not used, and unlike InitAPIOrder
        /// the order and money caches are kept.
        /// </summary>
        public bool Logout(bool isDispose)
        {
            foreach (var singleAccount in _axAllAccountList.Values)
            {
                if (singleAccount.ClientSocket.IsConnected())
                    singleAccount.ClientSocket.eDisconnect(true);
            }
            _axAllAccountList.Clear();
            EventAPIResetLogin?.Invoke(this, new EventArgsResetLogin(this.ApiName, this.CheckLogin()));
            return true;
        }
        #endregion

        #region - IB使用原生函式 -
        #region IOrderAPI40 回報交易功能
        /// <summary>
        /// Starts order replies for futures accounts only; other symbol types return true without
        /// doing anything. For each account that opted in through SetOrderNoSetting, it asks IB to
        /// replay completed orders and all open orders. Completed orders come back through
        /// completedOrder and raise replies directly. Open orders come back through openOrder,
        /// which fills dic_order, and then orderStatus, which raises the reply.
        /// </summary>
        public bool ConnectReply(EnumAccSymbolType symbolType, out string errMsg)
        {
            lock (_axAllAccountList)
            {
                if (symbolType == EnumAccSymbolType.F)
                {
                    foreach (var singleAccount in _axAllAccountList.Values)
                    {
                        try
                        {
                            // Accounts that have not opted in are skipped and keep whatever
                            // IsConnectReply value they had. The IsConnectReply property ignores
                            // them for the same reason.
                            if (!singleAccount.IsReceiveReply) continue;

                            if (singleAccount.ClientSocket != null && singleAccount.ClientSocket.IsConnected())
                            {
                                // The two requests go out back to back on the same socket.
                                // IsConnectReply is set as soon as they are sent, not when the
                                // replies arrive.
                                singleAccount.ClientSocket.reqCompletedOrders(false);
                                singleAccount.ClientSocket.reqAllOpenOrders();
                                singleAccount.IsConnectReply = true;
                            }
                            else
                                singleAccount.IsConnectReply = false;
                        }
                        catch (Exception ex)
                        {
                            // A failure on one account is reported as an alert and does not stop
                            // the loop, so the other accounts still get their requests.
                            singleAccount.IsConnectReply = false;
                            EventAPIAlert?.Invoke(this, new EventArgsAPIAlert(singleAccount.AccountNo, "回報連線錯誤:" + ex.Message, false));
                        }
                    }
                }
            }

            // errMsg is always empty and the result is always true. Per-account failures show up
            // only as alerts and through IsConnectReply.
            errMsg = "";
            return true;
        }

        /// <summary>
        /// Only clears the per-connection flags that IsConnectReply reads. No request goes to IB,
        /// so order callbacks keep arriving and are still reported. errMsg is never set, so the
        /// result is always true.
        /// </summary>
        public bool CloseReply(out string errMsg)
        {
            errMsg = "";
            lock (_axAllAccountList)
            {
                foreach (string tmpAccSymbolType in _axAllAccountList.Keys)
                {
                    _axAllAccountList[tmpAccSymbolType].IsConnectReply = false;
                }
            }
            return (errMsg == "");
        }
        #endregion

        #region - 查詢我的帳號 -
        /// <summary>
        /// Always fails with the placeholder message, and IsQueryAccount reports false to match.
        /// </summary>
        public bool QueryAccount(out string errMsg)
        {
            errMsg = "(None)";
            return false;  // 沒有提供此功能
        }
        #endregion

        #region - 查詢庫存 、 查詢帳務 -
        /// <summary>
        /// Requests positions on the connection found by companyID and userID, trimmed and joined
        /// in the same order as in AddOrderNo. Each position then arrives through position and
        /// QueryOIReceived, which raises EventAPIQueryOI for every nonzero holding. An unknown key
        /// or a non-futures symbol type returns true without sending a request.
        /// </summary>
        public bool QueryOI(string userID, string companyID, string accountNo, EnumAccSymbolType symbolType, out string errMsg)
        {
            try
            {
                if (symbolType == EnumAccSymbolType.F)
                {
                    if (_axAllAccountList.ContainsKey(companyID.Trim() + userID.Trim()))
                    {
                        AxAPI tmpAPI = _axAllAccountList[companyID.Trim() + userID.Trim()];
                        tmpAPI.ClientSocket.reqPositions();     
                        tmpAPI.ClientSocket.cancelPositions();
                    }                    
                }
                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                // errMsg stays empty even on failure. The false result and the alert carry the
                // error.
                EventAPIAlert?.Invoke(this, new EventArgsAPIAlert("庫存查詢錯誤", ex.Message, false));
                errMsg = "";
                return false;
            }
        }

        /// <summary>
        /// Requests an account summary with every tag for the group All on the matching connection.
        /// Rows arrive through accountSummary and are collected per account in dic_money under this
        /// request id. accountSummaryEnd then raises one EventAPIQueryMoney per account. Unknown
        /// connections and non-futures types return true without a request.
        /// </summary>
        public bool QueryMoney(string userID, string companyID, string accountNo, EnumAccSymbolType symbolType, out string errMsg)
        {
            try
            {
                if (symbolType == EnumAccSymbolType.F)
                {
                    if (_axAllAccountList.ContainsKey(companyID.Trim() + userID.Trim()))
                    {
                        AxAPI tmpAPI = _axAllAccountList[companyID.Trim() + userID.Trim()];
                        // The request id comes from the order-id sequence. If nextOrderId is 57,
                        // the summary uses 57 and the next order placed gets 58.
                        tmpAPI.ClientSocket.reqAccountSummary(Interlocked.Increment(ref nextOrderId) - 1, "All", AccountSummaryTags.GetAllTags());
                    }                 
                }
                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                EventAPIAlert?.Invoke(this, new EventArgsAPIAlert("帳務查詢錯誤", ex.Message, false));
                errMsg = "";
                return false;
            }
        }

        /// <summary>
        /// 是否能呼叫QueryAccount函式
        /// </summary>
        public bool IsQueryAccount
        {
            // IsQueryAccount, IsAutoReGo, IsQueryPrice and IsConnectQuote are fixed at false. Only
            // IsQryMoneyOI can be set, and the constructor turns it on.
            get { return false; }    // 沒有提供此功能
        }

        /// <summary>
        /// 是否能夠自動進行重登入
        /// </summary>
        public bool IsAutoReGo
        {
            get { return false; }    // 沒有提供此功能
        }

        /// <summary>
        /// 是否能查詢庫存與帳務
        /// </summary>
        public bool IsQryMoneyOI
        {
            get;
            private set;
        }

        /// <summary>
        /// 是否能查詢報價
        /// </summary>
        public bool IsQueryPrice
        {
            get { return false; }    // 暫時未提供此功能
        }

        /// <summary>
        /// 主畫面定時器關閉或重啟時呼叫此函式判斷委託回報是否已都連線
        /// </summary>
        public bool IsConnectReply
        {
            // True only when every connection that receives replies has had ConnectReply send its
            // requests. Connections with IsReceiveReply false are ignored. An empty list gives
            // true, unlike IsLogin, which gives false when empty.
            get
            {
                bool b_result = true;
                lock (_axAllAccountList)
                {
                    foreach (var singleAccount in _axAllAccountList.Values)
                    {
                        if (singleAccount.IsReceiveReply == true && singleAccount.IsConnectReply == false)
                        {
                            b_result = false;
                            break;
                        }
                    }
                }
                return b_result;
            }
        }

        /// <summary>
        /// 主畫面定時器關閉或重啟時呼叫此函式判斷報價回報是否已都連線
        /// </summary>
        public bool IsConnectQuote
        {
            get { return false; }    // 沒有提供此功能
        }
        #endregion

        #region IOrderAPI40
        public event EventHandler<EventArgsGetAccount> EventAPIGetAccount;

        /// <summary>
        /// The main reply channel. OrderStatusEvent, CompletedOrderEvent and error(int, int,
        /// string) raise it with an APIReplyData and that record's AccountNo.
        /// </summary>
        public event EventHandler<EventArgsReplyData> EventAPIReplyData;

        public event EventHandler<EventArgsOrderData> EventAPIOrderData;
        #endregion
        #endregion

        #region - IB其他未使用原生函式 -
        /// <summary>
        /// These two members satisfy the interface and always fail with the placeholder message
        /// without contacting IB.
        /// </summary>
        public bool CancelExFuture(long oriOrderID, string userID, string accountNo, string bookNo, int cancelQty, string symID, out string errMsg)
        {
            errMsg = "(None)";
            return false;
        }

        public bool Login(string userID, string loginPW, bool isTestMode, out string errMsg)
        {
            errMsg = "(None)";
            return false;
        }

        /// <summary>
        /// Copies the reply opt-in flag onto the connection whose AccountNo matches; only the first
        /// match is changed. The flag gates ConnectReply, IsConnectReply, OpenOrderEvent and
        /// CompletedOrderEvent. It must be called after AddOrderNo has created the entry, otherwise
        /// no connection matches and nothing changes.
        /// </summary>
        public void SetOrderNoSetting(OrderNoSetting orderNoSetting)
        {
            lock (_axAllAccountList)
            {
                foreach (var singleAccount in _axAllAccountList.Values)
                {
                    try
                    {
                        if (singleAccount.AccountNo == orderNoSetting.AccountNo)
                        {
                            singleAccount.IsReceiveReply = orderNoSetting.IsReceiveReply;
                            break;
                        }
                    }
                    catch { }
                }
            }
        }
        #endregion

        #region ═══════ IB原生只有IOrderAPI-30功能，無Option與Future所要屬性 ═══════
        public string ApiID
        {
            get
            {
                return _apiID;
            }
        }

        public string ApiName
        {
            get
            {
                return _apiName;
            }
        }

        /// <summary>
        /// 主帳號是否登入，盈透使用會員帳號登入，無主次帳號階層之分
        /// </summary>
        public bool IsMainAccLogin
        {
            get { return _isMainAccLogin; }
        }

        /// <summary>
        /// 是否正在連線中
        /// </summary>
        public bool IsConnecting
        {
            // True while any connection is still in the handshake started by AddOrderNo. The
            // emptiness check runs outside the lock, and an empty list gives false.
            get
            {
                bool result = false;
                if (_axAllAccountList.Count > 0)
                {
                    lock (_axAllAccountList)
                    {
                        foreach (var singleAccount in _axAllAccountList.Values)
                        {
                            if (singleAccount.IsConnecting)
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// 暫時先把舊的功能做保留
        /// </summary>
        public bool CheckLogin()
        {
            // ********  " 這個功能在舊版 MasterAPI_06 時有用到，在這邊會造成過度連登盈透的問題  " ********
            return IsLogin;
        }

        /// <summary>
        /// True only when there is at least one connection and every connection has IsLogin set; an
        /// empty list gives false. CheckLogin returns this same value.
        /// </summary>
        public bool IsLogin
        {
            get
            {
                bool b_result = false;
                if (_axAllAccountList.Count > 0)
                {
                    b_result = true;
                    lock (_axAllAccountList)
                    {
                        foreach (var singleAccount in _axAllAccountList.Values)
                        {
                            if (!singleAccount.IsLogin)
                            {
                                b_result = false;
                                break;
                            }
                        }
                    }
                }
                return b_result;
            }
        }

        public bool IsFuture
        {
            get { return _isFuture; }
        }

        public bool IsOption
        {
            get { return _isOption; }    // 沒提供此項功能
        }

        public bool IsStock
        {
            get { return _isStock; }
        }

        public bool IsExFuture
        {
            get { return _isExFuture; }
        }

        /// <summary>
        /// Returns the dictionary itself, so changes the caller makes affect this component's
        /// table.
        /// </summary>
        public Dictionary<string, SymData> DicSymData
        {
            get { return this._dicSymData; }
        }

        /// <summary>
        /// 增加商品表
        /// </summary>
        /// <param name="omSymID"></param>
        /// <param name="symText"></param>
        /// <param name="jumpPrice"></param>
        /// <param name="exchangeID"></param>
        /// <param name="symID"></param>
        /// <param name="symbolType"></param>
        private void AddSymData(string omSymID, string symText, double jumpPrice, string exchangeID, string symID, EnumAccSymbolType symbolType = EnumAccSymbolType.F)
        {
            // Wraps the row in a SymData and adds it under omSymID; Add throws ArgumentException
            // on a repeated omSymID. The symbol type defaults to futures, and the last SymData
            // argument is always 1m.
            _dicSymData.Add(omSymID, new SymData(omSymID, symText, jumpPrice, exchangeID, symID, symbolType, 1m));
        }

        /// <summary>
        /// 程式日誌
        /// </summary>
        /// <param name="logMsg"></param>
        private void AppendSysLog(string logMsg)
        {
            // Appends one line to a per-day file under a relative OMLog folder, opening and
            // closing the file on each call. Any exception is swallowed, so a logging problem
            // never breaks the callback that called it. Only the id -1 notification branch of
            // error(int, int, string) uses it.
            try
            {
                if (!Directory.Exists("OMLog"))
                {
                    Directory.CreateDirectory("OMLog");
                }
                File.AppendAllText("OMLog\\" + DateTime.Now.ToString("yyyyMMdd") + ".txt", DateTime.Now.ToString("HH:mm:ss.fff ") + logMsg + "\r\n");
            }
            catch { }
        }
        #endregion

        #region ═══════ IB原生API事件，由盈透直接回呼(Callback Functions)，並彈性決定何時要做回傳給下單大師主程式 ═══════
        /// <summary>
        /// Handles exceptions raised while reading from the socket. If both flags are true on the
        /// single connection, the failure came during the handshake started by AddOrderNo, before
        /// managedAccounts cleared IsConnecting. In that case the host gets an error, IsLogin drops
        /// and EventAPIResetLogin reports the new state. Otherwise the exception is reported as an
        /// error, and an end-of-stream exception also clears both flags and resets the login state.
        /// </summary>
        public virtual void error(Exception e)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Exception thrown: " + e?.ToString());
            IB_logfile.Flush();

            if ((_axAllAccountList.Values[0].IsConnecting) && (_axAllAccountList.Values[0].IsLogin))
            {
                EventAPIError.Invoke(this, new EventArgsAPIError("Error", e.Message, true));
                _axAllAccountList.Values[0].IsLogin = false;

                //登入狀態異常自動斷線
                EventAPIResetLogin?.Invoke(this, new EventArgsResetLogin(this.ApiName, this.CheckLogin()));
            }
            else
            {
                //登入異常
                if (e.GetType().FullName.CompareTo("System.IO.EndOfStreamException") == 0)
                {
                    // Reached only when the exception's full type name equals
                    // System.IO.EndOfStreamException exactly. A reader throws this when it reads
                    // past the end of its stream, as happens when the peer closes; a derived type
                    // does not take this branch.
                    _axAllAccountList.Values[0].IsConnecting = false;
                    _axAllAccountList.Values[0].IsLogin = false;

                    //登入狀態異常自動斷線
                    EventAPIResetLogin?.Invoke(this, new EventArgsResetLogin(this.ApiName, this.CheckLogin()));
                }

                //系統錯誤
                EventAPIError?.Invoke(this, new EventArgsAPIError("Error", e.Message, true));
            }
        }

        /// <summary>
        /// Logs a text error only. A null message becomes empty first, because Encoding.GetBytes
        /// throws on a null string.
        /// </summary>
        public virtual void error(String str)
        {
            if (str == null)
            {
                str = string.Empty;
            }

            // The text is turned back into bytes with code page 1252, and those bytes are read
            // again as code page 950. Text whose bytes were decoded one byte per character is thus
            // reinterpreted as code page 950 before it is logged. error(int, int, string) repeats
            // the same step.
            var encode = Encoding.GetEncoding(1252);
            var bytes = encode.GetBytes(str);
            str = Encoding.GetEncoding(950).GetString(bytes);

            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Error: " + str + "\n");
            IB_logfile.Flush();
        }

        /// <summary>
        /// Routes IB error messages. The text is re-decoded as in error(string), attached to the
        /// cached order when the id is a known order, and logged. Positive ids then go to the host
        /// as an alert or an order failure and stop there. Id -1 with a listed notification code
        /// goes only to OMLog, and anything else becomes EventAPIError. An exception inside is
        /// reported as EventAPIError with the error code.
        /// </summary>
        public virtual void error(int id, int errorCode, string errorMsg)
        {
            try
            {
                if (errorMsg == null) errorMsg = string.Empty;

                var encode = Encoding.GetEncoding(1252);
                var bytes = encode.GetBytes(errorMsg);
                errorMsg = Encoding.GetEncoding(950).GetString(bytes);

                // The message is written into the cached entry itself as code, colon and text, and
                // that same object is raised as a reply: code 201 with text X gives 201:X. Later
                // orderStatus replies are built as new objects and do not copy Message.
                if (dic_order.ContainsKey(id))
                {
                    APIReplyData tmpData = dic_order[id];
                    tmpData.Message = errorCode.ToString() + ":" + errorMsg;
                    EventAPIReplyData?.Invoke(this, new EventArgsReplyData(tmpData.AccountNo, tmpData));
                }

                IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Error. Id: " + id + ", Code: " + errorCode + ", Msg: " + errorMsg + "\n");
                IB_logfile.Flush();

                if (id > 0)
                {
                    // Any message containing Warning (case-sensitive) becomes an alert, whatever
                    // its code.
                    if (errorMsg.IndexOf("Warning") >= 0)
                    {
                        if (errorMsg != "" && EventAPIAlert != null)
                            EventAPIAlert(this, new EventArgsAPIAlert(OrdermasterAccount, "ID:" + id.ToString() + "　" + errorCode.ToString() + errorMsg, true));
                    }
                    else if (errorCode == 202)
                    {
                        // Code 202 is also reported as an alert instead of an order failure. Every
                        // other positive-id message is raised as EventAPIOrderFail with the title
                        // 下單錯誤.
                        if (errorMsg != "" && EventAPIAlert != null)
                            EventAPIAlert(this, new EventArgsAPIAlert(OrdermasterAccount, "ID:" + id.ToString() + "　" + errorCode.ToString() + errorMsg, true));
                    }
                    else
                    {
                        if (errorMsg != "" && EventAPIOrderFail != null)
                            EventAPIOrderFail(this, new EventArgsAPIOrderFail(OrdermasterAccount, "下單錯誤", "ID:" + id + "　" + errorCode + errorMsg));
                    }
                    return;
                }

                // With id -1, only the listed codes are kept out of the host's error event and
                // written to OMLog. Any other code with id -1, and ids of 0 or below -1, fall
                // through to EventAPIError.
                if (id == -1)
                { //These are simply notifications
                    if (errorCode == 2100 || errorCode == 2101 || errorCode == 2103 || errorCode == 2104 || errorCode == 2105 || errorCode == 2106 || errorCode == 2107 || errorCode == 2108 || errorCode == 2119 || errorCode == 2157 || errorCode == 2158)
                    {
                        AppendSysLog(errorCode.ToString() + errorMsg);
                        return;
                    }
                }

                if (EventAPIError != null)
                {
                    EventAPIError(this, new EventArgsAPIError(OrdermasterAccount, errorCode + errorMsg, true));
                }
            }
            catch (Exception ex)
            {
                // This error event carries the error code and the exception text, not the original
                // IB message.
                EventAPIError?.Invoke(this, new EventArgsAPIError(OrdermasterAccount, "error exception：" + errorCode.ToString() + ex.Message, true));
            }
        }

        /// <summary>
        /// Only logs. The connection flags are left unchanged, so IsLogin keeps its last value
        /// after the socket closes unless error(Exception) has already changed it.
        /// </summary>
        public virtual void connectionClosed()
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Connection closed.\n");
            IB_logfile.Flush();
        }

        public virtual void currentTime(long time)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Current Time: " + time + "\n");
            IB_logfile.Flush();
        }

        /// <summary>
        /// The market data, contract, scanner, news and similar callbacks from here on only write a
        /// log line. This class sends no requests that produce them, so they change no state and
        /// raise no events.
        /// </summary>
        public virtual void tickPrice(int tickerId, int field, double price, int canAutoExecute)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Tick Price. Ticker Id:" + tickerId + ", Field: " + field + ", Price: " + price + ", CanAutoExecute: " + canAutoExecute);
            IB_logfile.Flush();
        }

        public virtual void tickSize(int tickerId, int field, int size)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Tick Size. Ticker Id:" + tickerId + ", Field: " + field + ", Size: " + size);
            IB_logfile.Flush();
        }

        public virtual void tickString(int tickerId, int tickType, string value)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Tick string. Ticker Id:" + tickerId + ", Type: " + tickType + ", Value: " + value);
            IB_logfile.Flush();
        }

        public virtual void tickGeneric(int tickerId, int field, double value)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Tick Generic. Ticker Id:" + tickerId + ", Field: " + field + ", Value: " + value);
            IB_logfile.Flush();
        }

        public virtual void tickEFP(int tickerId, int tickType, double basisPoints, string formattedBasisPoints, double impliedFuture, int holdDays, string futureLastTradeDate, double dividendImpact, double dividendsToLastTradeDate)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " TickEFP. " + tickerId + ", Type: " + tickType + ", BasisPoints: " + basisPoints + ", FormattedBasisPoints: " + formattedBasisPoints + ", ImpliedFuture: " + impliedFuture + ", HoldDays: " + holdDays +
                ", FutureLastTradeDate: " + futureLastTradeDate + ", DividendImpact: " + dividendImpact + ", DividendsToLastTradeDate: " + dividendsToLastTradeDate);
            IB_logfile.Flush();
        }

        public virtual void tickSnapshotEnd(int tickerId)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " TickSnapshotEnd: " + tickerId);
            IB_logfile.Flush();
        }

        /// <summary>
        /// Seeds the shared sequence used for order and account summary ids. IB sends this after
        /// connecting, so an order placed before it arrives uses whatever value the field already
        /// held.
        /// </summary>
        public virtual void nextValidId(int orderId)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Next Valid Id: " + orderId);
            nextOrderId = orderId;
        }

        public virtual void deltaNeutralValidation(int reqId, DeltaNeutralContract underComp)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " DeltaNeutralValidation. " + reqId + ", ConId: " + underComp.ConId + ", Delta: " + underComp.Delta + ", Price: " + underComp.Price);
            IB_logfile.Flush();
        }

        /// <summary>
        /// Receiving the account list counts as proof that the handshake succeeded. The single
        /// connection leaves the connecting state, is marked logged in and the host is notified.
        /// The raw list is kept to label error messages.
        /// </summary>
        public virtual void managedAccounts(string accountsList)
        {
            OrdermasterAccount = accountsList;
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Account list: " + accountsList);

            //登入管理帳號列表時確認登入成功
            _axAllAccountList.Values[0].IsConnecting = false;
            _axAllAccountList.Values[0].IsLogin = true;
            EventAPIResetLogin?.Invoke(this, new EventArgsResetLogin(this.ApiName, this.CheckLogin()));
        }

        public virtual void tickOptionComputation(int tickerId, int field, double impliedVolatility, double delta, double optPrice, double pvDividend, double gamma, double vega, double theta, double undPrice)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " TickOptionComputation. TickerId: " + tickerId + ", field: " + field + ", ImpliedVolatility: " + impliedVolatility + ", Delta: " + delta + ", OptionPrice: " + optPrice +
                ", pvDividend: " + pvDividend + ", Gamma: " + gamma + ", Vega: " + vega + ", Theta: " + theta + ", UnderlyingPrice: " + undPrice);
            IB_logfile.Flush();
        }

        /// <summary>
        /// IB sends one call per account and tag. The row is folded into dic_money before it is
        /// logged.
        /// </summary>
        public virtual void accountSummary(int reqId, String account, String tag, String value, String currency)
        {
            QueryMoneyReceived(reqId, account, tag, value, currency);
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Acct Summary. ReqId: " + reqId + ", Acct: " + account + ", Tag: " + tag + ", Value: " + value + ", Currency: " + currency);
            IB_logfile.Flush();
        }

        /// <summary>
        /// Finds or creates the AccountMoney for this request and account, then stores the value of
        /// each of the six known tags in its matching field; any other tag is ignored. The first
        /// row for an account sets the initial currency, and a NetLiquidation row overwrites it
        /// with its own currency.
        /// </summary>
        private void QueryMoneyReceived(int reqId, string account, string tag, string value, string currency)
        {
            try
            {
                if (!dic_money.ContainsKey((reqId, account)))
                {
                    dic_money[(reqId, account)] = new AccountMoney()
                    {
                        AccountNo = account,
                        APIName = this.ApiName,
                        Currency = currency,
                        AccountType = EnumAccSymbolType.F
                    };
                }

                AccountMoney tmpData = dic_money[(reqId, account)];

                // Each stored value passes through CF.DoubleToDolllarStr. For example,
                // NetLiquidation fills AllEquity and AvailableFunds fills FreeMargin on the same
                // object, which accountSummaryEnd later raises whole.
                switch (tag)
                {
                    //自有資金
                    case "NetLiquidation":
                        tmpData.AllEquity = CF.DoubleToDolllarStr(value);
                        tmpData.Currency = currency;
                        break;
                    //權益總值
                    case "EquityWithLoanValue":
                        tmpData.TodayMoney = CF.DoubleToDolllarStr(value);
                        break;
                    //昨日權益總值
                    case "PreviousEquityWithLoanValue":
                        tmpData.PrevDayMoney = CF.DoubleToDolllarStr(value);
                        break;
                    //原始保證金
                    case "InitMarginReq":
                        tmpData.OriMargin = CF.DoubleToDolllarStr(value);
                        break;
                    //維持保證金
                    case "MaintMarginReq":
                        tmpData.MantMargin = CF.DoubleToDolllarStr(value);
                        break;
                    //可動用保證金
                    case "AvailableFunds":
                        tmpData.FreeMargin = CF.DoubleToDolllarStr(value);
                        break;
                }
            }
            catch (Exception ex)
            {
                EventAPIAlert?.Invoke(this, new EventArgsAPIAlert(account, "帳務查詢錯誤:" + ex.Message, false));
            }
        }

        /// <summary>
        /// Runs once a summary request is complete. Every account collected under this request id
        /// is raised as EventAPIQueryMoney, and the summary is cancelled on the connection whose
        /// AccountNo matches that account. The rows stay in dic_money. If no connection's AccountNo
        /// equals the IB account, no cancel is sent for it.
        /// </summary>
        public virtual void accountSummaryEnd(int reqId)
        {
            AccountMoney tmpData = null;
            try
            {
                // The filter runs lazily over dic_money while it is enumerated. The loop does not
                // change the dictionary, so the enumeration stays valid, and rows for other
                // request ids are left untouched.
                foreach (var singleMoney in dic_money.Where(m => m.Key.reqId == reqId))
                {
                    tmpData = singleMoney.Value;

                    //接收資料成功
                    EventAPIQueryMoney?.Invoke(this, new EventArgsQueryMoney(this.ApiID, tmpData.AccountNo, tmpData.AccountType, tmpData));

                    lock (_axAllAccountList)
                    {
                        foreach (var singleAccount in _axAllAccountList.Values)
                        {
                            if (singleAccount.AccountNo == tmpData.AccountNo)
                            {
                                singleAccount.ClientSocket.cancelAccountSummary(reqId);
                                break;
                            }
                        }
                    }
                }
                IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " AccountSummaryEnd. Req Id: " + reqId + "\n");
                IB_logfile.Flush();
            }
            catch (Exception ex)
            {
                // If the failure happens before any row is read, the alert carries an empty
                // account.
                EventAPIAlert?.Invoke(this, new EventArgsAPIAlert(tmpData == null ? "" : tmpData.AccountNo, "帳務查詢錯誤:" + ex.Message, false));
            }
        }

        public virtual void updateAccountValue(string key, string value, string currency, string accountName)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " UpdateAccountValue. Key: " + key + ", Value: " + value + ", Currency: " + currency + ", AccountName: " + accountName);
            IB_logfile.Flush();
        }

        public virtual void updatePortfolio(Contract contract, double position, double marketPrice, double marketValue, double averageCost, double unrealisedPNL, double realisedPNL, string accountName)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " UpdatePortfolio. " + contract.Symbol + ", " + contract.SecType + " @ " + contract.Exchange + ": Position: " + position + ", MarketPrice: " + marketPrice + ", MarketValue: " + marketValue + ", AverageCost: " + averageCost
                + ", UnrealisedPNL: " + unrealisedPNL + ", RealisedPNL: " + realisedPNL + ", AccountName: " + accountName);
            IB_logfile.Flush();
        }

        public virtual void updateAccountTime(string timestamp)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " UpdateAccountTime. Time: " + timestamp + "\n");
            IB_logfile.Flush();
        }

        public virtual void accountDownloadEnd(string account)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Account download finished: " + account + "\n");
            IB_logfile.Flush();
        }

        /// <summary>
        /// Translates the status first, then logs it.
        /// </summary>
        public virtual void orderStatus(int orderId, string status, double filled,
           double remaining, double avgFillPrice, int permId, int parentId,
           double lastFillPrice, int clientId, string whyHeld, double mktCapPrice)
        {
            OrderStatusEvent(orderId, status, filled, remaining, avgFillPrice, permId, parentId, lastFillPrice, clientId, whyHeld);

            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " OrderStatus. Id: " + orderId + ", Status: " + status + ", Filled: " + filled + ", Remaining: " + remaining + ", AvgFillPrice: " + avgFillPrice +
            ", PermId: " + permId + ", ParentId: " + parentId + ", LastFillPrice: " + lastFillPrice + ", ClientId: " + clientId + ", WhyHeld: " + whyHeld);

        }

        //這邊代表有收到回報
        private void OrderStatusEvent(int orderId, string status, double filled, double remaining, double avgFillPrice, int permId, int parentId, double lastFillPrice, int clientId, string whyHeld)
        {
            // Assigned before any step that can fail, so the catch alert names the account once
            // one has been found.
            string accountNo = string.Empty;
            try
            {
                //成功收到盈透返回下單通知訊息
                if (dic_order.ContainsKey(orderId))
                {
                    // Only orders already cached by OpenOrderEvent are reported. A status for an
                    // unknown id, such as one that arrives before its openOrder, is dropped
                    // without notice.
                    APIReplyData sourceData = dic_order[orderId];

                    accountNo = sourceData.AccountNo;

                    // A new object is built for each status, so every reply event carries its own
                    // snapshot while the cached entry keeps the values openOrder stored.
                    APIReplyData tmpData = new APIReplyData();
                    DateTime now = DateTime.Now;
                    // Date and time come from the local clock when the status arrives, not from
                    // IB.
                    tmpData.OrderDate = now.ToString("yyyyMMdd");
                    tmpData.OrderTime = now.ToString("HHmmss");
                    tmpData.APIName = sourceData.APIName;
                    tmpData.AccountNo = sourceData.AccountNo;

                    tmpData.MarketType = sourceData.MarketType;
                    tmpData.SymbolData = sourceData.SymbolData;
                    tmpData.BuySell = sourceData.BuySell;

                    tmpData.NewClose = sourceData.NewClose;
                    tmpData.FOKIOCROD = sourceData.FOKIOCROD;

                    tmpData.BSPrice = sourceData.BSPrice;
                    tmpData.OrderPrice = sourceData.OrderPrice;

                    tmpData.OrderCount = sourceData.OrderCount;
                    // BookNo is the permanent id, so this reply and the record OpenOrderEvent
                    // built for the same order share it.
                    tmpData.BookNo = permId.ToString();

                    // APISeqNo differs per stage of one order. With permId 12345, a cancel gives
                    // 12345Cancelled and a fill with remaining 0 gives 123450Filled. PreSubmitted,
                    // Submitted and any unknown status all give 12345Submitted. PendingSubmit and
                    // PendingCancel produce no reply at all.
                    switch (status)
                    {
                        case "PendingSubmit":
                            //Order状态：PendingSubmit，会不利联机效能，所以直接略过
                            return;
                        case "PendingCancel":
                            //Order状态：PendingCancel，会不利联机效能，所以直接略过
                            return;
                        case "Cancelled":
                        case "ApiCancelled":
                            tmpData.APISeqNo = permId.ToString() + status;
                            tmpData.ReplyType = EnumReplyType.Cancelled;
                            tmpData.ReplyResult = EnumReplyResult.Success;
                            // For a cancel, the count reported is the quantity that was still
                            // open.
                            tmpData.OrderCount = CF.DoubleToStr(remaining.ToString(), false);
                            break;
                        case "Filled":
                        case "Filling":
                            // Including remaining in the key gives each fill status its own
                            // APISeqNo. For permId 12345, remaining 3 and then 0 give 123453Filled
                            // and 123450Filled.
                            tmpData.APISeqNo = permId.ToString() + remaining.ToString() + status;
                            tmpData.ReplyType = EnumReplyType.Filled;
                            tmpData.ReplyResult = EnumReplyResult.Success;
                            tmpData.OrderPrice = CF.DoubleToStr(avgFillPrice.ToString(), false);    //有（部份）成交才有成交均價
                            // The count is the cumulative filled quantity, not the size of the
                            // latest fill.
                            tmpData.OrderCount = CF.DoubleToStr(filled.ToString(), false);
                            break;
                        // Inactive is reported as a failed submission with the open quantity.
                        case "Inactive":
                            tmpData.APISeqNo = permId.ToString() + status;
                            tmpData.ReplyType = EnumReplyType.Submitted;
                            tmpData.ReplyResult = EnumReplyResult.Fail;
                            tmpData.OrderCount = CF.DoubleToStr(remaining.ToString(), false);
                            break;
                        case "PreSubmitted":
                        case "Submitted":
                        // Any status not listed is grouped with Submitted and reported as a
                        // successful submission. OpenOrderEvent and CompletedOrderEvent drop
                        // unknown statuses instead.
                        default:
                            tmpData.APISeqNo = permId.ToString() + "Submitted";
                            tmpData.ReplyType = EnumReplyType.Submitted;
                            tmpData.ReplyResult = EnumReplyResult.Success;
                            tmpData.OrderCount = CF.DoubleToStr(remaining.ToString(), false);
                            break;
                    }
                    EventAPIReplyData?.Invoke(this, new EventArgsReplyData(tmpData.AccountNo, tmpData));
                }
            }
            catch (Exception ex)
            {
                EventAPIAlert?.Invoke(this, new EventArgsAPIAlert(accountNo, "委託回報錯誤:" + ex.Message, false));
            }
        }

        /// <summary>
        /// Translates and caches the order first, then logs it. Nothing is raised to the host from
        /// here.
        /// </summary>
        public virtual void openOrder(int orderId, Contract contract, Order order, OrderState orderState)
        {
            OpenOrderEvent(orderId, contract, order, orderState);

            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " OpenOrder. ID: " + orderId + ", " + contract.Symbol + ", " + contract.SecType + " @ " + contract.Exchange + ": " + order.Action + ", " + order.OrderType + " " +
            order.TotalQuantity + ", " + orderState.Status);

        }

        //這邊代表有收到回報
        private void OpenOrderEvent(int orderId, Contract contract, Order order, OrderState orderState)
        {
            string accountNo = string.Empty;
            try
            {
                // The order's own account decides whether it is handled. It must belong to a
                // registered connection with replies turned on, otherwise the method returns
                // without caching.
                accountNo = order.Account;

                lock (_axAllAccountList)
                {
                    bool hasFindAPI = false;
                    foreach (var singleAccount in _axAllAccountList.Values)
                    {
                        if (singleAccount.AccountNo == accountNo)
                        {
                            if (singleAccount.IsReceiveReply == false)
                                return;

                            hasFindAPI = true;
                            break;
                        }
                    }
                    // The lock is held only for the search; the record below is built outside it.
                    if (hasFindAPI == false) return;
                }

                APIReplyData tmpData = new APIReplyData();
                DateTime now = DateTime.Now;
                tmpData.OrderDate = now.ToString("yyyyMMdd");
                tmpData.OrderTime = now.ToString("HHmmss");
                tmpData.APIName = ApiName;
                tmpData.AccountNo = accountNo;
                tmpData.BookNo = order.PermId.ToString();

                // Same status mapping as OrderStatusEvent, but the counts come from the order.
                // Cancels, submissions and Inactive use TotalQuantity, fills use FilledQuantity,
                // and the fill key uses TotalQuantity. Unknown statuses return without caching.
                switch (orderState.Status)
                {
                    case "PendingSubmit":
                        //Order状态：PendingSubmit，会不利联机效能，所以直接略过
                        return;
                    case "PendingCancel":
                        //Order状态：PendingCancel，会不利联机效能，所以直接略过
                        return;
                    case "Cancelled":
                    case "ApiCancelled":
                        tmpData.APISeqNo = order.PermId.ToString() + orderState.Status;
                        tmpData.ReplyType = EnumReplyType.Cancelled;
                        tmpData.ReplyResult = EnumReplyResult.Success;
                        tmpData.OrderCount = CF.DoubleToStr(order.TotalQuantity.ToString(), false);
                        break;
                    case "Filled":
                    case "Filling":
                        tmpData.APISeqNo = order.PermId.ToString() + order.TotalQuantity + orderState.Status;
                        tmpData.ReplyType = EnumReplyType.Filled;
                        tmpData.ReplyResult = EnumReplyResult.Success;
                        tmpData.OrderCount = CF.DoubleToStr(order.FilledQuantity.ToString(), false);
                        break;
                    case "Inactive":
                        tmpData.APISeqNo = order.PermId.ToString() + orderState.Status;
                        tmpData.ReplyType = EnumReplyType.Submitted;
                        tmpData.ReplyResult = EnumReplyResult.Fail;
                        tmpData.OrderCount = CF.DoubleToStr(order.TotalQuantity.ToString(), false);
                        break;
                    case "PreSubmitted":
                    case "Submitted":
                        tmpData.APISeqNo = order.PermId.ToString() + "Submitted";
                        tmpData.ReplyType = EnumReplyType.Submitted;
                        tmpData.ReplyResult = EnumReplyResult.Success;
                        tmpData.OrderCount = CF.DoubleToStr(order.TotalQuantity.ToString(), false);
                        break;
                    default:
                        return;
                }

                // For an eight-character yyyyMMdd or six-character yyyyMM value, Substring(2, 4)
                // keeps yyMM. A null, empty or shorter value is used unchanged.
                string expireDay = contract.LastTradeDateOrContractMonth;
                if (!string.IsNullOrEmpty(expireDay) && expireDay.Length >= 6)
                    expireDay = expireDay.Substring(2, 4);
                // Builds the symbol text by security type. Stocks give Exchange-Symbol, for
                // example SMART-XYZ, and are tagged GreyMarket. Options give Exchange-Symbol
                // followed by strike, right, then _yyMM. Everything else is treated as a future,
                // for example GLOBEX-ES_ followed by yyMM.
                switch (contract.SecType)
                {
                    case "STK":
                        tmpData.MarketType = EnumMarketType.GreyMarket;
                        tmpData.SymbolData = string.Format("{0}-{1}", contract.Exchange, contract.Symbol);
                        break;
                    case "OPT":
                        tmpData.MarketType = EnumMarketType.Option;
                        tmpData.SymbolData = string.Format("{0}-{1}{2}{3}_{4}", contract.Exchange, contract.Symbol, contract.Strike, contract.Right, expireDay);
                        break;
                    default:
                        tmpData.MarketType = EnumMarketType.Future;
                        tmpData.SymbolData = string.Format("{0}-{1}_{2}", contract.Exchange, contract.Symbol, expireDay);
                        break;
                }

                // SLONG and SSHORT count as buy and sell. Any other action leaves BuySell empty.
                switch (order.Action)
                {
                    case "BUY":
                    case "SLONG":
                        tmpData.BuySell = "Buy"; break;
                    case "SELL":
                    case "SSHORT":
                        tmpData.BuySell = "Sell"; break;
                    default:
                        tmpData.BuySell = ""; break;
                }

                switch (order.OpenClose)
                {
                    case "O":
                        tmpData.NewClose = EnumOrderType.New; break;
                    case "C":
                        tmpData.NewClose = EnumOrderType.Close; break;
                    default:
                        tmpData.NewClose = EnumOrderType.Default; break;
                }

                // Time in force maps back to the host's conditions: DAY becomes ROD and GTC
                // becomes S5, the reverse of what OrderExFuture sends for market orders.
                // Unrecognised values become Default.
                switch (order.Tif)
                {
                    case "DAY":
                        tmpData.FOKIOCROD = EnumOrderCondition.ROD; break;
                    case "GTC":
                        tmpData.FOKIOCROD = EnumOrderCondition.S5; break;
                    case "IOC":
                        tmpData.FOKIOCROD = EnumOrderCondition.IOC; break;
                    case "FOK":
                        tmpData.FOKIOCROD = EnumOrderCondition.FOK; break;
                    default:
                        tmpData.FOKIOCROD = EnumOrderCondition.Default; break;
                }

                // Every branch takes the price from LmtPrice, market orders included; only the
                // price label differs.
                switch (order.OrderType)
                {
                    case "MKT":
                        tmpData.BSPrice = "市價";
                        tmpData.OrderPrice = CF.DoubleToStr(order.LmtPrice.ToString(), false);
                        break;
                    case "LMT":
                        tmpData.BSPrice = "限價";
                        tmpData.OrderPrice = CF.DoubleToStr(order.LmtPrice.ToString(), false);
                        break;
                    default:
                        tmpData.BSPrice = "";
                        tmpData.OrderPrice = CF.DoubleToStr(order.LmtPrice.ToString(), false);
                        break;
                }

                // The entry is stored or replaced under the IB order id. OrderStatusEvent copies
                // it as a template, and error(int, int, string) annotates it.
                dic_order[orderId] = tmpData;

            }
            catch (Exception ex)
            {
                EventAPIAlert?.Invoke(this, new EventArgsAPIAlert(accountNo, "委託回報錯誤:" + ex.Message, false));
            }
        }

        public virtual void openOrderEnd()
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " OpenOrderEnd");
            IB_logfile.Flush();
        }

        /// <summary>
        /// Unlike openOrder, completed orders carry no order id. They are raised to the host at
        /// once and do not touch dic_order.
        /// </summary>
        public virtual void completedOrder(Contract contract, Order order, OrderState orderState)
        {
            CompletedOrderEvent(contract, order, orderState);

            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " CompletedOrder. Symbol: " + contract.Symbol + " OrderType: " + order.OrderType + " Status: " + orderState.Status);
            IB_logfile.Flush();
        }

        private void CompletedOrderEvent(Contract contract, Order order, OrderState orderState)
        {
            string accountNo = string.Empty;
            try
            {
                accountNo = order.Account;

                lock (_axAllAccountList)
                {
                    bool hasFindAPI = false;
                    foreach (var singleAccount in _axAllAccountList.Values)
                    {
                        if (singleAccount.AccountNo == accountNo)
                        {
                            if (singleAccount.IsReceiveReply == false)
                                return;

                            hasFindAPI = true;
                            break;
                        }
                    }
                    if (hasFindAPI == false) return;
                }

                APIReplyData tmpData = new APIReplyData();
                // CompletedTime is split on '-'. The first part becomes OrderDate, and the second
                // part, cut at its first space with colons removed, becomes OrderTime. For a value
                // shaped yyyyMMdd-HH:mm:ss followed by a zone, this gives yyyyMMdd and HHmmss.
                // Without a '-', OrderTime is left unset.
                tmpData.OrderDate = orderState.CompletedTime.Split('-')[0];
                if (orderState.CompletedTime.Split('-').Length > 1)
                {
                    string TmpTime = orderState.CompletedTime.Split('-')[1].Split(' ')[0];
                    tmpData.OrderTime = TmpTime.Replace(":", "");
                }
                tmpData.APIName = ApiName;
                tmpData.AccountNo = accountNo;
                tmpData.BookNo = order.PermId.ToString();

                // Same stage mapping and APISeqNo scheme as OpenOrderEvent, with counts taken from
                // the order, so a completed fill gets the same key that OpenOrderEvent builds for
                // that order.
                switch (orderState.Status)
                {
                    case "PendingSubmit":
                        return;
                    case "PendingCancel":
                        return;
                    case "Cancelled":
                    case "ApiCancelled":
                        tmpData.APISeqNo = order.PermId.ToString() + orderState.Status;
                        tmpData.ReplyType = EnumReplyType.Cancelled;
                        tmpData.ReplyResult = EnumReplyResult.Success;
                        tmpData.OrderCount = CF.DoubleToStr(order.TotalQuantity.ToString(), false);
                        break;
                    case "Filled":
                    case "Filling":
                        tmpData.APISeqNo = order.PermId.ToString() + order.TotalQuantity + orderState.Status;
                        tmpData.ReplyType = EnumReplyType.Filled;
                        tmpData.ReplyResult = EnumReplyResult.Success;
                        tmpData.OrderCount = CF.DoubleToStr(order.FilledQuantity.ToString(), false);
                        break;
                    case "Inactive":
                        tmpData.APISeqNo = order.PermId.ToString() + orderState.Status;
                        tmpData.ReplyType = EnumReplyType.Submitted;
                        tmpData.ReplyResult = EnumReplyResult.Fail;
                        tmpData.OrderCount = CF.DoubleToStr(order.TotalQuantity.ToString(), false);
                        break;
                    case "PreSubmitted":
                    case "Submitted":
                        tmpData.APISeqNo = order.PermId.ToString() + "Submitted";
                        tmpData.ReplyType = EnumReplyType.Submitted;
                        tmpData.ReplyResult = EnumReplyResult.Success;
                        tmpData.OrderCount = CF.DoubleToStr(order.TotalQuantity.ToString(), false);
                        break;
                    default:
                        return;
                }

                string expireDay = contract.LastTradeDateOrContractMonth;
                if (!string.IsNullOrEmpty(expireDay) && expireDay.Length >= 6)
                    expireDay = expireDay.Substring(2, 4);
                switch (contract.SecType)
                {
                    case "STK":
                        tmpData.MarketType = EnumMarketType.GreyMarket;
                        tmpData.SymbolData = string.Format("{0}-{1}", contract.Exchange, contract.Symbol);
                        break;
                    case "OPT":
                        tmpData.MarketType = EnumMarketType.Option;
                        tmpData.SymbolData = string.Format("{0}-{1}{2}{3}_{4}", contract.Exchange, contract.Symbol, contract.Strike, contract.Right, expireDay);
                        break;
                    default:
                        tmpData.MarketType = EnumMarketType.Future;
                        tmpData.SymbolData = string.Format("{0}-{1}_{2}", contract.Exchange, contract.Symbol, expireDay);
                        break;
                }

                switch (order.Action)
                {
                    case "BUY":
                    case "SLONG":
                        tmpData.BuySell = "Buy"; break;
                    case "SELL":
                    case "SSHORT":
                        tmpData.BuySell = "Sell"; break;
                    default:
                        tmpData.BuySell = ""; break;
                }

                switch (order.OpenClose)
                {
                    case "O":
                        tmpData.NewClose = EnumOrderType.New; break;
                    case "C":
                        tmpData.NewClose = EnumOrderType.Close; break;
                    default:
                        tmpData.NewClose = EnumOrderType.Default; break;
                }

                switch (order.Tif)
                {
                    case "DAY":
                        tmpData.FOKIOCROD = EnumOrderCondition.ROD; break;
                    case "GTC":
                        tmpData.FOKIOCROD = EnumOrderCondition.S5; break;
                    case "IOC":
                        tmpData.FOKIOCROD = EnumOrderCondition.IOC; break;
                    case "FOK":
                        tmpData.FOKIOCROD = EnumOrderCondition.FOK; break;
                    default:
                        tmpData.FOKIOCROD = EnumOrderCondition.Default; break;
                }

                switch (order.OrderType)
                {
                    case "MKT":
                        tmpData.BSPrice = "市價";
                        break;
                    case "LMT":
                        tmpData.BSPrice = "限價";
                        break;
                    default:
                        tmpData.BSPrice = "";
                        break;
                }

                // The price is set once, after the switch, from LmtPrice for every order type.
                tmpData.OrderPrice = CF.DoubleToStr(order.LmtPrice.ToString(), false);

                EventAPIReplyData?.Invoke(this, new EventArgsReplyData(tmpData.AccountNo, tmpData));
            }
            catch (Exception ex)
            {
                EventAPIAlert?.Invoke(this, new EventArgsAPIAlert(accountNo, "回報查詢錯誤:" + ex.Message, false));
            }
        }

        public virtual void completedOrdersEnd()
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " CompletedOrdersEnd");
            IB_logfile.Flush();
        }

        public virtual void contractDetails(int reqId, ContractDetails contractDetails)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " ContractDetails. ReqId: " + reqId + " - " + contractDetails.Contract.Symbol + ", " + contractDetails.Contract.SecType + ", ConId: " + contractDetails.Contract.ConId + " @ " + contractDetails.Contract.Exchange);
        }

        public virtual void contractDetailsEnd(int reqId)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " ContractDetailsEnd. " + reqId + "\n");
        }

        public virtual void execDetails(int reqId, Contract contract, Execution execution)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " ExecDetails. " + reqId + " - " + contract.Symbol + ", " + contract.SecType + ", " + contract.Currency + " - " + execution.ExecId + ", " + execution.OrderId + ", " + execution.Shares);
        }

        public virtual void execDetailsEnd(int reqId)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " ExecDetailsEnd. " + reqId + "\n");
        }

        public virtual void commissionReport(CommissionReport commissionReport)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " CommissionReport. " + commissionReport.ExecId + " - " + commissionReport.Commission + " " + commissionReport.Currency + " RPNL " + commissionReport.RealizedPNL);
        }

        public virtual void fundamentalData(int reqId, string data)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " FundamentalData. " + reqId + data + "\n");
            IB_logfile.Flush();
        }

        public virtual void historicalData(int reqId, string date, double open, double high, double low, double close, int volume, int count, double WAP, bool hasGaps)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " HistoricalData. " + reqId + " - Date: " + date + ", Open: " + open + ", High: " + high + ", Low: " + low + ", Close: " + close + ", Volume: " + volume + ", Count: " + count + ", WAP: " + WAP + ", HasGaps: " + hasGaps);
            IB_logfile.Flush();
        }

        public virtual void marketDataType(int reqId, int marketDataType)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " MarketDataType. " + reqId + ", Type: " + marketDataType + "\n");
            IB_logfile.Flush();
        }

        public virtual void updateMktDepth(int tickerId, int position, int operation, int side, double price, int size)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " UpdateMarketDepth. " + tickerId + " - Position: " + position + ", Operation: " + operation + ", Side: " + side + ", Price: " + price + ", Size" + size);
            IB_logfile.Flush();
        }

        public virtual void updateMktDepthL2(int tickerId, int position, string marketMaker, int operation, int side, double price, int size)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " UpdateMarketDepthL2. " + tickerId + " - Position: " + position + ", Operation: " + operation + ", Side: " + side + ", Price: " + price + ", Size" + size);
            IB_logfile.Flush();
        }

        public virtual void updateNewsBulletin(int msgId, int msgType, String message, String origExchange)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " News Bulletins. " + msgId + " - Type: " + msgType + ", Message: " + message + ", Exchange of Origin: " + origExchange + "\n");
            IB_logfile.Flush();
        }

        /// <summary>
        /// Each holding arrives as a separate call and is translated and raised before it is
        /// logged.
        /// </summary>
        public virtual void position(string account, Contract contract, double pos, double avgCost)
        {
            QueryOIReceived(account, contract, pos, avgCost);
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Position. " + account + " - Symbol: " + contract.Symbol + ", SecType: " + contract.SecType + ", Currency: " + contract.Currency + ", Position: " + pos + ", Avg cost: " + avgCost);
            IB_logfile.Flush();
        }

        //處理委託平倉庫存
        private void QueryOIReceived(string account, Contract contract, double pos, double avgCost)
        {
            try
            {
                // Zero positions are skipped, so a closed holding produces no event.
                if (pos == 0)
                    return;

                BalanceOI tmpData = new BalanceOI();
                tmpData.APIName = ApiName;
                tmpData.AccountNo = account;
                // The security type decides SymbolType. STK gives S with empty SymbolData, OPT and
                // FOP give O with strike/right such as 25/C, and FUT gives F. Any other type
                // leaves SymbolType and SymbolData at their defaults.
                switch (contract.SecType)
                {
                    case "STK":
                        {
                            tmpData.SymbolType = EnumAccSymbolType.S;
                            tmpData.SymbolData = "";
                        }
                        break;
                    case "OPT":
                    case "FOP":
                        {
                            tmpData.SymbolType = EnumAccSymbolType.O;
                            tmpData.SymbolData = string.Format("{0}/{1}", contract.Strike, contract.Right);
                        }
                        break;
                    case "FUT":
                        {
                            tmpData.SymbolType = EnumAccSymbolType.F;
                        }
                        break;
                }
                tmpData.SymbolID = contract.Symbol;
                // MonthStr keeps the first six characters of the contract date, the yyyyMM part.
                // An empty or null date gives an empty string.
                tmpData.MonthStr = string.IsNullOrEmpty(contract.LastTradeDateOrContractMonth) ? "" : contract.LastTradeDateOrContractMonth.Substring(0, 6);
                // The sign of pos decides the side, and OICount is built from the signed value, so
                // a short position of two is Sell with pos -2.
                tmpData.BuySell = pos > 0 ? "Buy" : "Sell";
                tmpData.IsBuy = (pos > 0) ? true : false;
                tmpData.OICount = CF.DoubleToStr(pos.ToString(), false);
                // Fields that the position row does not carry are filled with a dash.
                tmpData.DayTradeCount = "-";
                tmpData.AvgPrice = CF.DoubleToStr(avgCost.ToString(), false);
                tmpData.MarketPrice = "-";
                tmpData.ProfitLoss = "-";
                EventAPIQueryOI?.Invoke(this, new EventArgsQueryOI(tmpData, tmpData.AccountNo));
            }
            catch (Exception ex)
            {
                EventAPIAlert?.Invoke(this, new EventArgsAPIAlert(account, "未平倉查詢錯誤:" + ex.Message, false));
            }
        }

        /// <summary>
        /// Only logs. The host gets no separate end-of-list event after the positions.
        /// </summary>
        public virtual void positionEnd()
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " PositionEnd \n");
            IB_logfile.Flush();
        }

        public virtual void realtimeBar(int reqId, long time, double open, double high, double low, double close, long volume, double WAP, int count)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " RealTimeBars. " + reqId + " - Time: " + time + ", Open: " + open + ", High: " + high + ", Low: " + low + ", Close: " + close + ", Volume: " + volume + ", Count: " + count + ", WAP: " + WAP);
            IB_logfile.Flush();
        }

        public virtual void scannerParameters(String xml)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " ScannerParameters. " + xml + "\n");
            IB_logfile.Flush();
        }

        public virtual void scannerData(int reqId, int rank, ContractDetails contractDetails,
            string distance, string benchmark, string projection, String legsStr)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " ScannerData. " + reqId + " - Rank: " + rank + ", Symbol: " + contractDetails.Contract.Symbol + ", SecType: " + contractDetails.Contract.SecType + ", Currency: " + contractDetails.Contract.Currency
                + ", Distance: " + distance + ", Benchmark: " + benchmark + ", Projection: " + projection + ", Legs String: " + legsStr);
            IB_logfile.Flush();
        }

        public virtual void scannerDataEnd(int reqId)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " ScannerDataEnd. " + reqId);
            IB_logfile.Flush();
        }

        public virtual void receiveFA(int faDataType, String faXmlData)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Receing FA: " + faDataType + " - " + faXmlData);
            IB_logfile.Flush();
        }

        public virtual void bondContractDetails(int requestId, ContractDetails contractDetails)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Bond. Symbol " + contractDetails.Contract.Symbol + ", " + contractDetails.Contract?.ToString());
            IB_logfile.Flush();
        }

        public virtual void historicalDataEnd(int reqId, string startDate, string endDate)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Historical data end - " + reqId + " from " + startDate + " to " + endDate);
            IB_logfile.Flush();
        }

        public virtual void verifyMessageAPI(string apiData)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " verifyMessageAPI: " + apiData);
            IB_logfile.Flush();
        }

        public virtual void verifyCompleted(bool isSuccessful, string errorText)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " verifyCompleted. IsSuccessfule: " + isSuccessful + " - Error: " + errorText);
            IB_logfile.Flush();
        }

        public virtual void verifyAndAuthMessageAPI(string apiData, string xyzChallenge)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " verifyAndAuthMessageAPI: " + apiData + " " + xyzChallenge);
            IB_logfile.Flush();
        }

        public virtual void verifyAndAuthCompleted(bool isSuccessful, string errorText)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " verifyAndAuthCompleted. IsSuccessful: " + isSuccessful + " - Error: " + errorText);
            IB_logfile.Flush();
        }

        public virtual void displayGroupList(int reqId, string groups)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " DisplayGroupList. Request: " + reqId + ", Groups" + groups);
            IB_logfile.Flush();
        }

        public virtual void displayGroupUpdated(int reqId, string contractInfo)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " displayGroupUpdated. Request: " + reqId + ", ContractInfo: " + contractInfo);
            IB_logfile.Flush();
        }

        public virtual void positionMulti(int reqId, string account, string modelCode, Contract contract, double pos, double avgCost)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Position Multi. Request: " + reqId + ", Account: " + account + ", ModelCode: " + modelCode + ", Symbol: " + contract.Symbol + ", SecType: " + contract.SecType + ", Currency: " + contract.Currency
                          + ", Position: " + pos + ", Avg cost: " + avgCost + "\n");
            IB_logfile.Flush();
        }

        public virtual void positionMultiEnd(int reqId)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Position Multi End. Request: " + reqId + "\n");
            IB_logfile.Flush();
        }

        public virtual void accountUpdateMulti(int reqId, string account, string modelCode, string key, string value, string currency)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Account Update Multi. Request: " + reqId + ", Account: " + account + ", ModelCode: " + modelCode + ", Key: " + key + ", Value: " + value + ", Currency: " + currency + "\n");
            IB_logfile.Flush();
        }

        public virtual void accountUpdateMultiEnd(int reqId)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Account Update Multi End. Request: " + reqId + "\n");
            IB_logfile.Flush();
        }

        public void securityDefinitionOptionParameter(int reqId, string exchange, int underlyingConId, string tradingClass, string multiplier, HashSet<string> expirations, HashSet<double> strikes)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Security Definition Option Parameter. Reqest: {0}, Exchange: {1}, Undrelying contract id: {2}, Trading class: {3}, Multiplier: {4}, Expirations: {5}, Strikes: {6}",
                reqId, exchange, underlyingConId, tradingClass, multiplier, string.Join(", ", expirations), string.Join(", ", strikes));
            IB_logfile.Flush();
        }

        public void securityDefinitionOptionParameterEnd(int reqId)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Security Definition Option Parameter End. Request: " + reqId + "\n");
            IB_logfile.Flush();
        }

        /// <summary>
        /// Left empty. The connection is treated as established only when managedAccounts arrives.
        /// </summary>
        public void connectAck()
        {
        }

        /// <summary>
        /// Writes a header line, then one line per tier.
        /// </summary>
        public void softDollarTiers(int reqId, SoftDollarTier[] tiers)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " Soft Dollar Tiers:");
            IB_logfile.Flush();
            foreach (SoftDollarTier tier in tiers)
            {
                IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " " + tier.DisplayName);
                IB_logfile.Flush();
            }
        }

        /// <summary>
        /// These newer EWrapper overloads also only log the callback name.
        /// </summary>
        public virtual void tickPrice(int tickerId, int field, double price, TickAttrib attribs)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " tickPrice");
            IB_logfile.Flush();
        }

        public virtual void tickOptionComputation(int tickerId, int field, int tickAttrib, double impliedVolatility, double delta,
      double optPrice, double pvDividend, double gamma, double vega, double theta, double undPrice)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " tickOptionComputation");
            IB_logfile.Flush();
        }

        public virtual void historicalData(int reqId, Bar bar)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " historicalData");
            IB_logfile.Flush();
        }

        public virtual void updateMktDepthL2(int tickerId, int position, string marketMaker, int operation, int side, double price, int size, bool isSmartDepth)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " updateMktDepthL2");
            IB_logfile.Flush();
        }

        public virtual void familyCodes(FamilyCode[] familyCodes)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " familyCodes");
            IB_logfile.Flush();
        }

        public virtual void symbolSamples(int reqId, ContractDescription[] contractDescriptions)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " symbolSamples");
            IB_logfile.Flush();
        }

        public virtual void mktDepthExchanges(DepthMktDataDescription[] descriptions)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " mktDepthExchanges");
            IB_logfile.Flush();
        }

        public virtual void tickNews(int tickerId, long timeStamp, string providerCode, string articleId, string headline, string extraData)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " tickNews");
            IB_logfile.Flush();
        }

        public virtual void smartComponents(int reqId, Dictionary<int, KeyValuePair<string, char>> theMap)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " smartComponents");
            IB_logfile.Flush();
        }

        public virtual void tickReqParams(int tickerId, double minTick, string bboExchange, int snapshotPermissions)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " tickReqParams");
            IB_logfile.Flush();
        }

        public virtual void newsProviders(NewsProvider[] newsProviders)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " newsProviders");
            IB_logfile.Flush();
        }

        public virtual void newsArticle(int requestId, int articleType, string articleText)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " newsArticle");
            IB_logfile.Flush();
        }

        public virtual void historicalNews(int requestId, string time, string providerCode, string articleId, string headline)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " historicalNews");
            IB_logfile.Flush();
        }

        public virtual void historicalNewsEnd(int requestId, bool hasMore)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " historicalNewsEnd");
            IB_logfile.Flush();
        }

        public virtual void headTimestamp(int reqId, string headTimestamp)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " headTimestamp");
            IB_logfile.Flush();
        }

        public virtual void histogramData(int reqId, HistogramEntry[] data)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " histogramData");
            IB_logfile.Flush();
        }

        public virtual void historicalDataUpdate(int reqId, Bar bar)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " historicalDataUpdate");
            IB_logfile.Flush();
        }

        public virtual void rerouteMktDataReq(int reqId, int conId, string exchange)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " rerouteMktDataReq");
            IB_logfile.Flush();
        }

        public virtual void rerouteMktDepthReq(int reqId, int conId, string exchange)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " rerouteMktDepthReq");
            IB_logfile.Flush();
        }

        public virtual void marketRule(int marketRuleId, PriceIncrement[] priceIncrements)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " marketRule");
            IB_logfile.Flush();
        }

        public virtual void pnl(int reqId, double dailyPnL, double unrealizedPnL, double realizedPnL)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " pnl");
            IB_logfile.Flush();
        }

        public virtual void pnlSingle(int reqId, int pos, double dailyPnL, double realizedPnL, double value, double unrealizedPnL)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " pnlSingle");
            IB_logfile.Flush();
        }

        public virtual void historicalTicks(int reqId, HistoricalTick[] ticks, bool done)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " historicalTicks");
            IB_logfile.Flush();
        }

        public virtual void historicalTicksBidAsk(int reqId, HistoricalTickBidAsk[] ticks, bool done)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " historicalTicksBidAsk");
            IB_logfile.Flush();
        }

        public virtual void historicalTicksLast(int reqId, HistoricalTickLast[] ticks, bool done)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " historicalTicksLast");
            IB_logfile.Flush();
        }

        public virtual void tickByTickAllLast(int reqId, int tickType, long time, double price, int size, TickAttribLast tickAttribLast, string exchange, string specialConditions)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " tickByTickAllLast");
            IB_logfile.Flush();
        }

        public virtual void tickByTickBidAsk(int reqId, long time, double bidPrice, double askPrice, int bidSize, int askSize, TickAttribBidAsk tickAttribBidAsk)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " tickByTickBidAsk");
            IB_logfile.Flush();
        }

        public virtual void tickByTickMidPoint(int reqId, long time, double midPoint)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " tickByTickMidPoint");
            IB_logfile.Flush();
        }

        public virtual void orderBound(long orderId, int apiClientId, int apiOrderId)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " orderBound");
            IB_logfile.Flush();
        }

        public virtual void replaceFAEnd(int reqId, string text)
        {
            IB_logfile.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " replaceFAEnd");
            IB_logfile.Flush();
        }



        #endregion

        #region  ─────── IB  下單大師 API 介面函式規格 ───────
        /// <summary>
        /// For domestic futures and options, OrderFuture and OrderOption return false. The cancel,
        /// change-price and spread members here return true without sending anything to IB.
        /// </summary>
        public bool OrderFuture(long orderID, string companyID, string accountNo, string userID, string symID, DateTime orderMonth, int orderPosition, bool isMarket, double orderPrice, EnumOrderType orderType, EnumOrderCondition orderCondition, bool isDayTrade, string signID, out string errMsg)
        {
            errMsg = "";
            return false;
        }

        public bool CancelFuture(long oriOrderID, string companyID, string accountNo, string oriOrderNo, int cancelQty, string symID, out string errMsg)
        {
            errMsg = "";
            return true;
        }

        public bool ChangePriceFuture(long oriOrderID, string companyID, string accountNo, string oriOrderNo, double orderPriceNew, EnumOrderCondition orderCondition, string symID, out string errMsg)
        {
            errMsg = "";
            return true;
        }

        public bool OrderOption(long orderID, string companyID, string accountNo, string userID, string symID, DateTime orderMonth, double optionPrice, bool isCall, int orderPosition, bool isMarket, double orderPrice, EnumOrderType orderType, EnumOrderCondition orderCondition, out string errMsg)
        {
            errMsg = "";
            return false;
        }

        public bool OrderOption2(long orderID, string companyID, string accountNo, string userID, string symID, DateTime orderMonth1, double optionPrice1, bool isCall1, bool isBuy1, DateTime orderMonth2, double optionPrice2, bool isCall2, bool isBuy2, int orderPosition, bool isMarket, double orderPrice, EnumOrderType orderType, EnumOrderCondition orderCondition, out string errMsg)
        {
            errMsg = "";
            return true;
        }

        public bool CancelOption(long oriOrderID, string companyID, string accountNo, string oriOrderNo, int cancelQty, string symID, out string errMsg)
        {
            errMsg = "";
            return true;
        }

        public bool ChangePriceOption(long oriOrderID, string companyID, string accountNo, string oriOrderNo, double orderPriceNew, EnumOrderCondition orderCondition, string symID, out string errMsg)
        {
            errMsg = "";
            return true;
        }

        /// <summary>
        /// These query members return true without sending a request. Positions and account data go
        /// through QueryOI and QueryMoney instead.
        /// </summary>
        public bool QueryOrderFutOpt(string companyID, string accountNo, string userID, EnumFutOpt enumFutOpt, EnumOrderQueryType orderQueryType, bool isQryCache)
        {
            return true;
        }

        public bool QueryMatchFutOpt(string companyID, string accountNo, string userID, bool isQryCache)
        {
            return true;
        }

        public bool QueryOIFutOpt(string companyID, string accountNo, string userID, string symID, bool isQryCache)
        {
            return true;
        }

        public bool QueryMoneyFutOpt(string companyID, string accountNo, string userID, EnumCurrency qryCurrency)
        {
            return true;
        }

        /// <summary>
        /// Places a stock order on the connection found by host and port. A symID of the form
        /// EXCH_XYZ is split into exchange EXCH and symbol XYZ; without an underscore the exchange
        /// is SMART. A true result only means placeOrder was called. Acceptance or rejection comes
        /// back later through openOrder, orderStatus or error.
        /// </summary>
        public bool OrderStock(long orderID, string companyID, string accountNo, string userID, string symID, int orderPosition, bool isMarket, double orderPrice, int t1DayPosition, EnumStockType stockType, EnumOrderCondition orderCondition, bool isMarketStock, out string errMsg)
        {
            bool ReturnBool = false;
            errMsg = "";

            string exchangeID = "SMART";
            string symbolID = symID;
            if (symID.Contains("_"))
            {
                string[] tmpSymID = symID.Split('_');
                exchangeID = tmpSymID[0];
                symbolID = tmpSymID[1];
            }

            try
            {
                AxAPI API = null;
                // The connection is found by the trimmed companyID and userID, the same host+port
                // key that AddOrderNo builds.
                if (_axAllAccountList.ContainsKey(companyID.Trim() + userID.Trim()))
                {
                    API = _axAllAccountList[companyID.Trim() + userID.Trim()];

                    Contract tmpContract = new Contract();
                    tmpContract.Symbol = symbolID;
                    tmpContract.SecType = "STK";
                    tmpContract.Exchange = exchangeID;

                    Order tmpOrder = new Order();
                    // If the connection has no family document, the order is routed to the given
                    // account. Otherwise it carries the document as its FA profile and the account
                    // number is not set.
                    if (API.FamilyDocument.Trim().CompareTo(string.Empty) == 0)
                    {
                        tmpOrder.Account = accountNo.Trim();
                    }
                    else
                    {
                        tmpOrder.FaProfile = API.FamilyDocument;
                    }
                    // The sign of orderPosition gives the side and its absolute value gives the
                    // size: -300 becomes SELL 300 and 5 becomes BUY 5.
                    tmpOrder.Action = orderPosition > 0 ? "BUY" : "SELL";
                    tmpOrder.TotalQuantity = Math.Abs(orderPosition);
                    // Stock orders are always DAY. orderCondition, t1DayPosition, stockType and
                    // isMarketStock do not affect the order.
                    tmpOrder.Tif = "DAY";

                    if (isMarket)
                    {
                        tmpOrder.OrderType = "MKT";
                    }
                    else
                    {
                        tmpOrder.OrderType = "LMT";
                        tmpOrder.LmtPrice = orderPrice;
                    }

                    // Locking on the connection object keeps placeOrder calls on one socket from
                    // interleaving. The id comes from the shared sequence and is not recorded in
                    // dic_order here, so replies are matched only once openOrder reports the
                    // order.
                    lock (API)
                    {
                        API.ClientSocket.placeOrder(Interlocked.Increment(ref nextOrderId) - 1, tmpContract, tmpOrder);
                    }

                    ReturnBool = true;
                }
                else
                {
                    // Reached when no connection matches the host and port. The failure is both
                    // returned in errMsg and raised as EventAPIOrderFail.
                    errMsg = "無此IP與Port連線資料，請關閉下單大師後重新開啟連線";
                    if (errMsg != "" && EventAPIOrderFail != null)
                        EventAPIOrderFail(this, new EventArgsAPIOrderFail(accountNo, "下單錯誤", errMsg));
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as a socket error during placeOrder, are reported the same way,
                // and the result stays false.
                errMsg = ex.Message;
                if (errMsg != "" && EventAPIOrderFail != null)
                    EventAPIOrderFail(this, new EventArgsAPIOrderFail(accountNo, "下單錯誤", errMsg));
            }
            return ReturnBool;
        }

        public bool CancelStock(long oriOrderID, string companyID, string accountNo, string oriOrderNo, int cancelQty, string symID, out string errMsg)
        {
            errMsg = "";
            return true;
        }

        public bool ChangePriceStock(long oriOrderID, string companyID, string accountNo, string oriOrderNo, double orderPriceNew, string symID, out string errMsg)
        {
            errMsg = "";
            return true;
        }

        public bool QueryOrderStock(string companyID, string accountNo, string userID, bool isQryCache)
        {
            return true;
        }

        public bool QueryMatchStock(string companyID, string accountNo, string userID, bool isQryCache)
        {
            return true;
        }

        public bool QueryOIStock(string companyID, string accountNo, string userID, string symID, bool isQryCache)
        {
            return true;
        }

        public bool QueryMoneyStock(string companyID, string accountNo, string userID)
        {
            return true;
        }

        /// <summary>
        /// Places an overseas futures order. Unlike OrderStock, an underscore in symID separates
        /// symbol and multiplier: DAX_25 becomes Symbol DAX with Multiplier 25. The exchange comes
        /// from exchangeID, and the contract month is orderMonth formatted yyyyMM.
        /// </summary>
        public bool OrderExFuture(long orderID, string companyID, string accountNo, string userID, string exchangeID, string symID, DateTime orderMonth, int orderPosition, bool isMarket, double orderPrice, EnumOrderType orderType, EnumOrderCondition orderCondition, bool isDayTrade, out string errMsg)
        {
            bool ReturnBool = false;
            errMsg = "";
            try
            {
                AxAPI API = null;
                if (_axAllAccountList.ContainsKey(companyID.Trim() + userID.Trim()))
                {
                    API = _axAllAccountList[companyID.Trim() + userID.Trim()];

                    string symbolID = symID;
                    string multiplier = "";
                    if (symID.Contains("_"))
                    {
                        string[] tmpSymID = symID.Split('_');
                        symbolID = tmpSymID[0];
                        multiplier = tmpSymID[1];
                    }

                    Contract tmpContract = new Contract();
                    tmpContract.Symbol = symbolID;
                    tmpContract.SecType = "FUT";
                    tmpContract.Exchange = exchangeID;
                    tmpContract.LastTradeDateOrContractMonth = orderMonth.ToString("yyyyMM");
                    if (multiplier != string.Empty)
                    {
                        tmpContract.Multiplier = multiplier;
                    }
                    // The symbol VIX also needs TradingClass VX, matching the VX entry in the
                    // symbol table.
                    if (symbolID == "VIX")
                    {
                        tmpContract.TradingClass = "VX";
                    }

                    Order tmpOrder = new Order();
                    if (API.FamilyDocument.Trim().CompareTo(string.Empty) == 0)
                    {
                        tmpOrder.Account = accountNo.Trim();
                    }
                    else
                    {
                        tmpOrder.FaProfile = API.FamilyDocument;
                    }
                    // Only HKFE orders are allowed outside regular trading hours; other exchanges
                    // keep the library default.
                    if (string.Compare(exchangeID, "HKFE") == 0)//盤後
                        tmpOrder.OutsideRth = true;
                    tmpOrder.Action = orderPosition > 0 ? "BUY" : "SELL";
                    tmpOrder.TotalQuantity = Math.Abs(orderPosition);

                    // Market orders take their time in force from orderCondition: FOK and S3 give
                    // FOK, IOC gives IOC, S5 gives GTC, and ROD or anything unlisted gives DAY.
                    // Limit orders are always DAY, whatever orderCondition says. orderType and
                    // isDayTrade are not used, so OpenClose is never set.
                    if (isMarket)
                    {
                        tmpOrder.OrderType = "MKT";
                        switch (orderCondition)
                        {
                            case EnumOrderCondition.FOK:
                            case EnumOrderCondition.S3:
                                tmpOrder.Tif = "FOK"; break;
                            case EnumOrderCondition.IOC:
                                tmpOrder.Tif = "IOC"; break;
                            case EnumOrderCondition.ROD:
                                tmpOrder.Tif = "DAY"; break;
                            case EnumOrderCondition.S5:
                                tmpOrder.Tif = "GTC"; break;
                            default:
                                tmpOrder.Tif = "DAY"; break;
                        }
                    }
                    else
                    {
                        tmpOrder.OrderType = "LMT";
                        tmpOrder.LmtPrice = orderPrice;
                        tmpOrder.Tif = "DAY";  //ROD
                    }

                    // Same locking and id rule as in OrderStock.
                    lock (API)
                    {
                        API.ClientSocket.placeOrder(Interlocked.Increment(ref nextOrderId) - 1, tmpContract, tmpOrder);
                    }

                    ReturnBool = true;
                }
                else
                {
                    errMsg = "無此IP與Port連線資料，請關閉下單大師後重新開啟連線";
                    if (errMsg != "" && EventAPIOrderFail != null)
                        EventAPIOrderFail(this, new EventArgsAPIOrderFail(accountNo, "下單錯誤", errMsg));
                }
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                if (errMsg != "" && EventAPIOrderFail != null)
                    EventAPIOrderFail(this, new EventArgsAPIOrderFail(accountNo, "下單錯誤", errMsg));
            }
            return ReturnBool;
        }

        public void SpecialFunction(string companyID, string accountNo, string userID, string loginPW)
        {
        }
        #endregion

        /// <summary>
        /// Disposes designer components and closes the log file only when called with disposing
        /// true, so finalization leaves the log alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                IB_logfile.Close();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout only: a small empty form that hosts the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(180, 76);
            this.Name = "FormAPI";
            this.Text = "FormAPI";
            this.ResumeLayout(false);
        }
    }

}
