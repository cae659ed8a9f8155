/*
 * Holds the data shapes of item search results. A result set carries items, deleted objects, a hit
 * count and an error message, and each CheckPointItem wraps one CheckPointJsonItem with its own
 * error message. CheckPointItem equality compares article ids, and also variant ids when this item
 * has one. The other classes describe product variants and ordering units, both as read from JSON
 * and as a selectable list entry that reports selection changes, plus name/value extra fields.
 */
using System;
using System.Collections.Generic;

namespace CheckPoint
{
    /// <summary>
    /// Result set of an item search; each CheckPointItem in items carries its own errorMessage next
    /// to the one for the whole set.
    /// </summary>
    public class CheckPointSearchResults
    {
        public List<CheckPointItem> items;
        public List<DeletedObject> deletedProducts;
        public int hitCount;
        public CheckPointErrorMessage errorMessage;
    }

    public class CheckPointItem : IEquatable<CheckPointItem>
    {
        public CheckPointJsonItem item;
        public CheckPointErrorMessage errorMessage;

        /// <summary>
        /// Two items are equal when their ArticleId values match and, if this item's VariantId is
        /// non-null and non-empty, their VariantId values match as well. When this item has no
        /// variant id, the other item's VariantId is not looked at. Example: A (id "10", variant
        /// "") equals B (id "10", variant "7"), but B does not equal A. The item field must be set
        /// on both sides, since it is dereferenced on each.
        /// </summary>
        public bool Equals(CheckPointItem other)
        {
            if (item.ArticleId == other.item.ArticleId)
            {
                if ((item.VariantId != null) && (item.VariantId != ""))
                {
                    if(item.VariantId == other.item.VariantId)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                return true;

            }
            else
                return false;
        }
    }

    /// <summary>
    /// One variant of a product. setFromBrimeRia fills its name, id, prices, BeforePrice and
    /// ReferencePrice, and every price is held as formatted text.
    /// </summary>
    public class Variant
    {
        public string VariantName { get; set; }
        public string SKU { get; set; }
        public string OrderingNumber { get; set; }
        public string VariantID { get; set; }
        public string Price { get; set; }
        public string CostPrice { get; set; }
        public string DineoutPrice { get; set; }
        public string AvailableStock { get; set; }
        public string StockLocation { get; set; }
        public string ProductID { get; set; }
        public string CampaignNames { get; set; }
        public string BeforePrice { get; set; }
        public string ReferencePrice { get; set; }
        public string PriceToDate { get; set; }
        public string PriceFromDate { get; set; }
        public List<VariantDimensions> VariantDimensions { get; set; }
    }

    /// <summary>
    /// A name/value pair describing one dimension of a variant.
    /// </summary>
    public class VariantDimensions
    {
        public string fieldName { get; set; }
        public string fieldValue { get; set; }
    }

    /// <summary>
    /// Alternative ordering unit as it appears in the JSON; the attributes map the serialized keys
    /// onto these properties. setFromSmartStoreJSON copies a list of these into alternativeunits.
    /// </summary>
    public class OrderingUnit
    {
        [Newtonsoft.Json.JsonProperty("Enhet")]
        public string unittype { get; set; }
        [Newtonsoft.Json.JsonProperty("Enhet-beskr")]
        public string description { get; set; }
        [Newtonsoft.Json.JsonProperty("Antall-i-enhet")]
        public string numberinunit { get; set; }

    }

    /// <summary>
    /// Holds the same three unit values as OrderingUnit, plus an IsSelected flag that raises
    /// PropertyChanged so a bound list can show which unit is chosen.
    /// </summary>
    public class ListOrderingUnit : System.ComponentModel.INotifyPropertyChanged
    {
        private bool isSelected;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // Only a real change raises the event, so setting the same value twice notifies
                // once.
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising the event when nobody has subscribed.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public string unittype { get; set; }

        public string description { get; set; }

        public string numberinunit { get; set; }
    }

    /// <summary>
    /// A name/value pair whose backing fields start as empty strings, so a JSON object lacking
    /// either property leaves it "" instead of null.
    /// </summary>
    public class ExtraInfo
    {
        [Newtonsoft.Json.JsonProperty("fieldName")]
        public string FieldName {
            get
            {
                return fieldName;
            }
            set
            {
                fieldName = value;
            }
        }
        [Newtonsoft.Json.JsonProperty("fieldValue")]
        public string FieldValue {
            get
            {
                return fieldValue;
            }
            set
            {
                fieldValue = value;
            }
        }
        string fieldName = "";
        string fieldValue = "";
    }
}
