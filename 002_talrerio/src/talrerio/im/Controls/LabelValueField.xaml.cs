/*
 * A reusable Xamarin.Forms view that shows a caption and a value, with both strings and the
 * value's color exposed as bindable properties. The constructor loads the XAML and binds the inner
 * elements to the control itself. Callers can attach tap handlers to the value element.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LabelValueField : ContentView
	{
		public string LabelText
		{
			get{ return (string)(GetValue(LabelTextProperty)); }
                set{ SetValue(LabelTextProperty, value); }
		}
		public string ValueText
		{
			get{ return (string)(GetValue(ValueTextProperty)); }
                set {
                    SetValue(ValueTextProperty, value);
                    // Raises a further ValueText change notification after SetValue.
                    OnPropertyChanged("ValueText");
                }
		}
		public Color ValueTextColor
		{
			get{ return (Color)(GetValue(ValueTextColorProperty)); }
                set{ SetValue(ValueTextColorProperty, value); }
		}

		public static readonly BindableProperty LabelTextProperty = BindableProperty.Create("LabelText", typeof( string), typeof(LabelValueField),null,BindingMode.OneWay);
		public static readonly BindableProperty ValueTextProperty = BindableProperty.Create("ValueText", typeof(string), typeof(LabelValueField),null, BindingMode.OneWay);
		/// <summary>
		/// The value color when none is set or bound.
		/// </summary>
		public static readonly BindableProperty ValueTextColorProperty = BindableProperty.Create("ValueTextColor", typeof( Color), typeof(LabelValueField), Color.FromHex("#274e63"), BindingMode.OneWay);

		public LabelValueField()
		{
                var x = Color.AliceBlue;
                InitializeComponent();
			// Setting the context on root rather than on the view leaves the control's own
			// BindingContext to its consumer. Bindings placed on a LabelValueField instance
			// therefore still resolve against the page's data.
			root.BindingContext = this;
		}
		public void AddTapRecognizerOnValue( TapGestureRecognizer eventHandler)
		{
			// Only the value element receives the recognizer, so taps on the caption do not
			// trigger it.
			valueField.GestureRecognizers.Add(eventHandler);
		}
	}
}
