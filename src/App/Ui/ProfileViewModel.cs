/*
 * Bindable profile model holding an image path, a user name and a display name, plus three caption
 * texts that start from string-table entries. Each setter stores the value and raises
 * PropertyChanged with a name read from the string table, so bindings update only if those entries
 * match the property names. Caption getters localize the stored text on every read, and the two
 * title captions append a shared suffix.
 */
using System.ComponentModel;

namespace App.Ui
{
    internal sealed class ProfileViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Assigns through the setters, so each assignment raises PropertyChanged, though no
        /// handler can be attached during construction.
        /// </summary>
        public ProfileViewModel(string imagePath, string userName, string displayName)
        {
            ImagePath = imagePath;
            UserName = userName;
            DisplayName = displayName;
        }

        public string ImagePath
        {
            get
            {
                return this.imagePath;
            }
            set
            {
                // Setters notify even when the new value equals the old one.
                this.imagePath = value;
                this.OnPropertyChanged(StringTable.Get(-2033505641));
            }
        }

        public string UserName
        {
            get
            {
                return this.userName;
            }
            set
            {
                this.userName = value;
                this.OnPropertyChanged(StringTable.Get(-2033505657));
            }
        }

        public string DisplayName
        {
            get
            {
                return this.displayName;
            }
            set
            {
                this.displayName = value;
                this.OnPropertyChanged(StringTable.Get(-2033510329));
            }
        }

        public string TitleUsername
        {
            get
            {
                // Localization happens on read, so the backing field keeps the unlocalized text;
                // the suffix is appended after localizing.
                return StringExtensions.Localize(this.titleUsername) + StringTable.Get(-2033516099);
            }
            set
            {
                this.titleUsername = value;
                this.OnPropertyChanged(StringTable.Get(-2033505548));
            }
        }

        public string TitleDisplayName
        {
            get
            {
                return StringExtensions.Localize(this.titleDisplayName) + StringTable.Get(-2033516099);
            }
            set
            {
                this.titleDisplayName = value;
                this.OnPropertyChanged(StringTable.Get(-2033505568));
            }
        }

        public string TitleDescription
        {
            get
            {
                // Unlike the two title captions, the description gets no suffix.
                return StringExtensions.Localize(this.titleDescription);
            }
            set
            {
                this.titleDescription = value;
                this.OnPropertyChanged(StringTable.Get(-2033505591));
            }
        }

        public bool IsUploadProfileEnable
        {
            get
            {
                // Fixed at true and has no setter, so it never raises a change.
                return true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps the null check and the invoke on the same
            // snapshot.
            PropertyChangedEventHandler propertyChangedEventHandler = this.PropertyChanged;
            propertyChangedEventHandler?.Invoke(this, new(propertyName));
        }

        private string imagePath = string.Empty;

        private string userName = string.Empty;

        private string displayName = string.Empty;

        /// <summary>
        /// Caption fields start with string-table texts and are localized only when read.
        /// </summary>
        private string titleUsername = StringTable.Get(-2033474206);

        private string titleDisplayName = StringTable.Get(-2033469779);

        private string titleDescription = StringTable.Get(-2033472534);
    }
}
