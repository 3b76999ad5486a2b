/*
 * Negates a boolean for Xamarin.Forms bindings, and returns itself as a markup extension so XAML
 * can use it inline without declaring a resource.
 */
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im.Utility
{
    class InverseBoolConverter : IValueConverter, IMarkupExtension
    {

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast requires a bool; a null or non-bool value throws.
            return !(bool)value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
