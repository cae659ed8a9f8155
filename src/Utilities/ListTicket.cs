/*
 * Ticket entry for a selectable list, holding email, session, ticket, order and image details plus
 * a season-ticket flag. Only IsSelected raises PropertyChanged, and only on a real change. The
 * other properties store their values without notice.
 */
using System.ComponentModel;

namespace Utilities
{
    public class ListTicket : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Setting the same value again is ignored, so the event fires once per real
                // change.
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

        private string email;
        private string session;
        private string sessionid;
        /// <summary>
        /// IsActive is kept as text rather than a bool, so callers compare its string value.
        /// IsSeasonTicket is the only bool among the ticket data.
        /// </summary>
        private string isactive;
        private string ticketid;
        private string imageURL;
        private string orderid;
        private bool isSeasonTicket;
        public string Email
        {
            get { return email; }
            set { email = value; }
        }

        public string Session
        {
            get { return session; }
            set { session = value; }
        }

        public string SessionID
        {
            get { return sessionid; }
            set { sessionid = value; }
        }

        public string IsActive
        {
            get { return isactive; }
            set { isactive = value; }
        }

        public string TicketID
        {
            get { return ticketid; }
            set { ticketid = value; }
        }

        public string ImageURL
        {
            get { return imageURL; }
            set { imageURL = value; }
        }

        public string OrderID
        {
            get { return orderid; }
            set { orderid = value; }
        }

        public bool IsSeasonTicket
        {
            get { return isSeasonTicket; }
            set { isSeasonTicket = value; }
        }
    }
}
