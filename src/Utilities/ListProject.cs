/*
 * Project entry for a selectable list. IsSelected raises PropertyChanged only when it changes,
 * while name and number are plain auto-properties with no notification.
 */
using System.ComponentModel;

namespace Utilities
{
    public class ListProject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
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
    }
}
