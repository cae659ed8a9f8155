using System.ComponentModel;

namespace CheckPoint
{
    /// <summary>
    /// A shop of the back-office account, kept as JSON under the setting "Shops".
    /// </summary>
    public class Store
    {
        public string id { get; set; }
        public string stock_location_id { get; set; }
        public string name { get; set; }
        public string address { get; set; }
        public string zipcode { get; set; }
        public string city { get; set; }
        public string timezone { get; set; }
        public string image { get; set; }
    }

    /// <summary>
    /// A shop row in a list; the row's background follows IsSelected.
    /// </summary>
    public class ListStore : INotifyPropertyChanged
    {
        public string id { get; set; }
        public string stock_location_id { get; set; }
        public string name { get; set; }
        public string address { get; set; }
        public string timezone { get; set; }
        public string image { get; set; }

        bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
