/*
 * One count as shown in a list. Details, StatusText and Status raise PropertyChanged on every set,
 * so a bound view follows status changes, while CountName, TimeStamp and GUID change without
 * notice.
 */
using System.ComponentModel;

namespace Utilities
{
    public class ListItemCount : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Each setter passes nameof for its property, so the event name always matches the
        /// property name, even after a rename.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string name;
        private string details;
        private string statusText;
        private int status;
        private string timestamp;
        private string guid;

        public string CountName
        {
            get { return name; }
            set
            {
                name = value;
            }
        }

        public string Details
        {
            get { return details; }
            set
            {
                details = value;
                // The event fires even when the new value equals the old one, unlike the
                // IsSelected setters in the other list classes.
                OnPropertyChanged(nameof(Details));
            }
        }

        public string StatusText
        {
            get { return statusText; }
            set
            {
                statusText = value;
                OnPropertyChanged(nameof(StatusText));
            }
        }

        public int Status
        {
            get { return status; }
            set
            {
                status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        public string TimeStamp
        {
            get { return timestamp; }
            set
            {
                timestamp = value;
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
