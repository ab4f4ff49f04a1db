// Replacement of the IB client library: types that appear only in callbacks that this replacement
// never calls, with the members those callbacks read.
namespace IBApi
{
    public class ContractDetails
    {
        public Contract Contract { get; set; }
    }

    public class DeltaNeutralContract
    {
        public int ConId { get; set; }
        public double Delta { get; set; }
        public double Price { get; set; }
    }

    public class Execution
    {
        public string ExecId { get; set; }
        public int OrderId { get; set; }
        public double Shares { get; set; }
    }

    public class CommissionReport
    {
        public string ExecId { get; set; }
        public double Commission { get; set; }
        public string Currency { get; set; }
        public double RealizedPNL { get; set; }
    }

    public class SoftDollarTier
    {
        public string DisplayName { get; set; }
    }

    public class TickAttrib
    {
    }

    public class TickAttribLast
    {
    }

    public class TickAttribBidAsk
    {
    }

    /// <summary>
    /// Empty here; IB's Bar holds Time, Open, High, Low, Close, Volume and more.
    /// </summary>
    public class Bar
    {
    }

    public class FamilyCode
    {
    }

    public class ContractDescription
    {
    }

    public class DepthMktDataDescription
    {
    }

    public class NewsProvider
    {
    }

    public class HistogramEntry
    {
    }

    public class PriceIncrement
    {
    }

    public class HistoricalTick
    {
    }

    public class HistoricalTickBidAsk
    {
    }

    public class HistoricalTickLast
    {
    }
}
