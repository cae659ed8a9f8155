/*
 * Lists the kinds of count and stock workflow; members are numbered from 0 upward in declared
 * order, so NotDefined is 14.
 */
namespace Utilities
{
    public enum CountMode { InventoryCount, GoodsReceived, Ordering, Return, StoreTransfer, Campaigns, CustomerOrders, StockAdjustments, FullCount, GoodsReceivedFromOrder,
    SupportedCount, IncomingStoreTransfer,RequestForTransfer, AcceptTransfers, NotDefined}
}
