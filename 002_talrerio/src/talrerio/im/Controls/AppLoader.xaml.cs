/*
 * Shows an application-wide loading overlay whose state lives in the shared
 * AppLoaderViewModel.Instance. The constructor binds three bindable properties to that view model,
 * and their change callbacks drive a bar named progress and a percent label. Turning the loader on
 * starts an endless indeterminate sweep of the bar, while each Progress change stops the sweep and
 * sets a fixed width. Hiding resets the view model, which flows back through the bindings, and
 * then stops the animation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im.Controls
{
    /// <summary>
    /// ALLOWS:
    /// Using the base control to display activity indicator and not to allow anything else to be done throughout application.
    /// <see cref="AppLoaderViewModel"/>
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppLoader : ContentView
    {
        /// <summary>
        /// The single animation name that the start, the running checks and the aborts all share;
        /// changing it in only one place would leave a sweep that can no longer be stopped.
        /// </summary>
        private static readonly string ProgressAnimationName = "setProgress";

        //Dependency Property for Progress
        public static readonly BindableProperty ProgressProperty =
        BindableProperty.Create(propertyName: "Progress",
                                returnType: typeof(int),
                                declaringType: typeof(AppLoader),
                                defaultValue: 0, defaultBindingMode: BindingMode.TwoWay,
                                propertyChanged: OnProgressChanged);

        //Dependency Property for LoaderVisibility
        public bool LoaderVisibility
        {
            get { return (bool)GetValue(LoaderVisibilityProperty); }
            set { SetValue(LoaderVisibilityProperty, value); }
        }
        public static readonly BindableProperty LoaderVisibilityProperty =
        BindableProperty.Create(propertyName: "LoaderVisibility",
                                returnType: typeof(bool),
                                declaringType: typeof(AppLoader),
                                defaultValue: false, defaultBindingMode: BindingMode.TwoWay,
                                propertyChanged: OnLoaderVisibilityChanged);

        //Dependency Property for ProgressVisibility
        public bool ProgressVisibility
        {
            get { return (bool)GetValue(ProgressVisibilityProperty); }
            set { SetValue(ProgressVisibilityProperty, value); }
        }
        public static readonly BindableProperty ProgressVisibilityProperty =
        BindableProperty.Create(propertyName: "ProgressVisibility",
                                returnType: typeof(bool),
                                declaringType: typeof(AppLoader),
                                defaultValue: false, defaultBindingMode: BindingMode.TwoWay,
                                propertyChanged: OnProgresssVisibilityChanged);


        public AppLoader()
        {
            InitializeComponent();

            //Assinging Binding Context
            root.BindingContext = AppLoaderViewModel.Instance;

            //Defining binding for Loading
            SetBinding(LoaderVisibilityProperty, new Binding(nameof(AppLoaderViewModel.LoaderVisibility), BindingMode.Default, null, null, null, AppLoaderViewModel.Instance));
            // BindingMode.Default falls back to each property's TwoWay default, so the control and
            // the view model stay in step; the explicit source makes these bindings ignore the
            // control's own BindingContext.
            SetBinding(ProgressProperty, new Binding(nameof(AppLoaderViewModel.Progress), BindingMode.Default, null, null, null, AppLoaderViewModel.Instance));

            SetBinding(ProgressVisibilityProperty, new Binding(nameof(AppLoaderViewModel.ProgressPercentVisibility), BindingMode.Default, null, null, null, AppLoaderViewModel.Instance));
        }

        static void OnLoaderVisibilityChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool)newValue == true)
            {
                ((AppLoader)bindable).ShowAppLoader();
            }
            else
            {
                ((AppLoader)bindable).HideAppLoader();
            }
        }

        static void OnProgresssVisibilityChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((AppLoader)bindable).UpdateProgressVisibility((bool)newValue);
        }

        void UpdateProgressVisibility(bool isVisible)
        {
            progressPercent.IsVisible = isVisible;

            // Showing the percentage switches to determinate mode, because UpdateProgress(0)
            // aborts the sweep and collapses the bar. Hiding the percentage falls back to the
            // indeterminate sweep.
            if (isVisible)
            {
                UpdateProgress(0);
            }
            else
            {
                StartProgressAnimation();
            }
        }

        static void OnProgressChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((AppLoader)bindable).UpdateProgress((int)newValue);
        }

        void UpdateProgress(int progressValue)
        {
            // Any running sweep is stopped first; otherwise its next frame would overwrite the
            // width set below.
            if (progress.AnimationIsRunning(ProgressAnimationName))
            {
                progress.AbortAnimation(ProgressAnimationName);
            }
            progressPercent.Text = progressValue.ToString() + "%";
            // With AbsoluteLayoutFlags.All the bounds are proportional to the parent: Progress 45
            // gives the label "45%" and a bar 0.45 of the full width at full height. Values
            // outside 0 to 100 are passed through unclamped.
            double progressWidth = progressValue / 100.0;
            AbsoluteLayout.SetLayoutBounds(progress, new Rectangle(0, 0, progressWidth, 1));
            AbsoluteLayout.SetLayoutFlags(progress, AbsoluteLayoutFlags.All);
        }

        void ShowAppLoader()
        {
            StartProgressAnimation();
        }

        void StartProgressAnimation()
        {
            // This guard keeps repeated show calls from stacking a second sweep under the same
            // name.
            if (!progress.AnimationIsRunning(ProgressAnimationName))
            {
                // In each 2000 ms cycle the callback gets a fraction from 0 to 1, so the bar grows
                // linearly from empty to full width; returning true from repeat loops it until
                // AbortAnimation is called.
                progress.Animate(ProgressAnimationName,
                   (arg) =>
                   {
                       AbsoluteLayout.SetLayoutBounds(progress, new Rectangle(0, 0, arg, 1));
                       AbsoluteLayout.SetLayoutFlags(progress, AbsoluteLayoutFlags.All);
                   },
                   rate: 1,
                   length: 2000,
                   easing: Easing.Linear,
                   finished: null,
                   repeat: () => { return true; }
                   );
            }
        }

        void HideAppLoader()
        {
            // These resets push back through the bindings: Progress 0 collapses the bar, and
            // turning the percentage off can restart the sweep through UpdateProgressVisibility,
            // so the abort below has to come after them.
            AppLoaderViewModel.Instance.LoadingLabelText = "";
            AppLoaderViewModel.Instance.Progress = 0;
            AppLoaderViewModel.Instance.ProgressPercentVisibility = false;
            if (progress.AnimationIsRunning(ProgressAnimationName))
            {
                progress.AbortAnimation(ProgressAnimationName);
            }
        }
    }
}
