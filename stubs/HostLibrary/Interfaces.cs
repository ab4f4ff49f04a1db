// Replacement of the host trading program's class library (that program can't be had here):
// the interfaces through which the host calls an order plug-in, with the members the example host calls.
using System;
using System.Collections.Generic;

namespace OrderMaster.ClassLib
{
    public interface IOrderAPIComponent
    {
        string ApiName { get; }
        Dictionary<string, SymData> DicSymData { get; }
        bool IsConnectReply { get; }

        event EventHandler<EventArgsResetLogin> EventAPIResetLogin;
        event EventHandler<EventArgsAPIAlert> EventAPIAlert;
        event EventHandler<EventArgsAPIError> EventAPIError;
        event EventHandler<EventArgsAPIOrderFail> EventAPIOrderFail;
        event EventHandler<EventArgsQueryOI> EventAPIQueryOI;
        event EventHandler<EventArgsQueryMoney> EventAPIQueryMoney;

        bool InitAPIOrder();
        bool AddOrderNo(string companyID, string accountNo, string userID, string loginPW, string ekeyPath, string ekeyPW, bool isSpecialOption, bool isSpecialOption2, bool isTradeOSFuture, out string errMsg);
        void SetOrderNoSetting(OrderNoSetting orderNoSetting);
        bool Login(string companyID, string accountNo, string userID, string loginPW, out string errMsg);
        bool Logout(bool isDispose);
        bool OrderStock(long orderID, string companyID, string accountNo, string userID, string symID, int orderPosition, bool isMarket, double orderPrice, int t1DayPosition, EnumStockType stockType, EnumOrderCondition orderCondition, bool isMarketStock, out string errMsg);
        bool OrderExFuture(long orderID, string companyID, string accountNo, string userID, string exchangeID, string symID, DateTime orderMonth, int orderPosition, bool isMarket, double orderPrice, EnumOrderType orderType, EnumOrderCondition orderCondition, bool isDayTrade, out string errMsg);
        bool QueryOI(string userID, string companyID, string accountNo, EnumAccSymbolType symbolType, out string errMsg);
        bool QueryMoney(string userID, string companyID, string accountNo, EnumAccSymbolType symbolType, out string errMsg);
    }

    public interface IOrderAPI40
    {
        event EventHandler<EventArgsReplyData> EventAPIReplyData;

        bool ConnectReply(EnumAccSymbolType symbolType, out string errMsg);
        bool CloseReply(out string errMsg);
    }
}
