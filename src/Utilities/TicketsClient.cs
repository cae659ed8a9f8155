using CheckPoint;
using Com.DtxSolutions.SdkApi.Csharp.Model.Products;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Utilities
{
    /// <summary>
    /// This is a bindable list row for a ticket event. Only IsSelected and number_of_sessions raise
    /// PropertyChanged, so changes to the other properties do not refresh a bound view.
    /// </summary>
    public class ListTicketEvent: INotifyPropertyChanged
    {
        bool isSelected;
        string sessions;
        public event PropertyChangedEventHandler? PropertyChanged;
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // The event is raised only on a real change, which avoids redundant UI updates and
                // loops from two-way bindings.
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        /// <summary>
        /// This property is backed by the sessions field. It holds the session count as text, not
        /// the session list.
        /// </summary>
        public string number_of_sessions { get { return sessions; } set { if (sessions != value) { sessions = value; OnPropertyChanged(nameof(number_of_sessions)); } } }
        public string start_date { get; set; }
        public string end_date { get; set; }
    }
    /// <summary>
    /// Wire shape of a ticket event. Flags and dates are kept as strings exactly as the service
    /// sends them.
    /// </summary>
    public class TicketEvent
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
        public string allow_rejoin { get; set; }
        public List<Session> sessions { get; set; }
    }
    public class Session
    {
        public string id { get; set; }
        public string ticket_event_id { get; set; }
        public string name { get; set; }
        public string sequence_number { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
        public string is_active { get; set; }
    }
    /// <summary>
    /// Despite its name, this is this namespace's own type, and it can clash with System.Attribute
    /// where System is imported.
    /// </summary>
    public class Attribute
    {
        public string accounting_category_id { get; set; }
        public string accounting_category_name { get; set; }
        public string print_receipt { get; set; }
        public string hide_from_web { get; set; }
        public string requires_preparation { get; set; }
        public string block_in_self_checkout { get; set; }
        public string exclude_from_ordering_suggestion { get; set; }
        public string logo_url { get; set; }
    }
    /// <summary>
    /// Wire shape of a product. Here shops is a list of Shop objects, while TicketProduct holds
    /// shops as plain strings.
    /// </summary>
    public class Product
    {
        public string id { get; set; }
        public string name { get; set; }
        public string sku { get; set; }
        public string image { get; set; }
        public string color { get; set; }
        public string subproduct_only { get; set; }
        public string offline_product { get; set; }
        public string active { get; set; }
        public string max_quantity_per_line_item { get; set; }
        public string description { get; set; }
        public string update_time { get; set; }
        public string type_id { get; set; }
        public string source { get; set; }
        public string supplier_id { get; set; }
        public string supplier_reference_id { get; set; }
        public string min_addons_quantity { get; set; }
        public string max_addons_quantity { get; set; }
        public List<ProductData> product_data { get; set; }
        public List<string> product_categories { get; set; }
        public List<object> grant_coupons { get; set; }
        public List<Shop> shops { get; set; }
        public List<ProductVariant> product_variants { get; set; }
        public List<object> shop_groups { get; set; }
        public List<object> addon_products { get; set; }
        public List<object> bundled_products { get; set; }
        public string supplier { get; set; }
        public List<string> product_images { get; set; }
        public List<Attribute> attributes { get; set; }
    }
    /// <summary>
    /// This is the same as Product except that shops is a list of strings, matching how the product
    /// appears nested inside a TicketType.
    /// </summary>
    public class TicketProduct
    {
        public string id { get; set; }
        public string name { get; set; }
        public string sku { get; set; }
        public string image { get; set; }
        public string color { get; set; }
        public string subproduct_only { get; set; }
        public string offline_product { get; set; }
        public string active { get; set; }
        public string max_quantity_per_line_item { get; set; }
        public string description { get; set; }
        public string update_time { get; set; }
        public string type_id { get; set; }
        public string source { get; set; }
        public string supplier_id { get; set; }
        public string supplier_reference_id { get; set; }
        public string min_addons_quantity { get; set; }
        public string max_addons_quantity { get; set; }
        public List<ProductData> product_data { get; set; }
        public List<string> product_categories { get; set; }
        public List<object> grant_coupons { get; set; }
        public List<string> shops { get; set; }
        public List<ProductVariant> product_variants { get; set; }
        public List<object> shop_groups { get; set; }
        public List<object> addon_products { get; set; }
        public List<object> bundled_products { get; set; }
        public string supplier { get; set; }
        public List<string> product_images { get; set; }
        public List<Attribute> attributes { get; set; }
    }
    public class ProductData
    {
        public string id { get; set; }
        public string type_id { get; set; }
        public string retail_price { get; set; }
        public string cost_price { get; set; }
        public string product_id { get; set; }
        public string product_variant_id { get; set; }
        public string price_region_id { get; set; }
        /// <summary>
        /// Fields typed object accept whatever JSON value arrives, including null, numbers and
        /// nested objects.
        /// </summary>
        public object vat_rate_id { get; set; }
        public object least_quantity { get; set; }
        public string weekcover { get; set; }
        public object loyalty_points { get; set; }
        public string variable_price { get; set; }
        public object sales_tax_rate_id { get; set; }
        public string unit_id { get; set; }
    }
    public class ProductVariant
    {
        public string id { get; set; }
        public string product_id { get; set; }
        public object variant_id { get; set; }
        public string product_variant_name { get; set; }
        public object sku { get; set; }
        public object supplier_id { get; set; }
        public object supplier_reference_id { get; set; }
        public List<object> entity_attribute_relation { get; set; }
        public List<ProductData> product_data { get; set; }
        public object supplier { get; set; }
    }
    public class Ticket
    {
        public string id { get; set; }
        public string order_id { get; set; }
        public string order_line_item_id { get; set; }
        public string ticket_event_session_id { get; set; }
        public string ticket_event_id { get; set; }
        public string ticket_type_id { get; set; }
        public string product_id { get; set; }
        public string product_variant_id { get; set; }
        public string is_active { get; set; }
        public string expire_time { get; set; }
        public string email { get; set; }
        public Session session { get; set; }
        public TicketType type { get; set; }
        public ProductVariant product_variant { get; set; }
    }
    /// <summary>
    /// Two ticket types are equal when their ids are equal, and no other field is compared.
    /// </summary>
    public class TicketType: IEquatable<TicketType>
    {
        public string id { get; set; }
        public string product_id { get; set; }
        public string ticket_event_id { get; set; }
        public string name { get; set; }
        public string max_tickets_count { get; set; }
        public string expire_interval { get; set; }
        public TicketProduct product { get; set; }
        public TicketEvent @event { get; set; }
        public string allow_all_sessions { get; set; }

        /// <summary>
        /// other is dereferenced without a null check, so Equals(null) throws
        /// NullReferenceException. GetHashCode is not overridden, so hash-based collections and
        /// LINQ Distinct, which use the default comparer, still compare by reference.
        /// </summary>
        public bool Equals(TicketType? other)
        {
            // When both ids are null, == on strings returns true, so two types without ids count
            // as equal.
            if (this.id == other.id) return true;
            return false;
        }
    }
    /// <summary>
    /// The count arrives as a string and must be parsed before any arithmetic is done on it.
    /// </summary>
    public class TicketCount
    {
        public string count { get; set; }
    }
    public class EmailTicket
    {
        public string id { get; set; }
        public string master_user_id { get; set; }
    }
}
