/*
 * A Button that carries two bindable string values, BarCodeTag and BarCodeUDFType, and re-raises
 * its own click as the OnHandle_QRCode_Clicked event. Both values default to an empty string and
 * bind two-way, so a value the button changes flows back to the bound source. Click handling
 * passes through Handle_QRCode_Clicked, which forwards to whoever subscribed.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im.Controls
{
    public partial class BarCodeCustomButton : Button
    {
        /// <summary>
        /// Default is an empty string, not null, so readers get "" when nothing was bound.
        /// </summary>
        public static readonly BindableProperty BarCodeTagProperty = BindableProperty.Create(

         propertyName: "BarCodeTag",

         returnType: typeof(string),

         declaringType: typeof(BarCodeCustomButton),

         defaultValue: "",defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty BarCodeUDFTypeProperty = BindableProperty.Create(

        propertyName: "BarCodeUDFType",

        returnType: typeof(string),

        declaringType: typeof(BarCodeCustomButton),

        defaultValue: "", defaultBindingMode: BindingMode.TwoWay);
        public BarCodeCustomButton()
        {
            InitializeComponent();
        }

        public string BarCodeTag
        {
            get
            {
                return (string)GetValue(BarCodeTagProperty);
            }
            set
            {
                SetValue(BarCodeTagProperty, value);
            }
        }

        public string BarCodeUDFType
        {
            get
            {
                return (string)GetValue(BarCodeUDFTypeProperty);
            }
            set
            {
                SetValue(BarCodeUDFTypeProperty, value);
            }
        }

        /// <summary>
        /// Raised with the original sender and arguments of the click, so a handler can cast sender
        /// back to this button to read its tag values.
        /// </summary>
        public event EventHandler OnHandle_QRCode_Clicked;

        void Handle_QRCode_Clicked(object sender, EventArgs e)
        {
            // Does nothing when no handler is subscribed.
            OnHandle_QRCode_Clicked?.Invoke(sender, e);
        }
    }
}
