/*
 * Defines property bags with snake_case members for a purchase order and its shop, stock location
 * and supplier, plus ListPurchaseOrder, a summary class that raises change notifications.
 * PurchaseOrderWithProducts is where data flows from. makePurchaseOrder copies it into a
 * PurchaseOrder and converts each product-bearing line item through getLineItem. makeListOrder
 * condenses it into a ListPurchaseOrder with a formatted delivery date, summed quantities and a
 * numeric status. Both methods loop over line_items, so that list must be set before either is
 * called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Utilities
{
    public class AdditionalData
    {
        public bool vipps_enabled { get; set; }
    }

    public class Shop
    {
        public string id { get; set; }
        public string price_region_id { get; set; }
        public string stock_location_id { get; set; }
        public string name { get; set; }
        public string country { get; set; }
        public string city { get; set; }
        public string zipcode { get; set; }
        public string address { get; set; }
        public object lat { get; set; }
        public object lng { get; set; }
        public object receipt_text_header { get; set; }
        public object receipt_text_footer { get; set; }
        public object timezone { get; set; }
        public string create_time { get; set; }
        public object tz { get; set; }
        public string layout_template_id { get; set; }
        public object company_id { get; set; }
        public AdditionalData additional_data { get; set; }
        public string image { get; set; }
        public object description { get; set; }
        public List<object> entity_attribute_relation { get; set; }
        public List<object> alternative_stock_locations { get; set; }
        public List<string> registers { get; set; }
        public List<object> shop_groups { get; set; }
        public List<object> shop_opening_hours { get; set; }
        public List<object> shop_opening_hours_override { get; set; }
        public List<object> data_sources { get; set; }
        public List<object> shop_currencies { get; set; }
        public string layout_template { get; set; }
        public object company { get; set; }
    }

    public class StockLocation
    {
        public string id { get; set; }
        public string name { get; set; }
        public string country { get; set; }
        public string city { get; set; }
        public string zipcode { get; set; }
        public string address { get; set; }
        public string lat { get; set; }
        public string lng { get; set; }
        public string allow_ordering { get; set; }
    }

    public class Supplier
    {
        public string id { get; set; }
        public string name { get; set; }
        public string cvr { get; set; }
        public object email { get; set; }
        public object phone { get; set; }
        public object address { get; set; }
        public object contact_person { get; set; }
    }
    public class PurchaseOrderWithProducts
    {
        public string id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string revision_number { get; set; }
        public string status { get; set; }
        public string supplier_id { get; set; }
        public string stock_location_id { get; set; }
        public string shop_id { get; set; }
        /// <summary>
        /// Unix time in seconds, kept as text. makeListOrder parses it with long.Parse, so a
        /// non-empty value that is not a whole number makes that method throw FormatException.
        /// </summary>
        public string expected_delivery_time { get; set; }
        public object delivery_time { get; set; }
        public string delivery_type { get; set; }
        public string invoice_time { get; set; }
        public string invoice_reference { get; set; }
        public List<LineItemWithProduct> line_items { get; set; }
        public Shop shop { get; set; }
        public StockLocation stock_location { get; set; }
        public Supplier supplier { get; set; }



        /// <summary>
        /// Copies this order into a new PurchaseOrder field by field. The shop, stock_location and
        /// supplier objects are assigned by reference, so both orders share the same instances and
        /// a change through one shows in the other. Only the line item list is new.
        /// </summary>
        public PurchaseOrder makePurchaseOrder()
        {
            PurchaseOrder po = new PurchaseOrder();
            po.id = this.id;
            po.name = this.name;
            po.revision_number = revision_number;
            po.shop = this.shop;
            po.shop_id = this.shop_id;
            po.status = this.status;
            po.stock_location = this.stock_location;
            po.stock_location_id = this.stock_location_id;
            po.supplier = this.supplier;
            po.supplier_id = this.supplier_id;
            po.delivery_time = this.delivery_time;
            po.delivery_type = this.delivery_type;
            po.expected_delivery_time = this.expected_delivery_time;
            po.email = this.email;
            po.invoice_time = this.invoice_time;
            po.invoice_reference = this.invoice_reference;
            // Building a new list keeps additions out of this order's line_items. The loop needs
            // line_items to be non-null, because foreach over null throws. An empty source list
            // gives an empty list.
            po.line_items = new List<LineItem>();
            foreach (LineItemWithProduct item in this.line_items)
            {
                po.line_items.Add(item.getLineItem());
            }
            
            return po;
        }



        /// <summary>
        /// Maps id to GUID and name to OrderName, copies the status text, formats the delivery date
        /// and sums the line quantities to choose Status. Details is never set here and stays null.
        /// </summary>
        public ListPurchaseOrder makeListOrder()
        {
            ListPurchaseOrder order = new ListPurchaseOrder();
            order.GUID = this.id;
            order.OrderName = this.name;
            // Null and the empty string both mean no date and give "?". Whitespace does not count
            // as empty, so it reaches long.Parse and throws.
            if (this.expected_delivery_time != null && this.expected_delivery_time != "")
            {
                // FromUnixTimeSeconds returns a UTC offset, and .DateTime keeps that UTC clock
                // time, so the shown date is the UTC date. For example, "86400" becomes
                // 02.01.1970. Out-of-range seconds throw ArgumentOutOfRangeException.
                DateTimeOffset dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(long.Parse(this.expected_delivery_time));
                DateTime dtDateTime = dateTimeOffset.DateTime;
                order.TimeStamp = dtDateTime.ToString("dd.MM.yyyy");
            } else
            {
                order.TimeStamp = "?";
            }
            
            order.StatusText = this.status;
            foreach (LineItemWithProduct item in this.line_items)
            {
                int rQuantity = 0;
                int qQuantity = 0;
                // Stripping ".000" turns "5.000" into "5", which parses as 5. A value like "2.500"
                // keeps its dot and fails to parse, and so does any other non-integer text. A
                // failed parse leaves the out value at 0, so such a line adds nothing, the same as
                // a null quantity.
                if(item.received_quantity != null)
                    int.TryParse(item.received_quantity.Replace(".000", ""), out rQuantity);
                order.numberCounted += rQuantity;
                if (item.requested_quantity != null)
                    int.TryParse(item.requested_quantity.Replace(".000",""), out qQuantity);
                order.numberExpected += qQuantity;
            }

            // A count of 0 gives status 0, even when the expected total is also 0. A count equal
            // to the expected total gives 3, and any other positive count gives 1. For example, 4
            // of 10 gives 1, 10 of 10 gives 3 and 12 of 10 gives 1. A negative count matches no
            // branch and leaves Status at its default 0.
            if (order.numberCounted == 0) order.Status = 0;
            else if (order.numberCounted == order.numberExpected) order.Status = 3;
            else if (order.numberCounted > 0) order.Status = 1;
            return order;
        }
    }

    public class PurchaseOrder
    {
        public string id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string revision_number { get; set; }
        public string status { get; set; }
        public string supplier_id { get; set; }
        public string stock_location_id { get; set; }
        public string shop_id { get; set; }
        public string expected_delivery_time { get; set; }
        public object delivery_time { get; set; }
        public string delivery_type { get; set; }

        public List<LineItem> line_items { get; set; }
        public Shop shop { get; set; }
        public StockLocation stock_location { get; set; }
        public Supplier supplier { get; set; }
        public string invoice_time { get; set; }
        public string invoice_reference { get; set; }
    }

    /// <summary>
    /// Only the Details, StatusText and Status setters raise PropertyChanged, each with the
    /// property's name. Setting OrderName, TimeStamp or GUID fires no event.
    /// </summary>
    public class ListPurchaseOrder : INotifyPropertyChanged
    {
        private string name;
        private string details;
        private string statusText;
        private int status;
        /// <summary>
        /// These are public fields rather than properties. makeListOrder adds to them directly,
        /// starting from 0, and they raise no notification.
        /// </summary>
        public int numberCounted;
        public int numberExpected;
        private string timestamp;
        private string guid;


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string OrderName
        {
            get { return name; }
            set
            {
                name = value;
                
            }
        }
        public string Details
        {
            get { return details; }
            set
            {
                details = value;
                OnPropertyChanged("Details");
            }
        }

        public string StatusText
        {
            get { return statusText; }
            set
            {
                statusText = value;
                OnPropertyChanged("StatusText");
            }
        }
        /// <summary>
        /// makeListOrder sets 0 when nothing was counted, 3 when the count matches the expected
        /// total, and 1 for any other positive count.
        /// </summary>
        public int Status
        {
            get { return status; }
            set
            {
                status = value;
                OnPropertyChanged("Status");
            }
        }
        public string TimeStamp
        {
            get { return timestamp; }
            set
            {
                timestamp = value;

            }
        }
        
        public string GUID
        {
            get { return guid; }
            set
            {
                guid = value;
            }
        }


    }
}
