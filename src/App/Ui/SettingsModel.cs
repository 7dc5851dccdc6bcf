using System.Collections.Generic;
using System.Windows.Data;
using valtara.Business.User.Model;

namespace App.Ui
{
    /// <summary>
    /// A settings row that shows a value (Option) and opens a choice when clicked.
    /// </summary>
    internal sealed class OptionItem : ObservableObject
    {
        private string option;
        private string imagePath;

        public OptionItem(string name, string option)
        {
            Name = name;
            this.option = option;
        }

        public string Name { get; set; }

        public string Option
        {
            get => option;
            set { option = value; RaisePropertyChanged(nameof(Option)); }
        }

        public string ImagePath
        {
            get => imagePath;
            set { imagePath = value; RaisePropertyChanged(nameof(ImagePath)); }
        }
    }

    /// <summary>
    /// A settings row that leads somewhere (a page, a site, sign-out) when clicked.
    /// </summary>
    internal sealed class ConnectionItem
    {
        public ConnectionItem(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>
    /// The data-source choices: shown localized, kept by their key.
    /// </summary>
    internal static class OptionHelper
    {
        public static string GetDisplayName(string key)
        {
            return StringExtensions.Localize(key);
        }

        public static string GetKey(string displayName)
        {
            return StringExtensions.LocalizeAlternate(displayName);
        }
    }

    /// <summary>
    /// The preferred-reading-format choices by the user's setting value: 1 and 2 are the two formats
    /// the bookshelf's format prompt offers, 0 (none, ask each time) shows the row's own label.
    /// </summary>
    internal static class LanguageOptions
    {
        private static readonly int[] ids = { -2033471859, -2033457249, -2033457263 };

        public static string GetName(int index)
        {
            return StringExtensions.Localize(StringTable.bti(ids[index < 0 || index >= ids.Length ? 0 : index]));
        }

        public static int GetIndex(string name)
        {
            for (int i = 0; i < ids.Length; i++)
            {
                if (GetName(i) == name)
                    return i;
            }
            return 0;
        }
    }

    /// <summary>
    /// The rows of the settings page: the profile, the preferences (book sort, data source, reading
    /// format, addressed by position), the options (storage mode first, data folder, script,
    /// offline cache) and the links.
    /// </summary>
    internal sealed class SettingsModel
    {
        private static readonly int[] connectionIds =
        {
            -2033472836, -2033469611, -2033468566, -2033470583, -2033470525, -2033470548, -2033470474, -2033470561,
            -2033473607, -2033471690, -2033470329, -2033470422, -2033470368, -2033468469, -2033470458, -2033471103,
            -2033470824
        };

        private readonly IUserProfileService profileService = ServiceLocator2.GetLogger();
        private readonly List<ProfileViewModel> profileItems = new List<ProfileViewModel>();
        private readonly List<OptionItem> preferenceItems = new List<OptionItem>();
        private readonly List<OptionItem> optionItems = new List<OptionItem>();
        private readonly List<ConnectionItem> connectionItems = new List<ConnectionItem>();

        public SettingsModel()
        {
            UserModel user = profileService.GetCurrentUser();
            string format = StringTable.Get(-2033469112);
            profileItems.Add(new ProfileViewModel(string.Empty, user.UserName, user.DisplayName));
            preferenceItems.Add(new OptionItem(StringExtensions.Localize(StringTable.Get(-2033472970)), string.Format(format, user.SortBookBy)));
            preferenceItems.Add(new OptionItem(StringExtensions.Localize(StringTable.Get(-2033472993)), string.Format(format, OptionHelper.GetDisplayName(user.SortSeriesBy))));
            preferenceItems.Add(new OptionItem(StringExtensions.Localize(StringTable.Get(-2033471859)), string.Format(format, LanguageOptions.GetName(user.PreferredReadingFormat))));
            optionItems.Add(new OptionItem(StringTable.Get(-2033473634), string.Empty));
            optionItems.Add(new OptionItem(StringExtensions.Localize(StringTable.Get(-2033472910)), AppPaths.GetDataFolder()));
            optionItems.Add(new OptionItem(StringExtensions.Localize(StringTable.Get(-2033474555)), string.Empty));
            optionItems.Add(new OptionItem(StringExtensions.Localize(StringTable.Get(-2033471351)), string.Empty));
            foreach (int id in connectionIds)
                connectionItems.Add(new ConnectionItem(StringExtensions.Localize(StringTable.Get(id))));
        }

        public CompositeCollection CreateSettingsCollection()
        {
            return new CompositeCollection
            {
                new CollectionContainer { Collection = profileItems },
                new CollectionContainer { Collection = preferenceItems },
                new CollectionContainer { Collection = optionItems },
                new CollectionContainer { Collection = connectionItems }
            };
        }

        public List<ProfileViewModel> GetProfileItems()
        {
            return profileItems;
        }

        public List<OptionItem> GetPreferenceItems()
        {
            return preferenceItems;
        }

        public List<OptionItem> GetOptionItems()
        {
            return optionItems;
        }

        /// <summary>
        /// The folders the offline cache row measures and clears: the browser's data folder.
        /// </summary>
        public string[] GetCachePaths()
        {
            return new string[] { AppPaths.AppDataPath };
        }

        public void RefreshUserInfo()
        {
            UserModel user = profileService.GetCurrentUser();
            profileItems[0].UserName = user.UserName;
            profileItems[0].DisplayName = user.DisplayName;
        }

        public async void RefreshCacheInfo()
        {
            optionItems[3].Option = await TaskHelper.GetTotalSizeAsync(GetCachePaths());
        }
    }
}
