/*
 * Product entry for a selectable list, with text properties for product, category, price, image
 * and barcode. Only IsSelected raises PropertyChanged, and only when its value actually changes.
 */
using System.ComponentModel;

namespace Utilities
{
    public class ListProduct : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Setting the same value again is ignored, so the event fires once per real change
                // of selection.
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
        /// <summary>
        /// All eight backing fields are strings, price included. Their setters store values with no
        /// checks and no notification.
        /// </summary>
        private string productName, text2, price, categoryName, categoryID, imageURL, productID, barcode;

        public string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }
        public string Text2
        {
            get { return text2; }
            set { text2 = value; }
        }
        public string Price
        {
            get { return price; }
            set { price = value; }
        }

        public string CategoryName
        {
            get { return categoryName; }
            set { categoryName = value; }
        }

        public string CategoryID
        {
            get { return categoryID; }
            set { categoryID = value; }
        }

        public string ImageURL
        {
            get { return imageURL; }
            set { imageURL = value; }
        }

        public string ProductID
        {
            get { return productID; }
            set { productID = value; }
        }

        public string Barcode
        {
            get { return barcode; }
            set { barcode = value; }
        }
    }
}
