// Stand-in for the Rg.Plugins.Popup package (not served by NuGet): popups shown and closed through Xamarin.Forms' own modal navigation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>A ContentPage shown modally over a dimmed background.</summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty HasKeyboardOffsetProperty =
            BindableProperty.Create(nameof(HasKeyboardOffset), typeof(bool), typeof(PopupPage), true);

        public PopupPage() { BackgroundColor = Color.FromRgba(0, 0, 0, 0.5); }

        public bool HasKeyboardOffset
        {
            get => (bool)GetValue(HasKeyboardOffsetProperty);
            set => SetValue(HasKeyboardOffsetProperty, value);
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new ModalPopupNavigation();
    }

    /// <summary>Call on the UI thread, like any navigation. Popups closed some other way (e.g. the back button) drop out of the stack.</summary>
    internal sealed class ModalPopupNavigation : IPopupNavigation
    {
        readonly List<PopupPage> stack = new List<PopupPage>();

        static INavigation Navigation =>
            Application.Current?.MainPage?.Navigation ?? throw new InvalidOperationException("Popups need Application.Current.MainPage.");

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                var modal = Application.Current?.MainPage?.Navigation?.ModalStack;
                if (modal != null) stack.RemoveAll(p => !modal.Contains(p));
                return stack.ToList();
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            var navigation = Navigation;
            stack.Add(page);
            return navigation.PushModalAsync(page, animate);
        }

        public async Task PopAsync(bool animate = true)
        {
            var navigation = Navigation;
            var top = PopupStack.LastOrDefault() ?? navigation.ModalStack.LastOrDefault() as PopupPage;
            if (top == null) return;
            stack.Remove(top);
            if (navigation.ModalStack.LastOrDefault() == top) await navigation.PopModalAsync(animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            while (PopupStack.Count > 0) await PopAsync(animate);
        }
    }
}
