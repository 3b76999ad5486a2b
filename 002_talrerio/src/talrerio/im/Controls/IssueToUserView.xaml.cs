/*
 * Shows whom an item was issued to or returned by, with a button whose click handler the caller
 * supplies. The constructor reads the shared configuration. In recent-transactions mode it hides
 * the cross image and wires no handler. Otherwise it attaches the handler, and setUserStatus
 * enables or dims the controls based on connectivity and issue permission.
 */
using System;
using QuasaLio;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConfigurationManager = talrerio.im.Helpers.ConfigurationManager;

namespace talrerio.im.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssueToUserView : ContentView
    {
        private Configuration _configuration;

        public IssueToUserView(string issueUser, EventHandler issueToButtonEvent, string receiveTxt)
        {
            InitializeComponent();
            _configuration = ConfigurationManager.Instance.Configuration;
            Issue.Text = AppResources.IssuedTo;
            // Only the exact value "R" switches the label to returned-by; any other value keeps
            // issued-to, and a null receiveTxt throws here.
            if (receiveTxt.Equals("R"))
                Issue.Text = AppResources.ReturnedBY;
            IssueTo.Text = issueUser;
            // In this mode setUserStatus is never called, so the controls keep their initial
            // enabled and opacity state.
            if (_configuration.TransactionType == TransactionType.RecentTransactions)
            {
                IssueTo.IsCrossImageVisible = false;
            }
            else
            {
                IssueToButton.Clicked += issueToButtonEvent;
                setUserStatus();
            }
        }

        private Common _utility = new Common();

        public void SetIssueToUser(string user)
        {
            IssueTo.Text = user;
        }

        public string GetIssueToUser()
        {
            return IssueTo.Text;
        }

        public void setUserStatus()
        {
            // Both checks must pass; if either fails, both controls are dimmed to 0.2 and
            // disabled.
            if ((_utility.IsConnectedToInternet()) && (_utility.CanIssueTo()))
            {
                IssueToButton.Opacity = 100;
                IssueTo.Opacity = 100;
                IssueTo.IsEnabled = true;
                IssueToButton.IsEnabled = true;
            }
            else
            {
                IssueTo.Opacity = 0.2;
                IssueTo.IsEnabled = false;
                IssueToButton.Opacity = 0.2;
                IssueToButton.IsEnabled = false;
            }
        }
    }
}
