/*
 * Display-side models for licence modules. LicenseSettings.FetchSettings builds SubscriptionModule
 * objects and their SubscriptionModuleParameter entries from stored module JSON. A parameter masks
 * its value on read when its name looks like a password, and a module raises PropertyChanged when
 * its name or count changes. GroupedModuleList is a headed module list that is itself its Modules,
 * and EntityType mirrors the records that validateDalvilia turns into a context.label to id
 * lookup.
 */
using System;

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CheckPoint
{
    public class SubscriptionModuleParameter
    {
        private string _ParameterName;
        private string _ParameterValue;
        private string _ParameterDescription;


        public SubscriptionModuleParameter()
        {
        }

        public string ParameterName
        {
            get { return _ParameterName; }
            set { _ParameterName = value; }
        }

        public string ParameterValue
        {
            get 
            {
                // ParameterName must be set before the value is read, since it is lowercased here.
                // Example: "Password" and "RouterPassword" both return "********", while
                // "UserName" returns its stored value; the real value is kept in the field and
                // only reads are masked.
                if (_ParameterName.ToLower().Contains("password"))
                {
                    return "********";
                }
                else
                {
                    return _ParameterValue;
                }
            }
            set { _ParameterValue = value; }
        }

        public string ParameterDescription
        {
            get { return _ParameterDescription; }
            set { _ParameterDescription = value; }
        }
    }

    public class SubscriptionModule : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _ModuleName;
        private string _ModuleDescription;

        private string _Version;
        private string _Count;
        private string _Image;

        private List<SubscriptionModuleParameter> _Parameters;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string ModuleName
        {
            get { return _ModuleName; }
            set
            {
                // Notifies only on an actual change; Count below notifies on every set, and
                // Description, Version and ImageURL never notify.
                if (value != _ModuleName)
                {
                    _ModuleName = value;
                    OnPropertyChanged("ModuleName");
                }
            }
        }

        public string Description
        {
            get { return _ModuleDescription; }
            set { _ModuleDescription = value; }
        }

        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public string Count
        {
            get { return _Count; }
            set
            {
                _Count = value;
                OnPropertyChanged("Count");
            }
        }

        public string ImageURL
        {
            get { return _Image; }
            set { _Image = value; }
        }

        public List<SubscriptionModuleParameter> Parameters
        {
            // Created on first read, so callers can Add to it without checking for null; assigning
            // null makes the next read create a fresh empty list.
            get { return _Parameters ?? (_Parameters = new List<SubscriptionModuleParameter>()); }
            set { _Parameters = value; }
        }
    }


    public class GroupedModuleList : List<SubscriptionModule>
    {
        public string Heading { get; set; }

        public List<SubscriptionModule> Modules
        {
            // Returns the list itself, so items added through Modules or directly to the group are
            // the same items.
            get { return this; }
        }
    }

    public class EntityType
    {
        public string id { get; set; }
        public string context { get; set; }
        public string label { get; set; }
        public object description { get; set; }
        public string parent { get; set; }
    }
}
