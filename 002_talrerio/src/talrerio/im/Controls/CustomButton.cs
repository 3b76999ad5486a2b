/*
 * Declares a Xamarin.Forms Button with four extra bindable properties for background colour,
 * border colour, corner radius and border width. Each property wrapper only reads or writes its
 * static BindableProperty through GetValue and SetValue, so values can be bound, styled or set
 * from XAML.
 */
using Xamarin.Forms;

namespace talrerio.im.Controls
{
    /// <summary>
    /// Button whose background, border colour, border width and corner radius are drawn by the
    /// platform renderer (CustomButtonRenderer on Android) from the properties below.
    /// </summary>
    public class CustomButton : Button
    {
        /// <summary>
        /// Both colour properties default to Color.Default, which keeps an unset colour apart from
        /// any colour set on purpose.
        /// </summary>
        public static readonly BindableProperty CustomBackgroundColorProperty = BindableProperty.Create(
            propertyName: nameof(CustomBackgroundColor),
            returnType: typeof(Color),
            declaringType: typeof(CustomButton),
            defaultValue: Color.Default);

        public static readonly BindableProperty CustomBorderColorProperty = BindableProperty.Create(
            propertyName: nameof(CustomBorderColor),
            returnType: typeof(Color),
            declaringType: typeof(CustomButton),
            defaultValue: Color.Default);

        /// <summary>
        /// The default is written as the double literal 0d because BindableProperty.Create checks
        /// the default value against returnType, and an int 0 would not match double.
        /// </summary>
        public static readonly BindableProperty CustomBorderRadiusProperty = BindableProperty.Create(
            propertyName: nameof(CustomBorderRadius),
            returnType: typeof(double),
            declaringType: typeof(CustomButton),
            defaultValue: 0d);

        public static readonly BindableProperty CustomBorderWidthProperty = BindableProperty.Create(
            propertyName: nameof(CustomBorderWidth),
            returnType: typeof(double),
            declaringType: typeof(CustomButton),
            defaultValue: 0d);

        /// <summary>
        /// Bindings and XAML call SetValue on the BindableProperty directly and skip these
        /// accessors, so any logic added inside a getter or setter would not run for those sources.
        /// </summary>
        public Color CustomBackgroundColor
        {
            get { return (Color)GetValue(CustomBackgroundColorProperty); }
            set { SetValue(CustomBackgroundColorProperty, value); }
        }

        public Color CustomBorderColor
        {
            get { return (Color)GetValue(CustomBorderColorProperty); }
            set { SetValue(CustomBorderColorProperty, value); }
        }

        public double CustomBorderRadius
        {
            get { return (double)GetValue(CustomBorderRadiusProperty); }
            set { SetValue(CustomBorderRadiusProperty, value); }
        }

        public double CustomBorderWidth
        {
            get { return (double)GetValue(CustomBorderWidthProperty); }
            set { SetValue(CustomBorderWidthProperty, value); }
        }
    }
}
