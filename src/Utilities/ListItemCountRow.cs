/*
 * One line of a count as shown in a list, with selection, quantities, pick status and cost price.
 * IsSelected notifies only on a real change. Quantity, RequestedQuantity, PickStatus and CostPrice
 * raise PropertyChanged on every set. ProductName, Text2, ImageURL, Details and GUID change
 * without notice.
 */
using System.ComponentModel;

namespace Utilities
{
    public class ListItemCountRow : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool isSelected;
        /// <summary>
        /// All text fields are strings, quantities included, so any arithmetic on them needs
        /// parsing by the caller.
        /// </summary>
        private string name, text2, image, details, quantity, requestedQuantity;
        private int pickStatus;
        private string guid, costPrice;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Comparing first stops a repeated selection of the same row from raising the
                // event again.
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public string ProductName
        {
            get { return name; }
            set
            {
                name = value;
            }
        }

        public string Text2
        {
            get { return text2; }
            set
            {
                text2 = value;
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

        public string Quantity
        {
            get { return quantity; }
            set
            {
                quantity = value;
                // The event fires on every set, even with the same value, so a bound quantity
                // refreshes after each assignment. RequestedQuantity, PickStatus and CostPrice
                // behave the same way.
                OnPropertyChanged(nameof(Quantity));
            }
        }

        public string RequestedQuantity
        {
            get { return requestedQuantity; }
            set
            {
                requestedQuantity = value;
                OnPropertyChanged(nameof(RequestedQuantity));
            }
        }

        public int PickStatus
        {
            get { return pickStatus; }
            set
            {
                pickStatus = value;
                OnPropertyChanged(nameof(PickStatus));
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

        public string CostPrice
        {
            get { return costPrice; }
            set
            {
                costPrice = value;
                OnPropertyChanged(nameof(CostPrice));
            }
        }
    }
}
