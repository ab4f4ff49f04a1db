// Replacement of the host trading program's class library: the enums that the plug-in uses.
namespace OrderMaster.ClassLib
{
    public enum EnumAccSymbolType
    {
        F,
        O,
        S
    }

    public enum EnumLoginType
    {
        Always
    }

    public enum EnumReplyType
    {
        Submitted,
        Filled,
        Cancelled
    }

    public enum EnumReplyResult
    {
        Success,
        Fail
    }

    public enum EnumMarketType
    {
        Future,
        Option,
        GreyMarket
    }

    public enum EnumOrderType
    {
        Default,
        New,
        Close
    }

    public enum EnumOrderCondition
    {
        Default,
        ROD,
        IOC,
        FOK,
        S3,
        S5
    }

    public enum EnumFutOpt
    {
    }

    public enum EnumOrderQueryType
    {
    }

    public enum EnumCurrency
    {
    }

    public enum EnumStockType
    {
    }
}
