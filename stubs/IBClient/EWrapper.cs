// Replacement of the IB client library: the callbacks through which this replacement answers.
using System;

namespace IBApi
{
    /// <summary>
    /// A subset: IB's EWrapper also declares tick, execution, contract-detail and many other
    /// callbacks.
    /// </summary>
    public interface EWrapper
    {
        void nextValidId(int orderId);
        void managedAccounts(string accountsList);
        void error(int id, int errorCode, string errorMsg);
        void error(Exception e);
        void connectionClosed();
        void orderStatus(int orderId, string status, double filled, double remaining, double avgFillPrice, int permId, int parentId, double lastFillPrice, int clientId, string whyHeld, double mktCapPrice);
        void openOrder(int orderId, Contract contract, Order order, OrderState orderState);
        void openOrderEnd();
        void completedOrder(Contract contract, Order order, OrderState orderState);
        void completedOrdersEnd();
        void position(string account, Contract contract, double pos, double avgCost);
        void positionEnd();
        void accountSummary(int reqId, string account, string tag, string value, string currency);
        void accountSummaryEnd(int reqId);
    }
}
