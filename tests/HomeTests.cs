// HomePage as a user meets it: the tiles follow the user's permissions and the location's type, and the header's
// location picker changes them; logout is refused while offline transactions are queued; the periodic sync runs at
// the user's sync period through the host's background service.
using System;
using System.IO;
using System.Linq;
using Matcha.BackgroundService;
using Xunit;
using OfflineTransaction = talrerio.im.Db_Entity.OfflineTransaction;

namespace QuasaLio.Tests
{
    [Collection("App")]
    public class HomeTests
    {
        readonly AppFixture app;
        public HomeTests(AppFixture app) => this.app = app;

        bool Enabled(string tile) => ((Xamarin.Forms.Button)app.Screen().Find(tile, "button").Element).IsEnabled;

        /// <summary>From HomePage: issue the item on ItemDetails, then back to HomePage.</summary>
        void Issue(string item, int qty)
        {
            app.Do("tap issueButton", "tap searchButton", "row " + item, "type Qty " + qty, "tap issueItemButton");
            Assert.True(app.Until(() => app.Page is talrerio.im.ItemSearchPage, 20), app.Shown());
            app.Do("back", "back");
        }

        [Fact]
        public void TilesFollowThePermissionsAndTheLocationType()
        {
            app.At("Main Store Room");   // alice, all rights, at a store room
            Assert.True(Enabled("issueButton") && Enabled("destockButton") && Enabled("transferButton"), app.Shown());
            Assert.False(Enabled("replenishmentButton"));
            if (!app.Ui(() => talrerio.im.Helpers.ConfigurationManager.Instance.Configuration.SyncedLocationList.Any(l => l._Mnemonic == "FREE1")))
            {
                app.Do("tap 2", "tap OtherLocationEntry/touchView", "row UDFListView Line 1 Free Issue", "tap UDFListDoneButton", "tap Close");
                Assert.True(app.Until(() => app.Page is talrerio.im.HomePage, 60), app.Shown());
            }
            app.Do("tap pickerTouchView", "row PickerListView Line 1 Free Issue");
            Assert.False(Enabled("issueButton") || Enabled("returnButton") || Enabled("destockButton"), app.Shown());
            Assert.True(Enabled("replenishmentButton"));
            app.Do("tap pickerTouchView", "row PickerListView Main Store Room");
            Assert.True(Enabled("issueButton") && !Enabled("replenishmentButton"), app.Shown());

            app.LoginAs("bob", "bob123");   // at a store room of the company tree; no destock, restock or transfer rights
            Assert.True(Enabled("issueButton") && Enabled("recieveButton"), app.Shown());
            Assert.False(Enabled("destockButton") || Enabled("supplimentalRestockButton") || Enabled("transferButton") || Enabled("replenishmentButton"), app.Shown());
        }

        [Fact]
        public void LogoutIsRefusedWhileOfflineTransactionsAreQueued()
        {
            app.At("Main Store Room");
            app.Do("offline");
            Issue("W-100", 1);
            app.Do("tap Log Out");
            Assert.True(app.Until("You cannot log out because there are failed transactions for these locations: Main Store Room", 10), app.Shown());
            app.Do("answer ok", "online");
            Assert.True(app.Until(() => app.Rows<OfflineTransaction>().Count == 0, 60), app.Shown());
            app.Do("tap Log Out");
            Assert.True(app.Until(() => app.Page is talrerio.im.LoginPage, 10), app.Shown());
        }

        [Fact]
        public void ThePeriodicSyncRunsAtTheUsersSyncPeriod()
        {
            app.At("Main Store Room");
            Assert.True(BackgroundAggregatorService.IsRunning);
            Assert.Equal(TimeSpan.FromMinutes((int)app.ServerState()["Settings"]["MobileAppSyncPeriod"]), talrerio.im.Android.PeriodicWebCall.GetInstance(0).Interval);
            int Calls() => File.ReadAllLines(app.ServerLog).Count(l => l.Contains("deltainventory page 1"));
            var before = Calls();
            app.Ui(() => BackgroundAggregatorService.RunNowAsync());   // what the service's timer does each period
            Assert.True(Calls() > before);
        }
    }
}
