/*
 * Templated popup control that lists a BookGroup's bookmarks in a ListBox and forwards user
 * actions to an IMessageView handler. The static constructor registers three dependency properties
 * and keys the default style to this type. OnApplyTemplate finds the template parts, wires the
 * button and list events, and binds the list; SetItems and RefreshItems rebind it later. Selecting
 * an item, closing, or pressing the bottom button each passes the group title to the handler,
 * which may be unset.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Ui
{
    /// <summary>
    /// These attributes declare the expected parts; the lookups in OnApplyTemplate take their names
    /// from the string table.
    /// </summary>
    [TemplatePart(Name = "HeaderTextBlock", Type = typeof(TextBlock))]
    [TemplatePart(Name = "ListBox", Type = typeof(ListBox))]
    [TemplatePart(Name = "CloseButton", Type = typeof(Button))]
    [TemplatePart(Name = "BottomButton", Type = typeof(Button))]
    public sealed class SelectionPopup : ContentControl
    {
        static SelectionPopup()
        {
            SelectionPopup.HeaderTextProperty = DependencyProperty.Register(StringTable.Get(-2033507841), typeof(string), typeof(SelectionPopup), new UIPropertyMetadata(string.Empty));
            SelectionPopup.BottomButtonTextProperty = DependencyProperty.Register(StringTable.Get(-2033507858), typeof(string), typeof(SelectionPopup), new UIPropertyMetadata(string.Empty));
            SelectionPopup.BottomButtonVisibilityProperty = DependencyProperty.Register(StringTable.Get(-2033507881), typeof(Visibility), typeof(SelectionPopup), new UIPropertyMetadata(Visibility.Collapsed));
            // Without this override the control would use the ContentControl style rather than a
            // style keyed to this type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectionPopup), new FrameworkPropertyMetadata(typeof(SelectionPopup)));
        }

        public SelectionPopup()
        {
        }

        /// <summary>
        /// The close button, bottom button and list box are dereferenced directly, so the template
        /// must supply them; the header text block may be missing.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.headerTextBlock = this.GetTemplateChild(StringTable.Get(-2033507782)) as TextBlock;
            this.listBox = this.GetTemplateChild(StringTable.Get(-2033507808)) as ListBox;
            this.closeButton = this.GetTemplateChild(StringTable.Get(-2033507818)) as Button;
            this.bottomButton = this.GetTemplateChild(StringTable.Get(-2033507840)) as Button;
            this.closeButton.Click += this.OnCloseClick;
            this.bottomButton.Click += this.OnBottomClick;
            this.listBox.SelectionChanged += this.OnSelectionChanged;
            // Binds the current group, which is the empty placeholder until SetItems is called.
            this.listBox.ItemsSource = this.group.Bookmarks;
        }

        /// <summary>
        /// Passes the list box and the group title to the handler, then clears the selection so the
        /// same item can be chosen again; clearing raises SelectionChanged once more with nothing
        /// selected.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var handler = GetHandler();
            if (handler != null)
            {
                handler.ShowMessage(sender as ListBox, this.group.Title);
            }
            (sender as ListBox).UnselectAll();
        }

        /// <summary>
        /// Close only reports the group title to the handler; nothing here hides the control.
        /// </summary>
        public void OnCloseClick(object sender, RoutedEventArgs e)
        {
            var handler = GetHandler();
            if (handler != null)
            {
                handler.ShowMessage(this.group.Title);
            }
        }

        public void OnBottomClick(object sender, RoutedEventArgs e)
        {
            var handler = GetHandler();
            // Uses the error call, unlike the selection and close actions.
            handler?.ShowError(this.group.Title);
        }

        public string HeaderText
        {
            get
            {
                return (string)GetValue(SelectionPopup.HeaderTextProperty);
            }
            set
            {
                this.SetValue(SelectionPopup.HeaderTextProperty, value);
            }
        }

        public string BottomButtonText
        {
            get
            {
                return (string)GetValue(SelectionPopup.BottomButtonTextProperty);
            }
            set
            {
                this.SetValue(SelectionPopup.BottomButtonTextProperty, value);
            }
        }

        public Visibility BottomButtonVisibility
        {
            get
            {
                return (Visibility)GetValue(SelectionPopup.BottomButtonVisibilityProperty);
            }
            set
            {
                this.SetValue(SelectionPopup.BottomButtonVisibilityProperty, value);
            }
        }

        public BookGroup GetItems()
        {
            return this.group;
        }

        /// <summary>
        /// Before the template is applied the list box is null, so the group is only stored and
        /// OnApplyTemplate binds it later.
        /// </summary>
        public void SetItems(BookGroup group)
        {
            this.group = group;
            if (this.listBox != null)
            {
                this.listBox.ItemsSource = this.group.Bookmarks;
            }
        }

        /// <summary>
        /// Reassigns the current group's Bookmarks to the list; before the template is applied it
        /// does nothing.
        /// </summary>
        public void RefreshItems()
        {
            if (this.listBox != null)
            {
                this.listBox.ItemsSource = this.group.Bookmarks;
            }
        }

        public IMessageView GetHandler()
        {
            return this.handler;
        }

        public void SetHandler(IMessageView handler)
        {
            this.handler = handler;
        }

        private TextBlock headerTextBlock;

        private ListBox listBox;

        private Button closeButton;

        private Button bottomButton;

        public static readonly DependencyProperty HeaderTextProperty;

        public static readonly DependencyProperty BottomButtonTextProperty;

        public static readonly DependencyProperty BottomButtonVisibilityProperty;

        /// <summary>
        /// Starts as an empty-titled group so the template binding and the handlers have a group
        /// before SetItems.
        /// </summary>
        private BookGroup group = new(string.Empty);

        /// <summary>
        /// May stay null; every action checks it before calling.
        /// </summary>
        private IMessageView handler;
    }
}
