/*
 * Draws an on/off switch as an image that the user taps. A tap flips the bindable IsToggled
 * property, swaps the image between the green "on" and grey "off" pictures, and raises EventToggle
 * with the new state. Setting IsToggled from code or through a two-way binding also refreshes the
 * image, through the property-changed callback and the setter, but does not raise EventToggle.
 */
using QuasaLio;
using Plugin.Settings;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im.Controls
{
    public partial class CustomSwitchView : ContentView
    {
        /// <summary>
        /// Raised only from a tap on the image, after IsToggled and the image have been updated.
        /// </summary>
        public event EventHandler<ToggledEventArgs> EventToggle;

        public string Automation
        {
            get { return (string)GetValue(AutomationProperty); }
            set { SetValue(AutomationProperty, value); }
        }

        /// <summary>
        /// These properties are static fields, so all controls share one registered
        /// BindableProperty each.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty =
           BindableProperty.Create("IsToggled", typeof(bool), typeof(CustomSwitchView), false, BindingMode.TwoWay,
               propertyChanged: (bindable, oldValue, newValue) => ((CustomSwitchView)bindable).UpdateToggleButton());

        /// <summary>
        /// Plain string property with an empty default and no change callback, so nothing in this
        /// class reacts when it changes.
        /// </summary>
        public static readonly BindableProperty AutomationProperty =
           BindableProperty.Create("Automation", typeof(string), typeof(CustomSwitchView), string.Empty, BindingMode.TwoWay);

        public CustomSwitchView()
		{
			InitializeComponent ();

            OnToggleImage();
        }

        private void OnToggleImage()
        {
            // This constructor takes a callback that receives the tapped view and a parameter;
            // OnToggleTap gets both and uses neither.
            toggleImage.GestureRecognizers.Add(new TapGestureRecognizer(OnToggleTap));
        }

        private void OnToggleTap(View arg1, object arg2)
        {
            IsToggled = !IsToggled;
            UpdateToggleButton();
            EventToggle?.Invoke(this, new ToggledEventArgs(IsToggled));
        }

        public bool IsToggled
        {
            get { return (bool)GetValue(IsToggledProperty); }
            set
            {
                SetValue(IsToggledProperty, value);
                UpdateToggleButton();
            }
        }

        private void UpdateToggleButton()
        {
            if (IsToggled)
            {
                toggleImage.Source = "green_on_switch.png";
            }
            else
            {
                toggleImage.Source = "grey_off_switch.png";
            }
        }

    }
}
