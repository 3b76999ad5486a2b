/*
 * Content page whose constructor shows one fixed label inside a stack layout.
 */
namespace QuasaLio.BusinessLayer.Controls
{
    using Xamarin.Forms;

    public class AppHeader : ContentPage
    {
        public AppHeader()
        {
            var stack = new StackLayout();
            stack.Children.Add(new Label { Text = "Hello ContentPage" });
            Content = stack;
        }
    }
}
