/*
 * Wraps a name for data binding, raising PropertyChanged when it is set and exposing a localized
 * form that falls back to the raw name when localization gives nothing.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace App.Ui
{
    sealed class NotifyingLocalizedItem : INotifyPropertyChanged
    {
        private String name;

        public NotifyingLocalizedItem(string name)
        {
            this.Name = name;
        }

        public String Name
        {
            get { return name; }
            set
            {
                name = value;
                // Only this one notification is raised; LocalizedName has no event of its own and
                // is recomputed from name on each read.
                OnPropertyChanged(StringTable.bti(-2033460968));
            }
        }

        public String LocalizedName
        {
            get 
            {
                String value = StringExtensions.Localize(name);
                // An empty or null localization result returns the raw name, so an untranslated
                // name is shown as it is.
                if (value == string.Empty || value == null)
                {
                    return name; 
                }
                return StringExtensions.Localize(name); 
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler field is checked before invoking, so the event is raised only when at least
        /// one listener is attached.
        /// </summary>
        void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
