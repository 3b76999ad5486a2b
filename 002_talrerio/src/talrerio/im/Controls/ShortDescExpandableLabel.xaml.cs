/*
 * Combines a truncating description label and a tappable "Read More" label into one view that
 * switches between a two-line preview and the full text. The constructor builds the XAML children,
 * makes the view its own binding context, links the description label back to the view, and stores
 * both children in bindable properties before wiring the tap handler. Each tap flips the
 * description's NumberOfLines between 2 and 0 and swaps the link text to match.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace talrerio.im.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    /// <summary>
    /// Short desc expandable label.
    /// </summary>
    public partial class ShortDescExpandableLabel : ContentView
    {
        public static BindableProperty ShortDescLabelProperty =
           BindableProperty.Create("ShortDescLabel", typeof(CustomTruncateLabel), typeof(ShortDescExpandableLabel),
                                   null, BindingMode.TwoWay);
        public static BindableProperty CustomNameProperty =
           BindableProperty.Create("CustomLabelName", typeof(CustomTruncateLabel), typeof(ShortDescExpandableLabel),
                                   null, BindingMode.TwoWay);
        public static BindableProperty ReadMoreLabelProperty =
            BindableProperty.Create("ReadMoreLabel", typeof(Label), typeof(ShortDescExpandableLabel), null, BindingMode.TwoWay);
        /// <summary>
        /// Defaults are black text, font size 0 and an empty string for Text; this class stores
        /// these values and does not apply them to the children itself.
        /// </summary>
        public static BindableProperty TextColorProperty =
            BindableProperty.Create("TextColor", typeof(Color), typeof(ShortDescExpandableLabel), Color.Black, BindingMode.TwoWay);
        public static BindableProperty FontSizeProperty =
            BindableProperty.Create("FontSize", typeof(int), typeof(ShortDescExpandableLabel), 0, BindingMode.TwoWay);
        public static BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(ShortDescExpandableLabel), "", BindingMode.TwoWay);
        public static BindableProperty ShowReadMoreProperty =
            BindableProperty.Create("ShowReadMore", typeof(bool), typeof(ShortDescExpandableLabel), false, BindingMode.TwoWay);
        public ShortDescExpandableLabel()
        {
            InitializeComponent();
            // Binding paths given without an explicit source then resolve against this view's own
            // properties.
            BindingContext = this;
            // Gives the description label its back-reference to this view.
            itemDescLabel.expandableLabelRef = this;
            // ShortDescLabel and CustomLabelName both receive the same label instance, so either
            // property reaches the one description label.
            ShortDescLabel = itemDescLabel;
            CustomLabelName = itemDescLabel;
            ReadMoreLabel = readMoreLabel;
            // This call must come after the assignments above, because the method dereferences
            // ReadMoreLabel and CustomLabelName, whose bindable defaults are null.
            setReadMoreLabelGesture();
        }
        public CustomTruncateLabel ShortDescLabel
        {
            get
            {
                return (CustomTruncateLabel)GetValue(ShortDescLabelProperty);
            }
            set { SetValue(ShortDescLabelProperty, value); }
        }
        public CustomTruncateLabel CustomLabelName
        {
            get
            {
                return (CustomTruncateLabel)GetValue(CustomNameProperty);
            }
            set { SetValue(CustomNameProperty, value); }
        }
        public Label ReadMoreLabel
        {
            get
            {
                return (Label)GetValue(ReadMoreLabelProperty);
            }
            set { SetValue(ReadMoreLabelProperty, value); }
        }
        public Color TextColor
        {
            get
            {
                return (Color)GetValue(TextColorProperty);
            }
            set { SetValue(TextColorProperty, value); }
        }
        public int FontSize
        {
            get { return (int)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }
        public String Text
        {
            get
            {
                return (String)GetValue(TextProperty);
            }
            set { SetValue(TextProperty, value); }
        }
        public bool ShowReadMore
        {
            get
            {
                return (bool)GetValue(ShowReadMoreProperty);
            }
            set
            {
                SetValue(ShowReadMoreProperty, value);
                // The link's visibility is pushed to the child here in the setter, before the
                // explicit change notification.
                readMoreLabel.IsVisible = ShowReadMore;
                OnPropertyChanged("ShowReadMore");
            }
        }
        /// <summary>
        /// Sets the collapsed starting state: two lines, the text "Read More", and visibility from
        /// ShowReadMore, which is false by default so the link starts hidden. It then attaches a
        /// tap recognizer to the link; the constructor calls this once.
        /// </summary>
        public void setReadMoreLabelGesture()
        {
            ReadMoreLabel.IsVisible = ShowReadMore;
            CustomLabelName.NumberOfLines = 2;
            ReadMoreLabel.Text = "Read More";
            var TapToShowReadMore = new TapGestureRecognizer();
            TapToShowReadMore.Tapped += OnTapGestureRecognizerTapped;
            ReadMoreLabel.GestureRecognizers.Add(TapToShowReadMore);
        }
        /// <summary>
        /// Treats NumberOfLines 0 as expanded: from the constructor's 2, a first tap sets 0 and
        /// shows "Less", and a second tap sets 2 and shows "Read More". Any other nonzero value
        /// also takes the else branch and expands to 0.
        /// </summary>
        private void OnTapGestureRecognizerTapped(object sender, EventArgs e)
        {
            if (CustomLabelName.NumberOfLines == 0)
            {
                CustomLabelName.NumberOfLines = 2;
                ReadMoreLabel.Text = "Read More";
            }
            else
            {
                CustomLabelName.NumberOfLines = 0;
                ReadMoreLabel.Text = "Less";
            }
        }
    }
}
