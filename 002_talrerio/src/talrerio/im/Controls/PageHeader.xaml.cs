/*
 * Composes a page header from named child controls and exposes two of them, header and
 * locationpicker, through getter methods for code-behind access. The control sets itself as its
 * own BindingContext, so its XAML can bind to LocationPickerVisible.
 */
namespace talrerio.im.Controls
{
    using global::System;
    using global::System.Reflection;
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PageHeader : global::Xamarin.Forms.StackLayout
    {
        
        public PageHeader()
        {
            InitializeComponent();
            // An explicitly set BindingContext is not inherited from the parent page, so bindings
            // inside this header resolve against this control rather than the page's view model.
            BindingContext = this;
        }

        public AppHeader GetAppHeader()
        {
            return header;
        }

        public LocationPicker GetLocationPicker()
        {
            return locationpicker;
        }
        
        public bool LocationPickerVisible
        {
            get
            {
                return (bool)GetValue(LocationPickerVisibleProperty);
            }
            set
            {
                SetValue(LocationPickerVisibleProperty, value);
            }
        }
        
        /// <summary>
        /// Defaults to true, so the location picker stays visible unless a page sets this to false.
        /// </summary>
        public static readonly global::Xamarin.Forms.BindableProperty LocationPickerVisibleProperty = global::Xamarin.Forms.BindableProperty.Create("LocationPickerVisible", typeof(bool), typeof(PageHeader), (bool)true, global::Xamarin.Forms.BindingMode.TwoWay);
    }
}
