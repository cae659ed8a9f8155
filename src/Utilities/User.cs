/*
 * User mirrors a user record as deserialized from JSON. ListUser is a selectable display row for
 * one user that raises PropertyChanged when its selection or name changes.
 */
using System.Collections.Generic;

namespace Utilities
{
    public class User
    {
        public string id { get; set; }
        public string role_id { get; set; }
        public string type_id { get; set; }
        public string email { get; set; }
        public string full_name { get; set; }
        public string pincode { get; set; }
        public string image { get; set; }
        public string address { get; set; }
        /// <summary>
        /// Typed as object so any JSON value, including null, a number or a string, can be held
        /// without a conversion error.
        /// </summary>
        public object zip_code { get; set; }
        public object city { get; set; }
        public object country { get; set; }
        public object language { get; set; }
        public object login_sku { get; set; }
        public object user_number { get; set; }
        /// <summary>
        /// active and self_checkout are kept as text; no conversion to a flag happens here.
        /// </summary>
        public string active { get; set; }
        public string self_checkout { get; set; }
        public List<string> shops { get; set; }
    }

    /// <summary>
    /// Only IsSelected and name raise notifications; id, pin and image are plain properties, so
    /// bound views are not told when they change.
    /// </summary>
    public class ListUser : System.ComponentModel.INotifyPropertyChanged
    {
        private bool isSelected;

        private string username;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public string id { get; set; }

        public bool IsSelected
        {
            get => isSelected; 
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
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public string name { get => username;
            set 
            {
                // Skipping equal values prevents a notification when a binding writes back the
                // same name.
                if (username != value)
                {
                    username = value;
                    OnPropertyChanged(nameof(name));
                }
            }
        }
        public string pin { get; set; }
        public string image { get; set; }
    }
}
