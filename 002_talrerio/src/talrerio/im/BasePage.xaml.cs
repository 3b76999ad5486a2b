/*
 * Provides a shared page shell with a content slot, a loader overlay, a location picker popup and
 * a sync progress banner that slides in and out as the shared SyncProgressBar's Run flag changes.
 * On appearing it loads the configuration, starts a one-second timer that polls connectivity for
 * the attached scan views, and subscribes to platform connectivity changes. On disappearing the
 * timer ends on its next tick and the subscription is removed. When internet access returns after
 * being lost and the user is logged in, transactions are synced before the error layout is hidden
 * and the overridable connected hook runs. Derived pages hand in the error layout, header and scan
 * views through setters, and the connectivity handlers then update those views.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

using Plugin.Settings.Abstractions;
using Plugin.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using talrerio.im.Controls;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using talrerio.im;
using talrerio.im.Utility;
using talrerio.im.Entity;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Cache;
using FFImageLoading;
using talrerio.im.Helpers;

namespace talrerio.im
{
    [ContentProperty(nameof(MainContent))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasePage : ContentPage
    {
		#region binable properties
		/// <summary>
		/// The constructor binds this to SyncProgressBar.Instance.Run, so the one shared flag
		/// drives the banner on every page; OnRunValueChanged fires only when the value actually
		/// differs.
		/// </summary>
		public static readonly BindableProperty RunProperty = BindableProperty.Create("Run", typeof(bool), typeof(BasePage), false, BindingMode.OneWay, null,OnRunValueChanged);
        public static readonly BindableProperty MainContentProperty = BindableProperty.Create(nameof(MainContent), typeof(View), typeof(BasePage), default(View), BindingMode.OneWay);
        /// <summary>
        /// Registered under the name "LoaderView", and backs the LoaderView CLR property.
        /// </summary>
        public static readonly BindableProperty LoaderContentProperty = BindableProperty.Create("LoaderView", typeof(View), typeof(BasePage), default(View), BindingMode.OneWay);
        public static readonly BindableProperty LocationPickerPopupProperty = BindableProperty.Create(nameof(LocationPickerPopup), typeof(CustomPickerPopup), typeof(BasePage), default(CustomPickerPopup), BindingMode.OneWay);
        /// <summary>
        /// Null until the first OnAppearing, which is why SetInternetTemplate checks it before
        /// reading IsUserLoggedIn.
        /// </summary>
        Configuration configuration;
        private Common _utility = new Common();

        public View MainContent
        {
            get { return (View)GetValue(MainContentProperty); }
            set { SetValue(MainContentProperty, value); }
        }

        public View LoaderView
        {
            get { return (View)GetValue(LoaderContentProperty); }
            set { SetValue(LoaderContentProperty, value); }
        }

        public CustomPickerPopup LocationPickerPopup
        {
            get { return (CustomPickerPopup)GetValue(LocationPickerPopupProperty); }
            set { SetValue(LocationPickerPopupProperty, value); }
        }
        #endregion

#region sync progress animation
        private static void OnRunValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool)newValue == true)
            {
                ((BasePage)bindable).RunAnimation();

            }
            else
            {
                ((BasePage)bindable).StopAnimation();

            }
        }
        /// <summary>
        /// Over 1000 ms at 15 ms per frame, the first 500 ms slide topView's TranslationX from 150
        /// to 0, then the last 500 ms move the banner's X bound from 1 to 0.5.
        /// </summary>
        private void RunAnimation()
        {
            baseView.IsVisible = true;
            AbsoluteLayout.SetLayoutBounds(baseView, new Rectangle(1, 70, 150, 35));

            Xamarin.Forms.Animation animationTrans = new Xamarin.Forms.Animation(
                                                               (v) => topView.TranslationX = v, 150, 0);
            Xamarin.Forms.Animation animationScale = new Xamarin.Forms.Animation(
                                                                  (v) => AbsoluteLayout.SetLayoutBounds(baseView, new Rectangle(v, 70, 150, 35)), 1, 0.5);
            var parent = new Xamarin.Forms.Animation();
            parent.Add(0, 0.5, animationTrans);
            parent.Add(0.5, 1, animationScale);

            parent.Commit(this, "startAnimation", 15, 1000, Xamarin.Forms.Easing.Linear);
        }
        /// <summary>
        /// Plays the start sequence in reverse: X bound 0.5 to 0 in the first half, then
        /// TranslationX 0 to -150. The 1000 ms delay matches the animation length, so the banner is
        /// hidden only after it has left.
        /// </summary>
        private async void StopAnimation()
        {
            App.LoggingService.Debug("stop sync progress()",186,"StopAnimation");
            AbsoluteLayout.SetLayoutBounds(baseView, new Rectangle(0.5, 70, 150, 35));

            Animation animationTrans = new Animation(
                                                              (v) => topView.TranslationX = v, 0, -150);
            Animation animationScale = new Animation(
                                                                 (v) => AbsoluteLayout.SetLayoutBounds(baseView, new Rectangle(v, 70, 150, 35)), 0.5, 0);
            var parent = new Animation();
            parent.Add(0, 0.5, animationScale);
            parent.Add(0.5, 1, animationTrans);
            parent.Commit(this, "stopAnimation", 15, 1000, Xamarin.Forms.Easing.Linear);
            await Task.Delay(1000);
            baseView.IsVisible = false;
        }
        /// <summary>
        /// MainContent is pushed the page's BindingContext here so bindings inside the slotted
        /// content resolve against the page's context; nothing to do while no content is set.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (MainContent == null) return;

            SetInheritedBindingContext(MainContent, BindingContext);
        }
        #endregion

#region internet connection
        public ContentView CustomAlertContainer
        {
            get
            {
                return customAlertContentView;
            }
        }
        /// <summary>
        /// Starts as DISCONNECTED so that the first appearance with internet and a logged-in user
        /// triggers a sync.
        /// </summary>
        private InternetState previousInternetState = InternetState.DISCONNECTED;
        protected override void OnAppearing()
        {
            base.OnAppearing();
            configuration = ConfigurationManager.Instance.Configuration;

            isPageDisAppeared = false;
            // Returning false ends the timer, so it keeps polling every second until
            // OnDisappearing sets the flag.
            Device.StartTimer(TimeSpan.FromSeconds(1), () => {
                CheckConnection();
                return isPageDisAppeared == true ? false : true;
            });


            CheckInternetConnection();

            if(appHeader != null)
            {
                appHeader.GetLocationPicker().ShowHideBatchModeText();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isPageDisAppeared = true;
            Xamarin.Essentials.Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }
        private void CheckInternetConnection() {
            // Removing the handler before adding it keeps repeated OnAppearing calls from
            // subscribing it more than once.
            Xamarin.Essentials.Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Xamarin.Essentials.Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            SetInternetTemplate();
        }

        private void Connectivity_ConnectivityChanged(object sender, Xamarin.Essentials.ConnectivityChangedEventArgs e)
        {
            SetInternetTemplate();
        }

        /// <summary>
        /// A sync runs only on a DISCONNECTED-to-connected transition with a logged-in user. The
        /// state is set to CONNECTED before the await, so another event during the sync won't start
        /// a second one. Example: offline sets DISCONNECTED; reconnecting sets CONNECTED, awaits
        /// SyncTransactions, then hides the error layout. If nobody is logged in the state stays
        /// DISCONNECTED, so a later connectivity event can still trigger the sync.
        /// </summary>
        private async void SetInternetTemplate() {
            if (Xamarin.Essentials.Connectivity.NetworkAccess == NetworkAccess.Internet) {
                if (previousInternetState == InternetState.DISCONNECTED && configuration!=null &&configuration.IsUserLoggedIn) {
                    previousInternetState = InternetState.CONNECTED;
                    await SyncUtil.Instance.SyncTransactions();
                }
                if (errorLayout != null)
                {
                    errorLayout.IsVisible = false;
                }
                OnInternetConnected();
            }
            else {
                previousInternetState = InternetState.DISCONNECTED;
                if (errorLayout != null)
                {
                    errorLayout.IsVisible = true;
                }
                OnInternetDisconnected();
            }
        }

		/// <summary>
		/// Runs from the one-second timer and does nothing until an error layout has been set. It
		/// reads CrossConnectivity rather than Xamarin.Essentials to show or hide each scan view's
		/// own error layout.
		/// </summary>
		async void CheckConnection()
		{
            if (errorLayout != null)
            {
                // An exact type comparison, so pages derived from CheckStockPage don't take this
                // branch.
                if(GetType() == typeof(CheckStockPage))
                {
                    ((CheckStockPage)this).setLocButtonVisibility();
                }
                if (quickScanView != null)
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        quickScanView.getInternetErrorLayout().IsVisible = false;
                    }
                    else
                    {
                        quickScanView.getInternetErrorLayout().IsVisible = true;
                    }
                    
                }
                if (scanfobView != null)
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        scanfobView.getInternetErrorLayout().IsVisible = false;
                    }
                    else
                    {
                        scanfobView.getInternetErrorLayout().IsVisible = true;
                    }
                    
                }
            }
		}

		bool isPageDisAppeared;

        enum InternetState
        {
            CONNECTED,
            DISCONNECTED
        }
		#endregion

		#region other functions
		/// <summary>
		/// Set by setInternetErrorLayout or by SetPageHeader, whichever is called last.
		/// </summary>
		StackLayout errorLayout;
        PageHeader appHeader;
        bool isPickerEnable;
        protected ContentView PopupListContentView;
        private QuickScanView quickScanView;
        private ScanfobView scanfobView;


        /// <summary>
        /// The popup's IsVisible is bound two-way to pickerPopupView, so showing or hiding the
        /// popup shows or hides its container.
        /// </summary>
        public BasePage()
        {
            InitializeComponent();
            PopupListContentView = popupListContentView;
            LocationPickerPopup = new CustomPickerPopup() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            pickerPopupView.SetBinding(ContentView.IsVisibleProperty, new Binding("IsVisible", BindingMode.TwoWay, source: LocationPickerPopup));
            LocationPickerPopup.IsVisible = false;
            pickerPopupContainer.Children.Add(LocationPickerPopup);

            LoaderView = new AppLoader();
            loaderView.SetBinding(ContentView.IsVisibleProperty, new Binding(nameof(AppLoaderViewModel.LoaderVisibility), BindingMode.Default, source: AppLoaderViewModel.Instance));

            // Applying this binding when Run is already true changes the property from its false
            // default, which calls RunAnimation.
            this.SetBinding(RunProperty, new Binding("Run", BindingMode.Default, null, null, null, SyncProgressBar.Instance));
            AbsoluteLayout.SetLayoutBounds(baseView, new Rectangle(0.5, 70, 150, 35));
            // A sync is already running when the page is built, so the start animation that the
            // binding triggered is aborted and the banner is placed straight at its final
            // position.
            if (SyncProgressBar.Instance.Run == true)
            {
                if (this.AnimationIsRunning("startAnimation"))
                {
                    this.AbortAnimation("startAnimation");
                }
                baseView.IsVisible = true;
                AbsoluteLayout.SetLayoutBounds(baseView, new Rectangle(0.5, 70, 150, 35));
            }

        }

        public void setInternetErrorLayout(StackLayout errorLayout)
        {
            this.errorLayout = errorLayout;
        }

        protected void setQuickScanView(QuickScanView quickScanView)
        {
            this.quickScanView = quickScanView;
        }

        protected void setScanfobView(ScanfobView scanfobView)
        {
            this.scanfobView = scanfobView;
        }

        /// <summary>
        /// A null header leaves the existing header and error layout unchanged; otherwise the error
        /// layout is taken from the header.
        /// </summary>
        public void SetPageHeader(PageHeader pageHeader, bool isPickerEnable = false)
        {
            this.isPickerEnable = isPickerEnable;
            if (pageHeader != null)
            {
                errorLayout = pageHeader.GetAppHeader().getInternetErrorLayout();
                appHeader = pageHeader;
            }
        }

        /// <summary>
        /// Called after the error layout is hidden; the base only touches the header's picker when
        /// SetPageHeader was given isPickerEnable true.
        /// </summary>
        public virtual void OnInternetConnected()
        {
            if (appHeader != null && isPickerEnable == true)
            {
                appHeader.GetLocationPicker().PickerEnabled = true;
            }
        }

        /// <summary>
        /// Called after the error layout is shown; derived pages override it for their own offline
        /// handling.
        /// </summary>
        public virtual void OnInternetDisconnected()
        {
            if (appHeader != null && isPickerEnable == true)
            {
                appHeader.GetLocationPicker().PickerEnabled = true;
            }
        }

        /// <summary>
        /// Any non-null list, even an empty one, pops back to FailedTransactionPage; otherwise a
        /// single page is popped when the stack has any page.
        /// </summary>
        protected async Task HandleBackNavigation(List<CycleCountInv> cycleCountInvs)
        {
            if (cycleCountInvs != null)
            {
                await _utility.PopToPage(Navigation, typeof(FailedTransactionPage));
            }
            else if (Navigation.NavigationStack.Any())
            {
                await Navigation.PopAsync();
            }
        }
		#endregion
	}
}
