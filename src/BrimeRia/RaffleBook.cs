/*
 * Holds raffle data: a ticket pairs its number with a color name and color, and a book notifies
 * listeners only when its color name is set.
 */
using System.ComponentModel;

namespace BrimeRia
{

    public class LotteryTicket
    {
        public string number {get; set;}
        /// <summary>
        /// The default localized name should stay in step with the white default color below.
        /// </summary>
        public string colorName = Resources.Strings.AppResources.RaffleBooks_White;
        public Color color = Colors.White;
    }

    public class RaffleBook : INotifyPropertyChanged
    {

#region NotifyPropertychanged
        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
#endregion

        private string colorname;
        public string color
        {
            get => colorname;
            set
            {

                colorname = value;
                // Fires on every set, even an unchanged value; letter and number changes never
                // notify.
                OnPropertyChanged("color");
            }
        }
        public string letter {get; set;}
        public int startNumber {get; set;}
        public int lastNumber {get; set;}
    }
}
