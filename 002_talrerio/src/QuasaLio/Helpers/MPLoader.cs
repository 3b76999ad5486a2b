/*
 * Shows or hides the app-wide loader through the shared AppLoaderViewModel. Showing always
 * replaces the label text with the message, and hiding clears the label to an empty string.
 */
using talrerio.im.Controls;

namespace QuasaLio.Helpers
{
    public class MPLoader
    {
        public static void ShowLoader(string message = "") {
            if (!AppLoaderViewModel.Instance.LoaderVisibility) {
				AppLoaderViewModel.Instance.LoaderVisibility = true;
			}
			AppLoaderViewModel.Instance.LoadingLabelText = message;
        }
		public static void HideLoader() {
			if (AppLoaderViewModel.Instance.LoaderVisibility) {
				AppLoaderViewModel.Instance.LoaderVisibility = false;
			}
			AppLoaderViewModel.Instance.LoadingLabelText = "";
		}
    }
}
