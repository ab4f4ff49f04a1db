// Replacement of the host trading program's class library: what the plug-in's events carry.
using System;

namespace OrderMaster.ClassLib
{
    public class EventArgsResetLogin : EventArgs
    {
        public EventArgsResetLogin(string apiName, bool isLogin)
        {
            ApiName = apiName;
            IsLogin = isLogin;
        }

        public string ApiName { get; }
        public bool IsLogin { get; }
    }

    public class EventArgsAPIAlert : EventArgs
    {
        public EventArgsAPIAlert(string accountNo, string message, bool isShow)
        {
            AccountNo = accountNo;
            Message = message;
            IsShow = isShow;
        }

        public string AccountNo { get; }
        public string Message { get; }
        public bool IsShow { get; }
    }

    public class EventArgsAPIError : EventArgs
    {
        public EventArgsAPIError(string accountNo, string message, bool isShow)
        {
            AccountNo = accountNo;
            Message = message;
            IsShow = isShow;
        }

        public string AccountNo { get; }
        public string Message { get; }
        public bool IsShow { get; }
    }

    public class EventArgsAPIOrderFail : EventArgs
    {
        public EventArgsAPIOrderFail(string accountNo, string title, string message)
        {
            AccountNo = accountNo;
            Title = title;
            Message = message;
        }

        public string AccountNo { get; }
        public string Title { get; }
        public string Message { get; }
    }

    public class EventArgsReplyData : EventArgs
    {
        public EventArgsReplyData(string accountNo, APIReplyData replyData)
        {
            AccountNo = accountNo;
            ReplyData = replyData;
        }

        public string AccountNo { get; }
        public APIReplyData ReplyData { get; }
    }

    public class EventArgsQueryOI : EventArgs
    {
        public EventArgsQueryOI(BalanceOI balanceOI, string accountNo)
        {
            BalanceOI = balanceOI;
            AccountNo = accountNo;
        }

        public BalanceOI BalanceOI { get; }
        public string AccountNo { get; }
    }

    public class EventArgsQueryMoney : EventArgs
    {
        public EventArgsQueryMoney(string apiID, string accountNo, EnumAccSymbolType accountType, AccountMoney accountMoney)
        {
            ApiID = apiID;
            AccountNo = accountNo;
            AccountType = accountType;
            AccountMoney = accountMoney;
        }

        public string ApiID { get; }
        public string AccountNo { get; }
        public EnumAccSymbolType AccountType { get; }
        public AccountMoney AccountMoney { get; }
    }

    public class EventArgsVerify : EventArgs
    {
    }

    public class EventArgsOrderReport : EventArgs
    {
    }

    public class EventArgsMatchReport : EventArgs
    {
    }

    public class EventArgsQueryOrder : EventArgs
    {
    }

    public class EventArgsQueryMatch : EventArgs
    {
    }

    public class EventArgsGetAccount : EventArgs
    {
    }

    public class EventArgsOrderData : EventArgs
    {
    }
}
