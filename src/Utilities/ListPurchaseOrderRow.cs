/*
 * Holds one purchase order row as text fields and an int pick status. It mirrors
 * ListPurchaseOrderItem without CostPrice. Setting Quantity, RequestedQuantity or PickStatus
 * raises PropertyChanged with the property name, while ProductName, ImageURL, Details and GUID
 * change silently.
 */
using System.ComponentModel;

namespace Utilities
{
    public class ListPurchaseOrderRow : INotifyPropertyChanged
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
        /// Stored as given text, with no parsing, so null or non-numeric values are kept unchanged.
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
        /// There is no range check, and the event fires on every set, even when the value is
        /// unchanged.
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
