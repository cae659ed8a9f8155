/*
 * Data records for a stock count. ItemCount holds the header details of one count (mode, stores,
 * customer, seller, project, flags, statuses) and its list of ItemCountRow lines, each tying a
 * CheckPointItem to counted and expected quantities. Both constructors fill most string fields
 * with empty text and stamp their time as DateTime ticks. Both types compare equal by guid alone.
 */
using System;
using System.Collections.Generic;
using CheckPoint;

namespace Utilities
{
    /// <summary>
    /// Because this type implements IEquatable&lt;T&gt;, List&lt;ItemCountRow&gt;.Contains, IndexOf
    /// and Remove match rows by guid.
    /// </summary>
    public class ItemCountRow : IEquatable<ItemCountRow>
    {
        public string guid;
        public CheckPointItem item;
        public int itemCount;
        public float floatItemCount;
        public int expectedCount;
        public bool hasBeenCounted;
        public string deliveryDate;
        public string countedBy;
        public string timestamp;
        public string reasoncode, reason, reasoncodetype;
        public string costprice;

        public ItemCountRow()
        {
            // The default delivery date is the day after construction, written as eight digits in
            // year-month-day order. The timestamp is the local time in ticks (100-nanosecond
            // units), written as a decimal string.
            DateTime t = DateTime.Now;
            t = t.AddDays(1);
            deliveryDate = t.ToString("yyyyMMdd");
            countedBy = "";
            t = DateTime.Now;
            timestamp = t.Ticks.ToString();
            reasoncode = "";
            reason = "";
            reasoncodetype = "";
            costprice = "";
        }

        public bool Equals(ItemCountRow otherRow)
        {
            if (otherRow == null)
            {
                return false;
            }
            // The constructor never sets guid, so two rows whose guid was never assigned are both
            // null and compare equal.
            return this.guid == otherRow.guid;
        }
    }

    /// <summary>
    /// Compares by guid like ItemCountRow. ItemCountStore files saved counts under this guid, so
    /// two counts with the same guid replace each other there.
    /// </summary>
    public class ItemCount : IEquatable<ItemCount>
    {
        public CountMode countMode;
        public List<ItemCountRow> items;
        public string reference;
        public string timeCreated;
        public string createdBy;
        public string guid;
        public string sendingStore;
        public string sendingStoreId;
        public string targetStore;
        public string targetStoreId;
        public string description;
        public string customerNumber;
        public string customerName;
        public string customerAddress;
        public string customerPost;
        public string sellerNumber;
        public string sellerName;
        public string projectNumber;
        public string projectName;
        public bool projectRequired;
        public bool transferFromMainStore;
        public bool countBlind;
        public int transferStatus;
        public int transferRequestStatus;
        public string deliveryDate;

        /// <summary>
        /// Every string field starts as "" rather than null. The default delivery date is two days
        /// ahead, one day later than a row's default.
        /// </summary>
        public ItemCount()
        {
            countMode = CountMode.NotDefined;
            items = new List<ItemCountRow>();
            reference = "";
            DateTime t = DateTime.Now;
            timeCreated = t.Ticks.ToString();
            createdBy = "";
            guid = "";
            sendingStore = "";
            sendingStoreId = "";
            targetStore = "";
            targetStoreId = "";
            description = "";
            customerNumber = "";
            customerName = "";
            customerAddress = "";
            customerPost = "";
            sellerNumber = "";
            sellerName = "";
            projectNumber = "";
            projectName = "";
            t = DateTime.Now;
            t = t.AddDays(2);
            deliveryDate = t.ToString("yyyyMMdd");
        }
        public bool Equals(ItemCount otherCount)
        {
            if (otherCount == null)
            {
                return false;
            }
            // A new count has guid "", so two fresh counts compare equal until each is given its
            // own guid.
            return this.guid == otherCount.guid;
        }
    }
}
