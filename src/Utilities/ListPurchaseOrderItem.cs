/*
 * Holds one purchase order item as text fields and an int pick status, raising PropertyChanged
 * with the property name when Quantity, RequestedQuantity, CostPrice or PickStatus is set. The
 * other properties change without notice.
 */
using System.ComponentModel;

namespace Utilities
{
    public class ListPurchaseOrderItem :  INotifyPropertyChanged
    {
        /// <summary>
        /// The backing storage is private auto-properties, not fields, and each public property
        /// below wraps one of them.
        /// </summary>
        private string name { get; set; }
        private string image { get; set; }
        private string details { get; set; }

        private string quantity { get; set; }
        private string requestedQuantity { get; set; }
        private string costPrice { get; set; }
        private int pickStatus { get; set; }

        private string guid { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string ProductName
        {
            get { return name;  }
            set
            {
                name = value;

            }
        }

        public string ImageURL
        {
            get { return image; }
            set
            {
                image = value;
            }
        }

        public string Details
        {
            get { return details; }
            set
            {
                details = value;
            }
        }


        /// <summary>
        /// Stored exactly as given, with no parsing or validation, so any string, including null,
        /// is kept.
        /// </summary>
        public string Quantity
        {
            get { return quantity; }
            set
            {
                quantity = value;
                OnPropertyChanged("Quantity");
            }
        }

        public string RequestedQuantity
        {
            get { return requestedQuantity; }
            set
            {
                requestedQuantity = value;
                OnPropertyChanged("RequestedQuantity");
            }
        }

        /// <summary>
        /// CostPrice is text as well, so any number formatting is left to whoever reads it.
        /// </summary>
        public string CostPrice
        {
            get { return costPrice; }
            set
            {
                costPrice = value;
                OnPropertyChanged("CostPrice");
            }
        }
        /// <summary>
        /// A plain int with no range check. The setter notifies even when the new value equals the
        /// old one.
        /// </summary>
        public int PickStatus
        {
            get { return pickStatus; }
            set
            {
                pickStatus = value;
                OnPropertyChanged("PickStatus");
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
