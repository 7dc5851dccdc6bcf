/*
 * Drives a consent dialog that acts as the IStepRunner of its ConsentViewModel, built either empty
 * and refreshed at once, or from a given ConsentModel. Agree and disagree checkboxes write
 * AcceptStatus into each ConsentData: 1 from the agree box, 0 from the disagree box, and -1 when
 * neither is set. Every change recomputes the select-all box and whether Save is enabled. Confirm
 * and Save store a status string and close with DialogResult true, and callers read that string
 * through GetStatus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using valtara.Business.MyBook.Model;
using valtara.Business.Consent.Model;
using System.Windows.Input;
using valtara.Business.MyCloud.Model;
using DateTime = System.DateTime;
using System.Diagnostics;

using WPFCustomMessageBox;
using System.Windows.Controls.Primitives;
using System.Data.SQLite;
using Dapper;
using System.Diagnostics.Eventing.Reader;
using System.Runtime.ExceptionServices;

namespace App.Ui
{
    public sealed partial class ConsentWindow2 : Window, IStepRunner
    {
        private IConsentView viewModel;

        private string status = string.Empty;

        public ConsentWindow2()
        {
            InitializeComponent();
            Init();
        }

        public ConsentWindow2(ConsentModel consentModel)
        {
            InitializeComponent();
            Init(consentModel);
        }

        public string GetStatus()
        {
            return status;
        }

        public void SetStatus(string value)
        {
            status = value;
        }

        private void Init()
        {
            this.viewModel = new ConsentViewModel((IStepRunner)this);
            this.viewModel.Refresh(0);
        }

        private void Init(ConsentModel consentModel)
        {
            this.viewModel = new ConsentViewModel(consentModel, this);
            this.Start();
        }

        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            SetStatus(StringTable.bti(-2033468535));
            DialogResult = true;
        }

        /// <summary>
        /// Unlike Confirm, Save refreshes the view model before recording its status.
        /// </summary>
        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            this.viewModel.Refresh();

            SetStatus(StringTable.bti(-2033509613));

            DialogResult = true;

        }

        private void OnAgreeChecked(object sender, RoutedEventArgs e)
        {
            ((ConsentData)((CheckBox)sender).DataContext).AcceptStatus = 1;
            this.UpdateButtons();
        }

        private void OnDisagreeChecked(object sender, RoutedEventArgs e)
        {
            ((ConsentData)((CheckBox)sender).DataContext).AcceptStatus = 0;
            this.UpdateButtons();
        }

        /// <summary>
        /// A 0 already written by the disagree box is kept, so only an agree answer falls back to
        /// -1.
        /// </summary>
        private void OnAgreeUnchecked(object sender, RoutedEventArgs e)
        {
            ConsentData consentData = (ConsentData)((CheckBox)sender).DataContext;

            if (consentData.AcceptStatus != 0)
            {
                consentData.AcceptStatus = -1;
            }
            this.UpdateButtons();
        }
        /// <summary>
        /// Mirrors the agree case: a 1 written by the agree box is kept.
        /// </summary>
        private void OnDisagreeUnchecked(object sender, RoutedEventArgs e)
        {
            ConsentData consentData = (ConsentData)((CheckBox)sender).DataContext;

            if (consentData.AcceptStatus != 1)
            {
                consentData.AcceptStatus = -1;
            }
            this.UpdateButtons();
        }

        /// <summary>
        /// Single pass over the list: select-all is checked only if every item is 1, and Save is
        /// enabled only if none is -1. For example, statuses 1, 0, 1 give an unchecked select-all
        /// but an enabled Save; an empty list leaves both true.
        /// </summary>
        private void UpdateButtons()
        {
            bool allAnswered = true;
            bool allAccepted = true;
            foreach (ConsentData consent in this.viewModel.ConsentModel.ConsentList)
            {
                if (consent.AcceptStatus != 1)
                {
                    allAccepted = false;
                }

                if (consent.AcceptStatus == -1)
                {
                    allAnswered = false;
                }
            }

            SelectAllCheckBox.IsChecked = allAccepted;
            SaveButton.IsEnabled = allAnswered;
        }

        /// <summary>
        /// DataContext is detached while every item is set to 1 and reattached afterwards, so the
        /// bindings read all new statuses at once.
        /// </summary>
        private void OnSelectAllChecked(object sender, RoutedEventArgs e)
        {
            this.DataContext = null;
            foreach (ConsentData item in this.viewModel.ConsentModel.ConsentList)
            {
                item.AcceptStatus = 1;
            }
            SaveButton.IsEnabled = true;
            this.DataContext = this.viewModel;
        }

        /// <summary>
        /// Runs on PreviewMouseDown, before the click changes the box: when it is checked, all
        /// answers are cleared to -1 and Save is disabled. A click on an unchecked box does nothing
        /// here and leaves the work to OnSelectAllChecked.
        /// </summary>
        private void OnSelectAllPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
            {
                this.DataContext = null;
                foreach (ConsentData item in this.viewModel.ConsentModel.ConsentList)
                {
                    item.AcceptStatus = -1;
                }
                SaveButton.IsEnabled = false;
                this.DataContext = this.viewModel;
            }
        }
        /// <summary>
        /// IStepRunner members with no work to do in this window.
        /// </summary>
        public void Resume()
        {
        }

        public void Pause()
        {
        }

        /// <summary>
        /// Shows the loading panel and binds the view model; Stop hides the panel again.
        /// </summary>
        public void Start()
        {
            LoadingPanel.Visibility = Visibility.Visible;
            this.DataContext = this.viewModel;
        }

        /// <summary>
        /// Hide the control
        /// </summary>
        public void Stop()
        {
            LoadingPanel.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// Expects the button's DataContext to be an AgreementData; its info path is opened through
        /// the shell, so a web address goes to the default browser.
        /// </summary>
        private void OnInfoClick(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(((AgreementData)((Button)sender).DataContext).agreement_info_path) { UseShellExecute = true });
        }
    }
}
