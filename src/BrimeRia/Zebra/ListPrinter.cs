/*
 * Describes a printer as a selectable list entry with string fields and a settings dictionary.
 * Only IsSelected raises PropertyChanged, so bound views learn of selection changes but not of
 * changes to the other properties.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BrimeRia.Zebra
{
    public class ListPrinter : INotifyPropertyChanged
    {
        public string type { get; set; }
        public string name { get; set; }
        public string friendlyName { get; set; }
        public string address { get; set; }
        public string port { get; set; }
        public Dictionary<string, string> settings { get; set; }

        private bool isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // Setting the current value again raises no event, so assigning true twice
                // notifies once.
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the handler is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
