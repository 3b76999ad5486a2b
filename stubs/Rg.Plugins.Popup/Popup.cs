// Stand-in for the Rg.Plugins.Popup package (not served by NuGet): popups are pages on Xamarin.Forms' own modal stack, closed through its modal navigation.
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
        public PopupPage() { BackgroundColor = Color.FromRgba(0, 0, 0, 0.5); }

        public bool HasKeyboardOffset { get; set; } = true;
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PopAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new ModalPopupNavigation();
    }

    /// <summary>Call on the UI thread, like any navigation. The popup stack is the PopupPages of the modal stack.</summary>
    internal sealed class ModalPopupNavigation : IPopupNavigation
    {
        static INavigation Navigation =>
            Application.Current?.MainPage?.Navigation ?? throw new InvalidOperationException("Popups need Application.Current.MainPage.");

        public IReadOnlyList<PopupPage> PopupStack =>
            Application.Current?.MainPage?.Navigation?.ModalStack?.OfType<PopupPage>().ToList() ?? new List<PopupPage>();

        public async Task PopAsync(bool animate = true)
        {
            var navigation = Navigation;
            if (navigation.ModalStack.LastOrDefault() is PopupPage) await navigation.PopModalAsync(animate);
        }
    }
}
