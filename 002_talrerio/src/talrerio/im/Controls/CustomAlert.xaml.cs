/*
 * A popup dialog with a title, a description and up to two buttons, built from its XAML layout.
 * The four-argument constructor stores the texts and wires click, press and release events on both
 * buttons. It then hides any label or button whose text is null or empty, and binds the view to
 * itself. ShowAlert animates the view in. A click on either button first animates the view out
 * through HideAlert and only then raises CancelHandler or AcceptHandler, using IsEnabled as a
 * guard so that only one click is handled during the hide animation.
 */
namespace talrerio.im.Controls
{
    using System;
    using System.Threading.Tasks;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomAlert : ContentView
    {
        /// <summary>
        /// Backing fields that BindDetails reads directly, so setting a property after construction
        /// does not rerun the visibility check.
        /// </summary>
        private string _titleText;

        private string _descText;

        private string _cancelText;

        private string _acceptText;

        /// <summary>
        /// These are plain get/set properties; the constructor assigns them before BindingContext
        /// is set to this control.
        /// </summary>
        public string TitleText
        {
            get
            {
                return _titleText;
            }

            set
            {
                _titleText = value;
            }
        }

        public string DescText
        {
            get
            {
                return _descText;
            }

            set
            {
                _descText = value;
            }
        }

        public string CancelText
        {
            get
            {
                return _cancelText;
            }

            set
            {
                _cancelText = value;
            }
        }

        public string AcceptText
        {
            get
            {
                return _acceptText;
            }

            set
            {
                _acceptText = value;
            }
        }

        /// <summary>
        /// Raised only after the hide animation finishes, with the clicked button as sender.
        /// </summary>
        public event EventHandler CancelHandler;

        public event EventHandler AcceptHandler;

        /// <summary>
        /// Milliseconds for each animation step. Show and hide each run a fade and then a scale in
        /// sequence, so each takes about 400 ms in total.
        /// </summary>
        private static readonly uint ALERT_ANIMATION_DURATION = 200;

        /// <summary>
        /// This constructor only loads the XAML; button events and empty-text hiding are set up
        /// only by the other constructor.
        /// </summary>
        public CustomAlert()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// cancel defaults to null, and BindDetails then hides the cancel button, which gives a
        /// single-button alert.
        /// </summary>
        public CustomAlert(string title, string message, string accept, string cancel = null)
        {
            this.InitializeComponent();
            this.TitleText = title;
            this.DescText = message;
            this.CancelText = cancel;
            this.AcceptText = accept;
            this.cancelBtn.Clicked += CancelBtnClicked;
            this.cancelBtn.Pressed += CancelBtnOnPressedButton;
            this.cancelBtn.Released += CancelBtnOnReleasedButton;
            this.acceptBtn.Clicked += AcceptBtnClicked;
            this.acceptBtn.Pressed += AcceptBtnOnPressedButton;
            this.acceptBtn.Released += AcceptBtnOnReleasedButton;
            // BindDetails must run after the texts are stored because it reads the backing fields.
            this.BindDetails();
            // Bindings in the layout resolve against this control's own properties.
            this.BindingContext = this;
        }

        private async void CancelBtnClicked(object sender, EventArgs e)
        {
            // Drops clicks that arrive while an earlier click is still awaiting HideAlert.
            if(!this.IsEnabled)
            {
                return;
            }

            this.IsEnabled = false;
            await HideAlert();
            // Listeners run only after the alert has faded, shrunk and become invisible.
            CancelHandler?.Invoke(sender, e);
            this.IsEnabled = true;
        }

        private void CancelBtnOnPressedButton(object sender, EventArgs e)
        {
            this.UpdateCancelButtonColorOnPressed();
        }

        /// <summary>
        /// Pressed look: a filled grey background with white text and no border.
        /// UpdateCancelButtonColorOnReleased restores the outlined look.
        /// </summary>
        private void UpdateCancelButtonColorOnPressed()
        {
            this.cancelBtn.TextColor = Color.FromHex("#ffffff");
            this.cancelBtn.CustomBorderColor = Color.FromHex("#ffffff");
            this.cancelBtn.BorderWidth = 0;
            this.cancelBtn.BorderRadius = 3;
            this.cancelBtn.BackgroundColor = Color.FromHex("#9EA7B3");
        }

        private void CancelBtnOnReleasedButton(object sender, EventArgs e)
        {
            this.UpdateCancelButtonColorOnReleased();
        }

        private void UpdateCancelButtonColorOnReleased()
        {
            this.cancelBtn.TextColor = Color.FromHex("#9EA7B3");
            this.cancelBtn.BorderColor = Color.FromHex("#9EA7B3");
            this.cancelBtn.BorderWidth = 1;
            this.cancelBtn.BorderRadius = 3;
            this.cancelBtn.BackgroundColor = Color.FromHex("#ffffff");
        }

        private async void AcceptBtnClicked(object sender, EventArgs e)
        {
            if (!this.IsEnabled)
            {
                return; 
            }

            this.IsEnabled = false;
            await HideAlert();
            AcceptHandler?.Invoke(sender, e);
            this.IsEnabled = true;
        }

        private void AcceptBtnOnPressedButton(object sender, EventArgs e)
        {
            this.UpdateAcceptBtnColorOnPressed();
        }

        /// <summary>
        /// Pressed look for accept: a filled green background with white text and no border, undone
        /// on release.
        /// </summary>
        private void UpdateAcceptBtnColorOnPressed()
        {
            this.acceptBtn.TextColor = Color.FromHex("#ffffff");
            this.acceptBtn.BorderColor = Color.FromHex("#ffffff");
            this.acceptBtn.BorderWidth = 0;
            this.acceptBtn.BorderRadius = 3;
            this.acceptBtn.BackgroundColor = Color.FromHex("#31C178");
        }

        private void AcceptBtnOnReleasedButton(object sender, EventArgs e)
        {
            this.UpdateAcceptBtnColorOnReleased();
        }

        private void UpdateAcceptBtnColorOnReleased()
        {
            this.acceptBtn.TextColor = Color.FromHex("#31C178");
            this.acceptBtn.BorderColor = Color.FromHex("#31C178");
            this.acceptBtn.BorderWidth = 1;
            this.acceptBtn.BorderRadius = 3;
            this.acceptBtn.BackgroundColor = Color.FromHex("#ffffff");
        }

        /// <summary>
        /// Because this is async void, callers cannot await the animation. Scale is reset to 0 so
        /// the scale step grows the view from nothing after the fade completes.
        /// </summary>
        public async void ShowAlert()
        {
            this.IsVisible = true;
            this.Scale = 0;
            await this.FadeTo(1, ALERT_ANIMATION_DURATION, Easing.Linear);
            await this.ScaleTo(1, ALERT_ANIMATION_DURATION, Easing.Linear);
        }

        /// <summary>
        /// Runs the steps of ShowAlert in reverse: fade out, shrink, and only then set IsVisible to
        /// false. Opacity and Scale are left at 0 for the next ShowAlert.
        /// </summary>
        private async Task HideAlert()
        {
            await this.FadeTo(0, ALERT_ANIMATION_DURATION, Easing.Linear);
            await this.ScaleTo(0, ALERT_ANIMATION_DURATION, Easing.Linear);
            this.IsVisible = false;
        }

        /// <summary>
        /// Hides each part whose text is null or empty; for example, an empty title string hides
        /// titleLabel. Nothing here makes a hidden part visible again.
        /// </summary>
        private void BindDetails()
        {
            if (String.IsNullOrEmpty(_titleText))
            {
                this.titleLabel.IsVisible = false;
            }

            if (String.IsNullOrEmpty(_descText))
            {
                this.descLabel.IsVisible = false;
            }

            if (String.IsNullOrEmpty(_acceptText))
            {
                this.acceptBtn.IsVisible = false;
            }

            if (String.IsNullOrEmpty(_cancelText))
            {
                this.cancelBtn.IsVisible = false;
            }
        }
    }
}
