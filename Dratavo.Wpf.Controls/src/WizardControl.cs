/*
 * Builds a tabbed wizard in code: a left-docked TabControl styled from WizardStyles.xaml holds
 * WizardPage tabs, with Next, Back and Cancel buttons overlaid at the bottom. Navigation is by
 * position in Items. Every route, whether Loaded, the buttons or a tab click, ends in OpenPage,
 * which sets CurrentPage, adjusts the buttons and raises PageChanged. Next checks the one-shot
 * CancelNext flag after NextClicked handlers have run. WizardPage supplies the CanNext, CanBack
 * and IsErrorPage flags that steer the buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Markup;

namespace Dratavo.Wpf.Controls
{
    public class WizardControl : UserControl, INotifyPropertyChanged
    {

        private Grid LayoutGrid;
        private TabControl wizardTabs;
        private Button btnNext;
        private Button btnBack;
        private Button btnCancel;

        #region Notify Property Changed
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        public WizardControl()
        {
            // The UI is built before Loaded is hooked, so Items is usable right after
            // construction; the first page opens only on Loaded.
            ConfigureUI();
            Loaded += UserControl_Loaded;
        }

        private void ConfigureUI()
        {
            CancelNext = false;
            // The dictionary is merged before the WizardTabControl lookup below, which reads
            // this.Resources and so needs the merged style present.
            ResourceDictionary myResources = new ResourceDictionary();
            myResources.Source = new Uri("/Dratavo.Wpf.Controls;component/WizardStyles.xaml", UriKind.Relative);
            this.Resources.MergedDictionaries.Add(myResources);
            LayoutGrid = new Grid();

            #region WizardTabs
            wizardTabs = new TabControl();
            wizardTabs.TabStripPlacement = Dock.Left;
            wizardTabs.Name = "wizardTabs";
            wizardTabs.SelectionChanged += new SelectionChangedEventHandler(wizardTabs_SelectionChanged);
            wizardTabs.Style = (Style)Resources["WizardTabControl"];
            LayoutGrid.Children.Add(wizardTabs);
            #endregion

            btnNext = new Button();
            btnNext.Content = "Next";
            btnNext.Height = 23;
            btnNext.Margin = new Thickness(10d);
            btnNext.Name = "btnNext";
            btnNext.Width = 75;
            btnNext.Style = null;
            btnNext.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            btnNext.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            btnNext.Click += new RoutedEventHandler(btnNext_Click);
            // Next follows CurrentPage.CanNext. The binding re-evaluates when CurrentPage raises
            // PropertyChanged and when the page's CanNext dependency property changes.
            Binding canNextBinding = new Binding("CurrentPage.CanNext");
            canNextBinding.Source = this;
            BindingOperations.SetBinding(btnNext, Button.IsEnabledProperty, canNextBinding);
            LayoutGrid.Children.Add(btnNext);


            btnBack = new Button();
            btnBack.Content = "Back";
            btnBack.Height = 23;
            // A right margin of 90 puts Back just left of Next, which sits 10 from the right edge
            // and is 75 wide (10 + 75 + 5 gap).
            btnBack.Margin = new Thickness(10, 10, 90, 10);
            btnBack.Name = "btnBack";
            btnBack.Width = 75;
            btnBack.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            btnBack.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            btnBack.Click += new RoutedEventHandler(btnBack_Click);
            Binding canBackBinding = new Binding("CurrentPage.CanBack");
            canBackBinding.Source = this;
            BindingOperations.SetBinding(btnBack, Button.IsEnabledProperty, canBackBinding);
            LayoutGrid.Children.Add(btnBack);

            btnCancel = new Button();
            btnCancel.Content = "Cancel";
            btnCancel.Height = 23;
            // Cancel is anchored 230 units in from the left edge and has no IsEnabled binding;
            // only OpenPage toggles it.
            btnCancel.Margin = new Thickness(230, 10, 10, 10);
            btnCancel.Name = "btnCancel";
            btnCancel.Width = 75;
            btnCancel.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            btnCancel.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
            LayoutGrid.Children.Add(btnCancel);

            this.Content = LayoutGrid;
        }



        /// <summary>
        /// Lazily caches the TabControl's own collection, so pages added here become tabs, and
        /// navigation indexes into that same list.
        /// </summary>
        private ItemCollection _items;
        [Bindable(true)]
        public ItemCollection Items
        {
            get
            {
                if (_items == null)
                {
                    _items = wizardTabs.Items;
                }
                return _items;
            }
        }

        //Routed Events
        public static readonly RoutedEvent NextClickedEvent = EventManager.RegisterRoutedEvent("NextClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WizardControl));

        public event RoutedEventHandler NextClicked
        {
            add { AddHandler(NextClickedEvent, value); }
            remove { RemoveHandler(NextClickedEvent, value); }
        }
        void RaiseNextClickedEvent(RoutedEventArgs newEventArgs)
        {
            // RoutedEvent is assigned on the passed args before raising, so any args object is
            // retargeted to NextClicked.
            newEventArgs.RoutedEvent = WizardControl.NextClickedEvent;
            this.RaiseEvent(newEventArgs);
        }


        public static readonly RoutedEvent CancelClickedEvent = EventManager.RegisterRoutedEvent("CancelClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WizardControl));


        public event RoutedEventHandler CancelClicked
        {
            add { AddHandler(CancelClickedEvent, value); }
            remove { RemoveHandler(CancelClickedEvent, value); }
        }
        void RaiseCancelClickedEvent(RoutedEventArgs newEventArgs)
        {
            newEventArgs.RoutedEvent = WizardControl.CancelClickedEvent;
            this.RaiseEvent(newEventArgs);
        }


        /// <summary>
        /// Uses PageChangedHandler, so handlers receive PageChangedEventArgs with the current,
        /// previous and next pages.
        /// </summary>
        public static readonly RoutedEvent PageChangedEvent = EventManager.RegisterRoutedEvent("PageChanged", RoutingStrategy.Bubble, typeof(PageChangedHandler), typeof(WizardControl));

        public event PageChangedHandler PageChanged
        {
            add { AddHandler(PageChangedEvent, value); }
            remove { RemoveHandler(PageChangedEvent, value); }
        }
        void RaisePageChangedEvent(PageChangedEventArgs newEventArgs)
        {
            newEventArgs.RoutedEvent = WizardControl.PageChangedEvent;
            this.RaiseEvent(newEventArgs);
        }



        /// <summary>
        /// Returns the page after the given one, by index. A null page asks for the first page,
        /// which is null when Items is empty; an error page or the last page yields null. With
        /// pages A, B, C: B gives C and C gives null. A page not in Items has index -1, so it
        /// yields A.
        /// </summary>
        public WizardPage GetNextPage(WizardPage page)
        {
            if (page == null && this.Items.Count == 0)
            {
                return null;
            }
            if (page == null)
            {
                return (WizardPage)Items[0];
            }
            if (page.IsErrorPage)
            {
                return null;
            }
            int currentIndexValue = Items.IndexOf(page);
            if (currentIndexValue >= Items.Count - 1)
            {
                return null;
            }


            return (WizardPage)Items[currentIndexValue + 1];

        }

        /// <summary>
        /// Works like GetNextPage but without the error-page check, and a null page returns the
        /// first item. With A, B, C: B gives A and A gives null. A page not in Items gives -1 - 1 =
        /// -2 and so null.
        /// </summary>
        public WizardPage GetPreviousPage(WizardPage page)
        {
            if (page == null && this.Items.Count == 0)
            {
                return null;
            }
            if (page == null)
            {
                return (WizardPage)Items[0];
            }
            int currentIndexValue = Items.IndexOf(page);
            int prevIndexValue = currentIndexValue - 1;
            if (prevIndexValue < 0)
            {
                return null;
            }


            return (WizardPage)Items[currentIndexValue - 1];
        }


        private WizardPage mCurrentPage;
        public WizardPage CurrentPage
        {
            get
            {
                return mCurrentPage;
            }
            // Raises PropertyChanged on every set, even for the same page, which the Next and Back
            // bindings rely on to re-evaluate.
            set
            {
                mCurrentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        /// <summary>
        /// Plain snapshots written by OpenPage; like PreviousPage, they raise no notification.
        /// </summary>
        public WizardPage NextPage
        {
            get;
            set;
        }

        public WizardPage PreviousPage
        {
            get;
            set;
        }

        /// <summary>
        /// One-shot veto. btnNext_Click raises NextClicked before calling GoNextPage, so a handler
        /// can set this to true to stay on the page; GoNextPage then resets it and skips that move.
        /// </summary>
        public bool CancelNext
        {
            get;
            set;
        }

        public void GoNextPage()
        {
            if (CancelNext)
            {
                CancelNext = false;
                return;
            }
            // With no current page, the first page opens. On empty Items, GetNextPage returns null
            // and OpenPage returns at once, because null equals the null CurrentPage.
            if (CurrentPage == null)
            {
                OpenPage(GetNextPage(null));
            }
            else
            {
                WizardPage page = GetNextPage(CurrentPage);
                // On the last or an error page there is nothing after it, so the click, now
                // labelled Finish, changes nothing here; finishing is left to NextClicked
                // handlers.
                if (page == null)
                {
                    return;
                }
                OpenPage(page);
            }


        }


        public void OpenPage(WizardPage p)
        {
            // Returning when p is already current also stops re-entry: setting IsSelected below
            // raises SelectionChanged, which calls OpenPage with the page that is by then
            // CurrentPage.
            if (p == CurrentPage)
            {
                return;
            }
            WizardPage prevPage = GetPreviousPage(p);
            if (prevPage == null)
            {
                // Assigning IsEnabled directly gives Back a local value, which replaces the
                // CanBack binding set in ConfigureUI.
                btnBack.IsEnabled = false;
            }
            else
            {
                btnBack.IsEnabled = true;
            }
            WizardPage nextPage = GetNextPage(p);
            // No following page means p is the last page or an error page: Next reads Finish, and
            // Back and Cancel are disabled.
            if (nextPage == null)
            {
                btnNext.Content = "Finish";
                btnBack.IsEnabled = false;
                btnCancel.IsEnabled = false;
            }
            else
            {
                btnNext.Content = "Next";
                btnCancel.IsEnabled = true;
            }

            // CurrentPage is assigned before IsSelected, so the SelectionChanged re-entry sees it
            // and returns. IsEnabled is forced on for the page being opened.
            CurrentPage = p;
            CurrentPage.IsEnabled = true;
            CurrentPage.IsSelected = true;

            // An error page always ends in the Finish state with Back and Cancel disabled.
            if (p.IsErrorPage)
            {
                btnNext.Content = "Finish";
                btnBack.IsEnabled = false;
                btnCancel.IsEnabled = false;
            }
            PreviousPage = prevPage;
            NextPage = nextPage;

            // PageChanged bubbles from this control after CurrentPage and the buttons are updated,
            // so handlers see the final state.
            PageChangedEventArgs args = new PageChangedEventArgs();
            args.CurrentPage = CurrentPage;
            args.PreviousPage = prevPage;
            args.NextPage = nextPage;
            RaisePageChangedEvent(args);

        }

        public void GoPreviousPage()
        {
            // Does nothing on the first page. With no current page, GetPreviousPage(null) returns
            // the first item, and OpenPage opens it.
            WizardPage prev = GetPreviousPage(CurrentPage);
            if (prev == null)
            {
                return;
            }
            OpenPage(prev);
        }

        #region Button Handlers
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only raises CancelClicked; closing or resetting the wizard is left to its
            // handlers.
            RaiseCancelClickedEvent(new RoutedEventArgs(CancelClickedEvent));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can run more than once, for example when the control is re-added to a tree.
            // Each time, the wizard restarts at the first page because CurrentPage is cleared
            // first.
            CurrentPage = null;
            GoNextPage();
        }

        private void wizardTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also bubbles up from selectors inside page content, so only
            // selections whose first added item is a WizardPage count as tab changes.
            if (e.AddedItems.Count > 0 && e.AddedItems[0] is WizardPage)
            {
                OpenPage((WizardPage)e.AddedItems[0]);
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // NextClicked is raised before moving, so handlers can validate the page and set
            // CancelNext to stay on it.
            RaiseNextClickedEvent(new RoutedEventArgs(NextClickedEvent));
            GoNextPage();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            GoPreviousPage();
        }
        #endregion
    }



    /// <summary>
    /// Carries the three pages OpenPage computed; PreviousPage or NextPage is null at either end of
    /// Items.
    /// </summary>
    public class PageChangedEventArgs : RoutedEventArgs
    {

        public WizardPage CurrentPage
        {
            get;
            set;
        }
        public WizardPage PreviousPage
        {
            get;
            set;
        }
        public WizardPage NextPage
        {
            get;
            set;
        }
    }


    /// <summary>
    /// With ContentProperty set to Content, child XAML of a WizardPage becomes its tab content.
    /// </summary>
    [ContentProperty("Content")]
    public class WizardPage : TabItem, INotifyPropertyChanged
    {

        #region Notify Property Changed
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion Notify Property Changed

        #region DP Declarations
        public static readonly DependencyProperty PageTitleProperty = DependencyProperty.Register("PageTitle", typeof(string), typeof(WizardPage), new UIPropertyMetadata());

        public string PageTitle
        {
            get { return (string)GetValue(PageTitleProperty); }
            set { SetValue(PageTitleProperty, value); }
        }
        public static readonly DependencyProperty PageDescriptionProperty = DependencyProperty.Register("PageDescription", typeof(string), typeof(WizardPage), new UIPropertyMetadata());

        public string PageDescription
        {
            get
            {
                return (string)GetValue(PageDescriptionProperty);
            }
            set
            {
                SetValue(PageDescriptionProperty, value);
            }
        }


        /// <summary>
        /// Defaults to false, so while this page is current, Next stays disabled until the page
        /// sets CanNext.
        /// </summary>
        public static readonly DependencyProperty CanNextProperty = DependencyProperty.Register("CanNext", typeof(bool), typeof(WizardPage), new UIPropertyMetadata(false));

        public bool CanNext
        {
            get
            {
                return (bool)GetValue(CanNextProperty);
            }
            set
            {
                SetValue(CanNextProperty, value);
                // Values set through bindings, styles or XAML attributes go straight to the
                // dependency property and skip this PropertyChanged call.
                OnPropertyChanged("CanNext");
            }
        }

        public static readonly DependencyProperty CanBackProperty = DependencyProperty.Register("CanBack", typeof(bool), typeof(WizardPage), new UIPropertyMetadata());

        public bool CanBack
        {
            get
            {
                return (bool)GetValue(CanBackProperty);
            }
            set
            {
                SetValue(CanBackProperty, value);
                OnPropertyChanged("CanBack");
            }
        }
        /// <summary>
        /// A plain field with no change notification, unlike CanNext and CanBack.
        /// </summary>
        private bool mIsValid;
        public bool IsValid
        {
            get { return mIsValid; }
            set { mIsValid = value; }
        }
        /// <summary>
        /// When true, GetNextPage returns null for this page, and OpenPage shows Finish with Back
        /// and Cancel disabled.
        /// </summary>
        public bool IsErrorPage
        {
            get;
            set;
        }
        #endregion
    }

}
