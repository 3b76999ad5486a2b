/*
 * A ContentView that pairs a LongDescCustomLabel (LongDesc) with a tappable read-more label
 * (readMoreLabel), both created by InitializeComponent. The constructor links the inner label back
 * to this view, exposes both labels through bindable properties, and attaches a tap recognizer to
 * the read-more label. Each tap toggles the description between two lines and unlimited lines,
 * switching the link text between "Read More" and "Less". ShowReadMore controls whether the link
 * is visible. The Text, TextColor and FontSize bindable properties only store values in this view.
 */
using HyperLink.FormsPlugin.Abstractions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im.Controls
{
    public partial class LongDescHyperlinkExpandableLabel : ContentView
    {
        /// <summary>
        /// Holds the inner LongDesc label so outside code can reach it; filled in by the
        /// constructor.
        /// </summary>
        public static BindableProperty LongDescLabelProperty = BindableProperty.Create(

           propertyName: "LongDescLabel",

           returnType: typeof(LongDescCustomLabel),

           declaringType: typeof(LongDescHyperlinkExpandableLabel),
           
           defaultValue: default(LongDescCustomLabel), defaultBindingMode: BindingMode.TwoWay);

        public static BindableProperty ReadMoreLabelProperty = BindableProperty.Create(

         propertyName: "ReadMoreLabel",

         returnType: typeof(Label),

         declaringType: typeof(LongDescHyperlinkExpandableLabel),

         defaultValue: default(Label), defaultBindingMode: BindingMode.TwoWay);

        public static BindableProperty ShowReadMoreProperty = BindableProperty.Create(

         propertyName: "ShowReadMore",

         returnType: typeof(bool),

         declaringType: typeof(LongDescHyperlinkExpandableLabel),

         defaultValue: default(bool), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Defaults to black rather than the Color default.
        /// </summary>
        public static BindableProperty TextColorProperty = BindableProperty.Create(

         propertyName: "TextColor",

         returnType: typeof(Color),

         declaringType: typeof(LongDescHyperlinkExpandableLabel),

         defaultValue: Color.Black, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Declared as int, not double, so fractional sizes cannot be stored.
        /// </summary>
        public static BindableProperty FontSizeProperty = BindableProperty.Create(

        propertyName: "FontSize",

        returnType: typeof(int),

        declaringType: typeof(LongDescHyperlinkExpandableLabel),

        defaultValue: default(int),defaultBindingMode:BindingMode.TwoWay);

        public static BindableProperty TextProperty = BindableProperty.Create(

       propertyName: "Text",

       returnType: typeof(string),

       declaringType: typeof(LongDescHyperlinkExpandableLabel),

       defaultValue: "",defaultBindingMode:BindingMode.TwoWay);

        public LongDescHyperlinkExpandableLabel()
        {
            InitializeComponent();
            // Any binding in this view without an explicit source resolves against this control's
            // own properties.
            this.BindingContext = this;

            // Must follow InitializeComponent, since LongDesc does not exist before it.
            LongDesc.longDescExpandableLabelRef = this;
            this.LongDescLabel = LongDesc;
            this.ReadMoreLabel = readMoreLabel;
            // Must come after ReadMoreLabel is assigned, because setReadMoreLabelGesture reads
            // that property and it is null until then.
            setReadMoreLabelGesture();
        }

        public LongDescCustomLabel LongDescLabel
        {
            get { return (LongDescCustomLabel)GetValue(LongDescLabelProperty); }
            set
            {
                SetValue(LongDescLabelProperty, value);
            }
        }

        public Label ReadMoreLabel
        {
            get { return (Label)GetValue(ReadMoreLabelProperty); }
            set
            {
                SetValue(ReadMoreLabelProperty, value);
            }
        }

        public bool ShowReadMore
        {
            get { return (bool)GetValue(ShowReadMoreProperty); }
            set
            {
                SetValue(ShowReadMoreProperty, value);
                // Runs only when this CLR setter is used; a value applied through SetValue or a
                // binding skips it and leaves visibility unchanged.
                this.readMoreLabel.IsVisible = ShowReadMore;
                OnPropertyChanged("ShowReadMore");
            }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set
            {
                SetValue(TextColorProperty, value);

            }
        }

        public int FontSize
        {
            get { return (int)GetValue(FontSizeProperty); }
            set
            {
                SetValue(FontSizeProperty, value);
            }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// Sets the link's visibility from ShowReadMore, gives it the collapsed text and attaches
        /// the tap that toggles the description.
        /// </summary>
        public void setReadMoreLabelGesture()
        {
            this.ReadMoreLabel.IsVisible = ShowReadMore;
            this.ReadMoreLabel.Text = "Read More";
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTapGestureRecognizerTapped;
            this.ReadMoreLabel.GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// For example, starting at the default 2, a tap sets 0 and shows "Less", and the next tap
        /// restores 2 and "Read More". Any other nonzero value set elsewhere is also treated as
        /// collapsed and goes to 0.
        /// </summary>
        void OnTapGestureRecognizerTapped(object sender, EventArgs e)
        {
            if (this.LongDescLabel.NumberOfLines == 0)
            {
                this.LongDescLabel.NumberOfLines = 2;
                this.ReadMoreLabel.Text = "Read More";
            }
            else
            {
                this.LongDescLabel.NumberOfLines = 0;
                this.ReadMoreLabel.Text = "Less";
            }
        }
    }
}
