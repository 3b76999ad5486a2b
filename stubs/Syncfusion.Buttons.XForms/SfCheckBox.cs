// Stand-in for the Syncfusion SfCheckBox (package not served by NuGet): a Xamarin.Forms CheckBox with a label beside it.
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfCheckBox : ContentView
    {
        /// <summary>
        /// IsChecked is a plain bool in this stub, so there is no indeterminate state, unlike
        /// Syncfusion's SfCheckBox, whose IsChecked is a nullable bool for its three-state mode.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(SfCheckBox), false, BindingMode.TwoWay);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfCheckBox), null);
        public static readonly BindableProperty CheckedColorProperty = BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(SfCheckBox), Color.Default);
        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(SfCheckBox), LineBreakMode.WordWrap);

        public SfCheckBox()
        {
            var box = new CheckBox { VerticalOptions = LayoutOptions.Center };
            box.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(IsChecked), BindingMode.TwoWay, source: this));
            box.SetBinding(CheckBox.ColorProperty, new Binding(nameof(CheckedColor), source: this));
            var label = new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.LineBreakModeProperty, new Binding(nameof(LineBreakMode), source: this));
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsChecked = !IsChecked;
            label.GestureRecognizers.Add(tap);
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4, Children = { box, label } };
        }

        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color CheckedColor { get => (Color)GetValue(CheckedColorProperty); set => SetValue(CheckedColorProperty, value); }
        /// <summary>Kept only; the Xamarin.Forms CheckBox has no corner radius.</summary>
        public double CornerRadius { get; set; }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
    }
}
