/*
 * Provides a list cell with two two-way bindable properties, Selected and Text, and restyles
 * itself when Selected changes. A static change callback finds the elements named "itemName" and
 * "container" inside the cell's View. When Selected is true it gives the label white bold text on
 * the accent background. When Selected is false it gives black regular text on a white background.
 */
namespace talrerio.im.Controls
{
    using global::System;
    using global::System.Reflection;
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CustomPickerViewCell : global::Xamarin.Forms.ViewCell
    {
        
        public bool Selected
        {
            get
            {
                return (bool)GetValue(SelectedProperty);
            }
            set
            {
                SetValue(SelectedProperty, value);
            }
        }
        
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }
        
        public CustomPickerViewCell()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// The default is false, and the callback runs only when the value actually changes. A cell
        /// that stays at false keeps whatever styling its XAML gives until Selected is first set to
        /// true.
        /// </summary>
        public static global::Xamarin.Forms.BindableProperty SelectedProperty = global::Xamarin.Forms.BindableProperty.Create("Selected", typeof(bool), typeof(CustomPickerViewCell), (bool)false, global::Xamarin.Forms.BindingMode.TwoWay, propertyChanged: OnPropertyChanged);
        
        public static global::Xamarin.Forms.BindableProperty TextProperty = global::Xamarin.Forms.BindableProperty.Create("Text", typeof(string), typeof(CustomPickerViewCell), (string)"", global::Xamarin.Forms.BindingMode.TwoWay);
        
        private static void OnPropertyChanged(global::Xamarin.Forms.BindableObject bindable, object oldValue, object newValue)
        {
            CustomPickerViewCell control = bindable as CustomPickerViewCell;
            // The lookups are by name, so renaming these elements in the XAML silently stops all
            // restyling, because the null check below then skips everything.
            Label lbl = control.View.FindByName<Label>("itemName");
            StackLayout container = control.View.FindByName<StackLayout>("container");
            if (lbl != null)
            {
                // The new value is unboxed directly as bool, matching the property's declared
                // type.
                if ((bool)newValue == true)
                {
                    lbl.TextColor = Color.White;
                    lbl.FontAttributes = FontAttributes.Bold;
                    // Both the cell's root View and the inner container are painted so the
                    // highlight covers the whole cell.
                    control.View.BackgroundColor = Color.FromHex("#F27935");
                    container.BackgroundColor = Color.FromHex("#F27935");
                }
                else
                {
                    lbl.TextColor = Color.Black;
                    lbl.FontAttributes = FontAttributes.None;
                    control.View.BackgroundColor = Color.White;
                    container.BackgroundColor = Color.White;
                }
            }
        }
    }
}
