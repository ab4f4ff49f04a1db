// Replacement of the IB client library (not to be had here): the members that the plug-in sets or reads.
namespace IBApi
{
    public class Contract
    {
        public int ConId { get; set; }
        public string Symbol { get; set; }
        public string SecType { get; set; }
        public string LastTradeDateOrContractMonth { get; set; }
        public double Strike { get; set; }
        public string Right { get; set; }
        public string Multiplier { get; set; }
        public string Exchange { get; set; }
        public string Currency { get; set; }
        public string TradingClass { get; set; }
    }

    public class Order
    {
        public int PermId { get; set; }
        public string Action { get; set; }
        public double TotalQuantity { get; set; }
        public string OrderType { get; set; }
        /// <summary>
        /// Starts at 0 here; IB's Order sets it to double.MaxValue, its mark for an unset price.
        /// </summary>
        public double LmtPrice { get; set; }
        public string Tif { get; set; }
        public bool OutsideRth { get; set; }
        public string OpenClose { get; set; }
        public string Account { get; set; }
        public string FaProfile { get; set; }
        public double FilledQuantity { get; set; }
    }

    public class OrderState
    {
        public string Status { get; set; }
        public string CompletedTime { get; set; }
    }

    public static class AccountSummaryTags
    {
        public static string GetAllTags()
        {
            // Six tags here; IB's GetAllTags returns every account summary tag.
            return "NetLiquidation,EquityWithLoanValue,PreviousEquityWithLoanValue,InitMarginReq,MaintMarginReq,AvailableFunds";
        }
    }
}
