/*
 * A reusable text-input view wraps an inner Entry (textField) with a clear button, an optional
 * show-password toggle and barcode buttons. It exposes bindable properties and sets root's
 * BindingContext to itself, so bindings under root resolve against this control's own properties.
 * Events from the Entry and the QR button are passed on to outside subscribers through public
 * events. The constructor reads the shared configuration once and, in recent-transactions mode,
 * makes the control read-only. Whether the clear button counts as visible is held in its parent's
 * opacity, which text changes set and the tap handler reads.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using FFImageLoading;
using FFImageLoading.Work;
using Xamarin.Essentials;

namespace talrerio.im.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomEntry : ContentView
    {
        /// <summary>
        /// Like the other properties here, this defaults to two-way binding, so text typed into the
        /// control flows back to a bound source.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text),
           typeof(string), typeof(CustomEntry), null, BindingMode.TwoWay);

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder),
            typeof(string), typeof(CustomEntry), null, BindingMode.TwoWay);

        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword),
            typeof(bool), typeof(CustomEntry), false, BindingMode.TwoWay);

        /// <summary>
        /// Shows the eye button that switches the field between hidden and plain text.
        /// </summary>
        public static readonly BindableProperty IsShowPassButtonVisibleProperty = BindableProperty.Create(nameof(IsShowPassButtonVisible),
            typeof(bool), typeof(CustomEntry), false, BindingMode.TwoWay);

        public static readonly BindableProperty IsCrossImageVisibleProperty = BindableProperty.Create(nameof(IsCrossImageVisible),
            typeof(bool), typeof(CustomEntry), true, BindingMode.TwoWay);

        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard),
            typeof(Keyboard), typeof(CustomEntry), Keyboard.Default, BindingMode.TwoWay);

        /// <summary>
        /// The int.MaxValue default means there is no practical length limit unless a caller sets
        /// one.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength),
            typeof(int), typeof(CustomEntry), int.MaxValue, BindingMode.TwoWay);

        /// <summary>
        /// The callback runs only when the value actually changes, so textField keeps its starting
        /// style until a non-default value is assigned.
        /// </summary>
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes),
            typeof(FontAttributes), typeof(CustomEntry), FontAttributes.None, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnFontAttributeChanged));

        /// <summary>
        /// The getter casts to int, so any value stored here must be an int, not a double.
        /// </summary>
        public static BindableProperty FontSizeProperty =
    BindableProperty.Create("FontSize", typeof(int), typeof(CustomEntry), 16, BindingMode.TwoWay);

        
        public static readonly BindableProperty BarcodeActiveProperty = BindableProperty.Create(nameof(BarcodeActive),
            typeof(bool), typeof(CustomEntry), false, BindingMode.TwoWay);

        public static readonly BindableProperty BarcodeOutSideActiveProperty = BindableProperty.Create(nameof(BarcodeOutSideActive),
            typeof(bool), typeof(CustomEntry), false, BindingMode.TwoWay);

        /// <summary>
        /// Both barcode strings default to an empty string, not null, so readers can compare
        /// without a null check.
        /// </summary>
        public static readonly BindableProperty BarCodeTagProperty = BindableProperty.Create(nameof(BarCodeTag), 
            typeof(string), typeof(CustomEntry), "", BindingMode.TwoWay);

        public static readonly BindableProperty BarCodeUDFTypeProperty = BindableProperty.Create(nameof(BarCodeUDFType),
            typeof(string), typeof(CustomEntry), "", BindingMode.TwoWay);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set { SetValue(IsPasswordProperty, value); }
        }

        public bool IsShowPassButtonVisible
        {
            get { return (bool)GetValue(IsShowPassButtonVisibleProperty); }
            set { SetValue(IsShowPassButtonVisibleProperty, value); }
        }

        public bool IsCrossImageVisible
        {
            get { return (bool)GetValue(IsCrossImageVisibleProperty); }
            set { SetValue(IsCrossImageVisibleProperty, value); }
        }

        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set { SetValue(FontAttributesProperty, value); }
        }

        public int FontSize
        {
            get { return (int)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public bool BarcodeActive
        {
            get { return (bool)GetValue(BarcodeActiveProperty); }
            set { SetValue(BarcodeActiveProperty, value); }
        }

        public bool BarcodeOutSideActive
        {
            get { return (bool)GetValue(BarcodeOutSideActiveProperty); }
            set { SetValue(BarcodeOutSideActiveProperty, value); }
        }

        public string BarCodeTag
        {
            get { return (string)GetValue(BarCodeTagProperty); }
            set
            {
                // Bindings write through SetValue and skip this setter, so the extra notification
                // below only happens when code assigns the property directly, and it fires even
                // when the value is unchanged.
                SetValue(BarCodeTagProperty, value);
                OnPropertyChanged(nameof(BarCodeTag));
            }
        }

        public string BarCodeUDFType
        {
            get { return (string)GetValue(BarCodeUDFTypeProperty); }
            set
            {
                SetValue(BarCodeUDFTypeProperty, value);
                OnPropertyChanged(nameof(BarCodeUDFType));
            }
        }

        public CustomEntry()
        {
            InitializeComponent();
            // The configuration is read only here, so a later change to TransactionType does not
            // affect controls that already exist.
            _configuration = ConfigurationManager.Instance.Configuration;

            root.BindingContext = this;

            // In recent-transactions mode the field is shown for viewing only: input is disabled
            // and every button that could change the text is hidden.
            if (_configuration.TransactionType == TransactionType.RecentTransactions)
            {
                textField.IsEnabled = false;
                textClearButton.IsVisible = false;
                barcodeInsideBtn.IsVisible = false;
                barcodeOutSideBtn.IsVisible = false;
            }

            // Gives callers direct access to the inner Entry, for example to focus it or read its
            // text.
            TextField = textField;
        }

        public Entry TextField;
        public Button BarCodeBtn;
        public EventHandler<SelectedItemChangedEventArgs> SelectedIndexChanged;
        public event EventHandler OnHandle_QRCode_Clicked;
        Configuration _configuration;
        /// <summary>
        /// The button is forwarded as the sender, so subscribers receive it rather than this
        /// control.
        /// </summary>
        void Handle_QRCode_Clicked(object sender, EventArgs e)
        {
            OnHandle_QRCode_Clicked?.Invoke(sender, e);
        }


        /// <summary>
        /// The sender must be a StackLayout, or the cast throws. Opacity is only ever set to 0 or
        /// 1, so the exact comparison is reliable.
        /// </summary>
        void TapGestureRecognizerTapped(object sender, EventArgs e)
        {
            StackLayout clearbutton =(StackLayout)sender;
            // Example: with text "abc" the opacity is 1, so a tap unfocuses the field (closing the
            // keyboard) and clears it. Clearing fires textFieldTextChanged, which also sets the
            // opacity to 0. With empty text, a tap just focuses the entry.
            if (clearbutton.Opacity == 1)
            {
                textField.Unfocus();
                textField.Text = "";
                clearbutton.Opacity = 0;
            }
            else
                textField.Focus();
        }

        /// <summary>
        /// Flips IsPassword; the icon shows the state a tap switches to (eye = show, struck eye = hide).
        /// </summary>
        void ShowPassButtonClicked(object sender, EventArgs e)
        {
            IsPassword = !IsPassword;
            showPassButton.Text = IsPassword ? "\ue8f4" : "\ue8f5";
        }

        public event EventHandler<TextChangedEventArgs> OnTextChanged;
        /// <summary>
        /// Keeps the clear button's opacity in step with the text. Null or empty text hides it and
        /// anything else shows it, before the change is passed on to subscribers.
        /// </summary>
        void textFieldTextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                clearButtonParent.Opacity = 0;
            }
            else
            {
                clearButtonParent.Opacity = 1;
            }

            // The sender is the inner Entry, not this control.
            OnTextChanged?.Invoke(sender, e);
        }

        public event EventHandler OnTextCompleted;
        void EntryTextCompleted(object sender, EventArgs e)
        {
            OnTextCompleted?.Invoke(sender, e);
        }

        public event EventHandler<FocusEventArgs> OnEntryFocused;
        void EntryFocused(object sender, FocusEventArgs e)
        {
            OnEntryFocused?.Invoke(sender, e);
        }

        public event EventHandler<FocusEventArgs> OnEntryUnFocused;
        void EntryUnFocused(object sender, FocusEventArgs e)
        {
            OnEntryUnFocused?.Invoke(sender, e);
        }

        /// <summary>
        /// Only an exact Bold value selects the bold style. Every other value, including Italic or
        /// Bold combined with Italic, falls back to the regular style.
        /// </summary>
        private static void OnFontAttributeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((FontAttributes)newValue == FontAttributes.Bold)
            {
                ((CustomEntry)bindable).textField.Style = (Style)Application.Current.Resources["TitilliumBold"];
            }
            else
            {
                ((CustomEntry)bindable).textField.Style = (Style)Application.Current.Resources["TitilliumRegular"];
            }
        }
    }
}
