/*
 * Shows modal alerts inside the current page's own alert container and returns a task that
 * completes when a button is tapped. One lazily created instance keeps a single pending
 * TaskCompletionSource. Each DisplayAlert call replaces that source and wires the dialog's button
 * events to handlers that complete it. It then places the dialog in the container of the top page
 * on the navigation stack.
 */
using System;
using System.Threading.Tasks;
using talrerio.im.Controls;
using Xamarin.Forms;

namespace talrerio.im.Helpers
{
    public class CustomAlertManager
    {
        private static CustomAlertManager _instance;
        private static readonly object padlock = new object();

        public static CustomAlertManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (padlock)
                    {
                        if (_instance == null)
                        {
                            _instance = new CustomAlertManager();
                        }
                        

                    }
                }
                return _instance;
            }
        }


        /// <summary>
        /// Only the latest call's source is held; a handler completes whichever source is current
        /// when its button fires.
        /// </summary>
        private TaskCompletionSource<bool> _dialogCompletionSource;

        /// <summary>
        /// Accept-only variant: the task completes when accept is tapped, and the true result is
        /// hidden behind the plain Task.
        /// </summary>
        public Task DisplayAlert(string title, string message, string accept)
        {
            _dialogCompletionSource = new TaskCompletionSource<bool>();

            var dialogContainer = GetDialogContainer();

            if (dialogContainer != null)
            {
                var dialog = new CustomAlert(title, message, accept, null);

                // The two-way binding ties the container's visibility to the dialog's, so when the
                // dialog hides itself the container hides with it.
                dialogContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", BindingMode.TwoWay, source: dialog));

                dialog.AcceptHandler += AcceptHandler;

                dialogContainer.Content = dialog;
                dialogContainer.IsVisible = true;

                dialog.IsVisible = true;
                dialog.ShowAlert();
            }

            return _dialogCompletionSource.Task;
        }


        /// <summary>
        /// Resolves true on accept and false on cancel; with no container found, nothing is shown
        /// and nothing here completes the task.
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            _dialogCompletionSource = new TaskCompletionSource<bool>();

            var dialogContainer = GetDialogContainer();

            if (dialogContainer != null)
            {
                var dialog = new CustomAlert(title, message, accept, cancel);

                dialogContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", BindingMode.TwoWay, source:dialog));

                dialog.CancelHandler += CancelHandler;
                dialog.AcceptHandler += AcceptHandler;

                dialogContainer.Content = dialog;
                dialog.ShowAlert();
            }

            return _dialogCompletionSource.Task;
        }

        void AcceptHandler(object sender, EventArgs e)
        {
            _dialogCompletionSource.SetResult(true);
        }

        void CancelHandler(object sender, EventArgs e)
        {
            _dialogCompletionSource.SetResult(false);
        }

        /// <summary>
        /// Looks only at the top page of MainPage's navigation stack; an empty stack, a null along
        /// the chain, or a top page that is not a BasePage yields null.
        /// </summary>
        ContentView GetDialogContainer()
        {

            if (Application.Current.MainPage?.Navigation?.NavigationStack?.Count > 0)
            {

                var index = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;

                var currentPage = Application.Current.MainPage.Navigation.NavigationStack[index] as BasePage;

                if (currentPage != null)
                {
                    return currentPage.CustomAlertContainer;
                }

            }
            return null;
        }
    }
}
