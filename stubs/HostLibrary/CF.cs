// Replacement of the host trading program's class library: its number formatting.
using System.Globalization;

namespace OrderMaster.ClassLib
{
    public static class CF
    {
        /// <summary>
        /// The number without needless trailing zeros; with thousands separators when asked.
        /// </summary>
        public static string DoubleToStr(string value, bool isThousands)
        {
            return double.Parse(value).ToString(isThousands ? "#,0.##########" : "0.##########");
        }

        /// <summary>
        /// A money amount, as given by TWS, with thousands separators and two decimals.
        /// </summary>
        public static string DoubleToDolllarStr(string value)
        {
            return double.Parse(value, CultureInfo.InvariantCulture).ToString("#,0.00");
        }
    }
}
