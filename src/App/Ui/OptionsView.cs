using System.Windows.Controls;
using valtara.Business.User.Model;

namespace App.Ui
{
    /// <summary>
    /// The main page's options entry: who is signed in, the shelf's mode and order, and the
    /// program's version.
    /// </summary>
    public sealed partial class OptionsView : Page
    {
        private readonly IUserProfileService profileService = ServiceLocator2.GetLogger();

        public OptionsView()
        {
            InitializeComponent();
            Reload();
        }

        /// <summary>
        /// Shows the signed-in user again, after the profile changed.
        /// </summary>
        public void RefreshProfile()
        {
            UserModel user = profileService.GetCurrentUser();
            nameText.Text = user?.DisplayName;
            emailText.Text = user?.Email;
        }

        /// <summary>
        /// Reads everything shown again, after the settings changed.
        /// </summary>
        public void Reload()
        {
            RefreshProfile();
            UserModel settings = profileService.GetCurrentUser();
            shelfModeText.Text = StringExtensions.Localize(settings?.ShelfMode ?? ConfigValues.FirstValue);
            sortText.Text = StringExtensions.Localize(settings?.SortBookBy ?? StringConstants.Setting1);
            versionText.Text = AppPaths.VersionString;
        }
    }
}
