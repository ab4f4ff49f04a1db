// Replacement of the host trading program's class library: the data that the plug-in hands to the host.
namespace OrderMaster.ClassLib
{
    public class SymData
    {
        public SymData(string omSymID, string symText, double jumpPrice, string exchangeID, string symID, EnumAccSymbolType symbolType, decimal unit)
        {
            ExchangeID = exchangeID;
            SymID = symID;
        }

        public string ExchangeID { get; }
        public string SymID { get; }
    }

    public class OrderNoSetting
    {
        public string AccountNo { get; set; }
        public bool IsReceiveReply { get; set; }
    }

    public class APIReplyData
    {
        public string APIName { get; set; }
        public string AccountNo { get; set; }
        public string OrderDate { get; set; }
        public string OrderTime { get; set; }
        public string BookNo { get; set; }
        public string APISeqNo { get; set; }
        public EnumReplyType ReplyType { get; set; }
        public EnumReplyResult ReplyResult { get; set; }
        public EnumMarketType MarketType { get; set; }
        public string SymbolData { get; set; }
        public string BuySell { get; set; }
        public EnumOrderType NewClose { get; set; }
        public EnumOrderCondition FOKIOCROD { get; set; }
        public string BSPrice { get; set; }
        public string OrderPrice { get; set; }
        public string OrderCount { get; set; }
        public string Message { get; set; }
    }

    public class AccountMoney
    {
        public string APIName { get; set; }
        public string AccountNo { get; set; }
        public EnumAccSymbolType AccountType { get; set; }
        public string Currency { get; set; }
        public string AllEquity { get; set; }
        public string TodayMoney { get; set; }
        public string PrevDayMoney { get; set; }
        public string OriMargin { get; set; }
        public string MantMargin { get; set; }
        public string FreeMargin { get; set; }
    }

    public class BalanceOI
    {
        public string APIName { get; set; }
        public string AccountNo { get; set; }
        public EnumAccSymbolType SymbolType { get; set; }
        public string SymbolID { get; set; }
        public string SymbolData { get; set; }
        public string MonthStr { get; set; }
        public string BuySell { get; set; }
        public bool IsBuy { get; set; }
        public string OICount { get; set; }
        public string DayTradeCount { get; set; }
        public string AvgPrice { get; set; }
        public string MarketPrice { get; set; }
        public string ProfitLoss { get; set; }
    }
}
