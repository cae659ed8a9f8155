/*
 * Customer entry for a selectable list. Only IsSelected raises PropertyChanged, so a bound view
 * learns about selection changes, while changes to name, number, address, post and projectRequired
 * are not announced.
 */
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using System.Web;

namespace Utilities
{
	public class ListCustomer : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // The event fires only on a real change, so setting the same value twice raises it
                // only once.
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
        
        public string name { get; set; }
        public string number { get; set; }
        public string address { get; set; }
        public string post { get; set; }
        public bool projectRequired { get; set; }
    }
}
