/*
 * Bindable section heading that stores a raw name, localizes it on each read, and raises
 * PropertyChanged under a string-table name whenever it is set.
 */
using System.ComponentModel;

namespace App.Ui
{
    internal sealed class SectionViewModel : INotifyPropertyChanged
    {
        public SectionViewModel(string sectionName)
        {
            SectionName = sectionName;
        }

        public string SectionName
        {
            get
            {
                return StringExtensions.Localize(this.sectionName);
            }
            set
            {
                this.sectionName = value;
                this.OnPropertyChanged(StringTable.Get(-2033505627));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChangedEventHandler = this.PropertyChanged;
            // The local copy keeps the null check and the invoke on the same delegate.
            propertyChangedEventHandler?.Invoke(this, new(propertyName));
        }

        private string sectionName = string.Empty;
    }
}
