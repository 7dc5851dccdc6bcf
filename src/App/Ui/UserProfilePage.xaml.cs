using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace App.Ui
{
	public sealed class UserProfilePage : Page, IComponentConnector
	{
		internal Button BackButton;

		internal StackPanel ContentPanel;

		internal TextBlock UserNameLabel;

		internal TextBox UserNameTextBox;

		internal TextBlock EmailLabel;

		internal TextBox EmailTextBox;

		internal TextBlock DisplayNameLabel;

		internal TextBox DisplayNameTextBox;

		internal TextBlock FirstNameLabel;

		internal TextBox FirstNameTextBox;

		internal TextBlock LastNameLabel;

		internal TextBox LastNameTextBox;

		internal TextBlock PhoneLabel;

		internal TextBox PhoneTextBox;

		internal TextBlock BirthdayLabel;

		internal DatePicker BirthdayPicker;

		internal TextBlock GenderLabel;

		internal RadioButton MaleRadioButton;

		internal RadioButton FemaleRadioButton;

		internal RadioButton UnspecifiedRadioButton;

		internal TextBlock ReviewLabel;

		internal RadioButton AnonymousYesRadioButton;

		internal RadioButton AnonymousNoRadioButton;

		internal Button EditButton;

		private bool contentLoaded;

		private IUserProfileService userService = ServiceLocator2.GetLogger();

		public UserProfilePage()
		{
			InitializeComponent();
			SetLabelTexts();
			RefreshUser();
		}

		private void SetLabelTexts()
		{
			UserNameLabel.Text = StringExtensions.Localize(StringTable.Get(-2033474206)) + StringTable.Get(-2033478301);
			EmailLabel.Text = StringExtensions.Localize(StringTable.Get(-2033469532)) + StringTable.Get(-2033478301);
			DisplayNameLabel.Text = StringExtensions.Localize(StringTable.Get(-2033469888)) + StringTable.Get(-2033478301);
			FirstNameLabel.Text = StringExtensions.Localize(StringTable.Get(-2033471471));
			LastNameLabel.Text = StringExtensions.Localize(StringTable.Get(-2033471087));
			PhoneLabel.Text = StringExtensions.Localize(StringTable.Get(-2033472059));
			BirthdayLabel.Text = StringExtensions.Localize(StringTable.Get(-2033468747));
			GenderLabel.Text = StringExtensions.Localize(StringTable.Get(-2033471260));
			MaleRadioButton.Content = StringExtensions.Localize(StringTable.Get(-2033470833));
			FemaleRadioButton.Content = StringExtensions.Localize(StringTable.Get(-2033471454));
			UnspecifiedRadioButton.Content = StringExtensions.Localize(StringTable.Get(-2033472409));
			EditButton.Content = StringExtensions.Localize(StringTable.Get(-2033468436));
			ReviewLabel.Text = StringExtensions.Localize(StringTable.Get(-2033468909));
			AnonymousYesRadioButton.Content = StringExtensions.Localize(StringTable.Get(-2033469544));
			AnonymousNoRadioButton.Content = StringExtensions.Localize(StringTable.Get(-2033469870));
		}

		private async void RefreshUser()
		{
			ContentPanel.Visibility = Visibility.Hidden;
			string userId = userService.GetAccessToken();
			var result = await userService.LoadUserAsync(userId);
			if (result.IsSuccess)
			{
				ShowUser();
			}
		}

		private void ShowUser()
		{
			valtara.Business.User.Model.UserModel userModel = userService.GetCurrentUser();
			UserNameTextBox.Text = userModel.UserName;
			UserNameTextBox.IsEnabled = false;
			EmailTextBox.Text = userModel.Email;
			DisplayNameTextBox.Text = userModel.DisplayName;
			FirstNameTextBox.Text = userModel.FirstName;
			LastNameTextBox.Text = userModel.LastName;
			PhoneTextBox.Text = userModel.Phone;
			switch (userModel.Gender)
			{
				case 0:
					UnspecifiedRadioButton.IsChecked = true;
					break;
				case 1:
					MaleRadioButton.IsChecked = true;
					break;
				case 2:
					FemaleRadioButton.IsChecked = true;
					break;
				default:
					UnspecifiedRadioButton.IsChecked = true;
					break;
			}
			if (userModel.Birthday != null && !(userModel.Birthday == string.Empty))
			{
				BirthdayPicker.SelectedDate = DateHelper.ParseDate(userModel.Birthday);
			}
			ContentPanel.Visibility = Visibility.Visible;
			if (userModel.AnonyMousReview == 1)
			{
				AnonymousYesRadioButton.IsChecked = true;
				AnonymousNoRadioButton.IsChecked = false;
			}
			else
			{
				AnonymousYesRadioButton.IsChecked = false;
				AnonymousNoRadioButton.IsChecked = true;
			}
		}

		private int GetSelectedGender()
		{
			if (MaleRadioButton.IsChecked.Value)
			{
				return 1;
			}
			if (FemaleRadioButton.IsChecked.Value)
			{
				return 2;
			}
			return 0;
		}

		private int GetAnonymousReview()
		{
			if (AnonymousYesRadioButton.IsChecked.Value)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		private void OnBackClicked(object sender, RoutedEventArgs e)
		{
			if (NavigationService.CanGoBack)
			{
				NavigationService.GoBack();
			}
			else
			{
				System.Windows.MessageBox.Show(StringTable.Get(-2033514683));
			}
		}

		private void OnEditClicked(object sender, RoutedEventArgs e)
		{
			bool expected = true;
			InputDialog inputDialog = new InputDialog(StringExtensions.Localize(StringTable.Get(-2033468446)), StringExtensions.Localize(StringTable.Get(-2033468446)), Window.GetWindow(this));
			inputDialog.ShowSecretInput();
			bool? dialogResult = inputDialog.ShowDialog();
			if (dialogResult.GetValueOrDefault() == expected & dialogResult.HasValue)
			{
				string secret = inputDialog.GetSecret();
				ApplyEdit(secret);
			}
		}

		private async void ApplyEdit(string secret)
		{
			try
			{
				valtara.Business.User.Model.UserModel userModel = userService.GetCurrentUser();
				userModel.Email = EmailTextBox.Text;
				userModel.DisplayName = DisplayNameTextBox.Text;
				userModel.FirstName = FirstNameTextBox.Text;
				userModel.LastName = LastNameTextBox.Text;
				userModel.Phone = PhoneTextBox.Text;
				userModel.Gender = GetSelectedGender();
				userModel.AnonyMousReview = GetAnonymousReview();
				userModel.Birthday = BirthdayPicker.SelectedDate.HasValue ? BirthdayPicker.SelectedDate.Value.ToString(StringTable.bti(-2033475428), new System.Globalization.CultureInfo(StringTable.bti(-2033493469))) : string.Empty;
				var result = await new AccountService().Submit(secret);
				if (result.IsSuccess)
				{
					System.Windows.Forms.MessageBox.Show(StringTable.Get(-2033468391), StringTable.Get(-2033514683));
					System.Windows.Forms.Application.Restart();
					System.Windows.Application.Current.Shutdown();
				}
			}
			catch (Exception)
			{
				return;
			}
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		public void InitializeComponent()
		{
			if (!contentLoaded)
			{
				contentLoaded = true;
				Uri uri = new Uri(StringTable.Get(-2033505749), UriKind.Relative);
				System.Windows.Application.LoadComponent(this, uri);
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 1:
					BackButton = (Button)target;
					BackButton.Click += OnBackClicked;
					break;
				case 2:
					ContentPanel = (StackPanel)target;
					break;
				case 3:
					UserNameLabel = (TextBlock)target;
					break;
				case 4:
					UserNameTextBox = (TextBox)target;
					break;
				case 5:
					EmailLabel = (TextBlock)target;
					break;
				case 6:
					EmailTextBox = (TextBox)target;
					break;
				case 7:
					DisplayNameLabel = (TextBlock)target;
					break;
				case 8:
					DisplayNameTextBox = (TextBox)target;
					break;
				case 9:
					FirstNameLabel = (TextBlock)target;
					break;
				case 10:
					FirstNameTextBox = (TextBox)target;
					break;
				case 11:
					LastNameLabel = (TextBlock)target;
					break;
				case 12:
					LastNameTextBox = (TextBox)target;
					break;
				case 13:
					PhoneLabel = (TextBlock)target;
					break;
				case 14:
					PhoneTextBox = (TextBox)target;
					break;
				case 15:
					BirthdayLabel = (TextBlock)target;
					break;
				case 16:
					BirthdayPicker = (DatePicker)target;
					break;
				case 17:
					GenderLabel = (TextBlock)target;
					break;
				case 18:
					MaleRadioButton = (RadioButton)target;
					break;
				case 19:
					FemaleRadioButton = (RadioButton)target;
					break;
				case 20:
					UnspecifiedRadioButton = (RadioButton)target;
					break;
				case 21:
					ReviewLabel = (TextBlock)target;
					break;
				case 22:
					AnonymousYesRadioButton = (RadioButton)target;
					break;
				case 23:
					AnonymousNoRadioButton = (RadioButton)target;
					break;
				case 24:
					EditButton = (Button)target;
					EditButton.Click += OnEditClicked;
					break;
				default:
					contentLoaded = true;
					break;
			}
		}
	}
}
