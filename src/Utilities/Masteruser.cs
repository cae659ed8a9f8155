/*
 * Shapes of a master-user record and its distributor as read from JSON, with snake_case names that
 * match the keys. Every scalar is a string, even flags and ids such as is_default, accepted_terms
 * and is_distributor, so callers compare text values. A Masteruser nests one Distributor, which
 * carries a list of Attribute entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// Distributor details nested inside a Masteruser.
    /// </summary>
    public class Distributor
    {
        public string id { get; set; }
        public string name { get; set; }
        public string is_default { get; set; }
        public string type_id { get; set; }
        public List<Attribute> attributes { get; set; }
    }

    public class Masteruser
    {
        public string id { get; set; }
        public string email { get; set; }
        public string company_name { get; set; }
        public string language { get; set; }
        public string merchant_group { get; set; }
        public string receipt_text_header { get; set; }
        public string receipt_text_footer { get; set; }
        public string price_region_id { get; set; }
        public string identifier { get; set; }
        public string currency { get; set; }
        public string client_settings_id { get; set; }
        public string country_code { get; set; }
        public string cvr { get; set; }
        public string phone_number { get; set; }
        public string street_name { get; set; }
        public string zipcode { get; set; }
        public string city { get; set; }
        public string contact_person { get; set; }
        public string accepted_terms { get; set; }
        public string merchant_group_id { get; set; }
        public string distributor_id { get; set; }
        public string is_distributor { get; set; }
        public Distributor distributor { get; set; }
    }
}
