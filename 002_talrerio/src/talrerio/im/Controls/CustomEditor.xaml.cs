/*
 * Wraps an Editor and a clear-button image, both declared in the XAML, inside a reusable view with
 * its own bindable properties. The constructor points the inner root's BindingContext at the
 * control itself, so the XAML binds to Text, Placeholder, MaxLength and the other properties. Each
 * text change sets the clear button's opacity, and a tap on the button reads that opacity to
 * decide whether to clear the text or focus the editor. Focus, completion and text-change events
 * of the inner editor are passed on through public events. Two small subclasses of Editor and
 * Label share the file.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomEditor : ContentView
    {
        /// <summary>
        /// Public handle to the XAML editor, assigned in the constructor so callers can reach the
        /// inner Editor directly.
        /// </summary>
        public Editor TextField;
        public EventHandler<SelectedItemChangedEventArgs> SelectedIndexChanged;

        #region Bindings

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomEditor), null, BindingMode.TwoWay);

        public static readonly BindableProperty isEditProperty =
            BindableProperty.Create(nameof(isEdit), typeof(bool), typeof(CustomEditor), true, BindingMode.TwoWay);

        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(CustomEditor), 50, BindingMode.TwoWay);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(CustomEditor), null, BindingMode.TwoWay);

        public static readonly BindableProperty IsPasswordProperty =
            BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(CustomEditor), false, BindingMode.TwoWay);

        public static readonly BindableProperty KeyboardProperty =
            BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(CustomEditor), Keyboard.Default, BindingMode.TwoWay);

        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(CustomEditor), FontAttributes.None, BindingMode.TwoWay, propertyChanged: OnFontAttributeChanged);
        #endregion
        #region Properties
        public string Text
        {
            get { return(string)GetValue(TextProperty); }

            set
            {
                SetValue(TextProperty, value);
            }
        }

        public bool isEdit
        {
            get { return (bool)GetValue(isEditProperty); }
            set
            {
                SetValue(isEditProperty, value);
            }
        }

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set
            {
                SetValue(MaxLengthProperty, value);
            }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set
            {
                SetValue(PlaceholderProperty, value);
            }
        }

        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set
            {
                SetValue(IsPasswordProperty, value);
            }
        }

        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set
            {
                SetValue(KeyboardProperty, value);
            }
        }

        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set
            {
                SetValue(FontAttributesProperty, value);
            }
        }
        #endregion

        public CustomEditor()
        {
            InitializeComponent();
            // Only the inner root gets this context, so the outer BindingContext of the view stays
            // free for the page's own bindings.
            root.BindingContext = this;
            TextField = this.textField;
        }

        private void TapGestureRecognizerTapped(object sender, EventArgs e)
        {
            Image image = (Image)sender;

            // Opacity serves as the button's state: 1 means there is text to clear. At opacity 0
            // the image stays in the layout and still takes taps, which then just focus the
            // editor.
            if (image.Opacity == 1)
            {
                textField.Unfocus();
                // Clearing the text raises textFieldTextChanged, so OnTextChanged subscribers also
                // see the change to empty.
                textField.Text = "";
                image.Opacity = 0;
            }
            else
            {
                textField.Focus();
            }
        }

        #region Events

        public event EventHandler OnTextChanged;
        private void textFieldTextChanged(object sender, TextChangedEventArgs e)
        {
            Editor ed = (Editor)sender;
            if (isEdit)
            {
                // Whitespace-only text counts as empty, so for "   " the clear button stays
                // hidden.
                if (string.IsNullOrWhiteSpace(e.NewTextValue))
                {
                    textClearButton.Opacity = 0;
                }
                else
                {
                    textClearButton.Opacity = 1;
                }
            }
            else
            {
                // When isEdit is false the button is taken out of layout, not just made
                // transparent.
                textClearButton.IsVisible = false;
            }
            OnTextChanged?.Invoke(sender, e);
        }
        public event EventHandler OnFocused;
        private void textFieldTextFocus(object sender, FocusEventArgs e)
        {
            OnFocused?.Invoke(sender, e);
            // OnTextChanged is also raised on focus with FocusEventArgs, so handlers must not
            // assume TextChangedEventArgs.
            OnTextChanged?.Invoke(sender, e);
        }
        public event EventHandler OnTextCompleted;
        private void EntryTextCompleted(object sender, EventArgs e)
        {
            OnTextCompleted?.Invoke(sender, e);
        }

        private static void OnFontAttributeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only exactly Bold picks the bold style; a combination such as Bold | Italic falls to
            // the regular one. Both keys must be present in the application resources.
            if ((FontAttributes)newValue == FontAttributes.Bold)
            {
                ((CustomEditor)bindable).textField.Style = (Style)Application.Current.Resources["TitilliumBold"];
            }
            else
            {
                ((CustomEditor)bindable).textField.Style = (Style)Application.Current.Resources["TitilliumRegular"];
            }
        }
        #endregion
    }
    /// <summary>
    /// Editor subclass that carries its own isEdit flag, default true.
    /// </summary>
    public class CustomEditorControl : Editor
    {
        public static readonly BindableProperty isEditProperty =
            BindableProperty.Create(nameof(isEdit), typeof(bool), typeof(CustomEditorControl), true, BindingMode.TwoWay);
        public bool isEdit
        {
            get { return (bool)GetValue(isEditProperty); }
            set
            {
                SetValue(isEditProperty, value);
                // With no argument, the caller's name fills in "isEdit", so PropertyChanged fires
                // on every assignment, even when SetValue found the value unchanged.
                OnPropertyChanged();
            }
        }

    }
    /// <summary>
    /// Adds no members of its own; it only provides a separate Label type.
    /// </summary>
    public class CustomLabel : Label
    {

    }
}
