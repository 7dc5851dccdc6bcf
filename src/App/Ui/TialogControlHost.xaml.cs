/*
 * A consent window that shows a consent description as generated HTML and closes with a true
 * dialog result once the user accepts. The constructor wraps the model in a ConsentViewModel,
 * which also receives this window as its IStepRunner. This must happen before LoadDescription,
 * because LoadDescription reads through that view model. Accept All marks every consent item
 * accepted, refreshes the view model and closes. Details opens a second window and closes this one
 * only if that window reports status "1".
 */
namespace App.Ui
{
    using System.Windows;
    using System.Windows.Controls;

    using valtara.Business.Consent.Model;

    public sealed partial class ConsentWindow : Window, IStepRunner
    {
        private IConsentView viewModel;

        public ConsentWindow(ConsentModel model)
        {
            InitializeComponent();
            this.SetConsentModel(model);
            this.LoadDescription();
        }

        public void SetConsentModel(ConsentModel model)
        {
            this.viewModel = new ConsentViewModel(model, this);
        }
        
        /// <summary>
        /// The description goes into a paragraph as raw markup, shown at 14 px in the system
        /// message font on a white page that does not scroll.
        /// </summary>
        public void LoadDescription()
        {
            var fontSize = 14;
            string description = this.viewModel.ConsentModel.ConsentDescription;

            string html = "<html dir=\"ltr\"><head>" +
                          "<meta charset=\"utf-8\">" +
                          "<style>" +
                          "body{overflow:hidden; background-color:#ffffff; font-size:" + fontSize + "px; margin:0px; padding:0px}" +
                          "p{border:0px; padding:0px; margin:0px; color:#000000; font-family:" + System.Windows.SystemFonts.MessageFontFamily + "; overflow:hidden}" +
                          "</style></head>" +
                          "<body>" +
                          "<p>" + description + "</p>" +
                          "</body></html>";

            this.browser.NavigateToString(html);
        }

        private void OnDetailsClick(object sender, RoutedEventArgs e)
        {
            bool accepted = true;
            var dialog = new ConsentWindow2(this.viewModel.ConsentModel);
            dialog.Owner = Window.GetWindow(this);
            bool? result = dialog.ShowDialog();
            // A null result means the detail window closed without a dialog result. Only a true
            // result leads on to the status check.
            if (result == accepted & result != null)
            {
                string status = dialog.GetStatus();
                if (status == "1")
                {
                    this.DialogResult = accepted;
                }
            }
        }

        private void OnAcceptAllClick(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.viewModel.ConsentModel.ConsentList)
            {
                item.AcceptStatus = 1;
            }
            this.viewModel.Refresh();
            this.DialogResult = true;
        }

        /// <summary>
        /// The IStepRunner lifecycle methods have empty bodies here.
        /// </summary>
        public void Start()
        {

        }
        public void Stop()
        {

        }
        public void Pause()
        {

        }
        public void Resume()
        {

        }
    }
}
