// The settings page (company, default and other locations, scanner switches, notification toggles, close with a
// sync) and the sync screen (sync all group by group, a failed group retried).
using System;
using System.Linq;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.BusinessLayer.ViewModels;
using Xunit;

namespace QuasaLio.Tests
{
    /// <summary>
    /// This class shares the "App" collection's fixture, so the settings it changes are restored
    /// before each test ends.
    /// </summary>
    [Collection("App")]
    public class SettingsSyncTests
    {
        readonly AppFixture app;
        public SettingsSyncTests(AppFixture app) => this.app = app;

        /// <summary>
        /// Reads alice's _Notifications on the server as strings. It is polled because notification
        /// toggles reach the server before Close is pressed.
        /// </summary>
        string[] AliceNotifications() => app.ServerState()["Users"].First(u => (string)u["UserName"] == "alice")["_Notifications"].Select(n => (string)n).ToArray();

        [Fact]
        public void ChoicesAreKeptAndTheCloseSyncsTheNewLocations()
        {
            app.LoginAs("alice", "alice123");
            // A different company is picked first; its location list must be reloaded from the
            // server, which the West Service Van entry confirms.
            app.Do("tap 2", "pick companyPicker Acme West Plant");   // the home header's gear
            Assert.True(app.Until("picker locationPicker: West Service Van", 20), app.Shown());   // that company's locations, from the server
            // The test switches back to Acme Industrial, then sets the locations, three switches
            // and the Return notification in one sequence.
            app.Do("pick companyPicker Acme Industrial", "pick locationPicker Main", "tap OtherLocationEntry", "row UDFListView North", "tap UDFListDoneButton",
                "toggle batchMode", "toggle quickScan", "toggle BluetoothScanfob", "tap notificationButton", "toggle Return");
            Assert.True(app.Until(() => AliceNotifications().Contains("Mobile Return"), 10));
            app.Do("tap generalButton", "tap Close");
            Assert.True(app.Until(() => app.Page is talrerio.im.HomePage, 60), app.Shown());
            Assert.Contains("lblStockingLocation: Main Store Room", app.Shown());
            var synced = app.ServerState()["Locations"].Where(l => (string)l["Mnemonic"] == "MAIN" || (string)l["Mnemonic"] == "NORTH").Select(l => (Guid)l["ID"]).ToList();
            // Local inventory location IDs, limited to MAIN and NORTH, must equal both, so each
            // synced location brought in rows; Distinct and Where keep other locations out.
            Assert.Equal(synced.OrderBy(x => x), app.Rows<Inventory>().Select(i => i.InventoryLocationID).Distinct().Where(synced.Contains).OrderBy(x => x));

            app.Do("tap 2");
            var shown = app.Shown();
            // Reopening the settings must show every choice made above.
            foreach (var kept in new[] { "picker locationPicker: Main Store Room", "North Store Room", "switch batchMode: off", "switch quickScan: on", "switch BluetoothScanfob: on" })
                Assert.Contains(kept, shown);
            // Everything is toggled back, and Return is switched off again, so later tests in the
            // shared collection see the earlier settings.
            app.Do("toggle batchMode", "toggle quickScan", "toggle BluetoothScanfob", "tap notificationButton", "toggle Return", "tap Close");
            Assert.True(app.Until(() => app.Page is talrerio.im.HomePage && !AliceNotifications().Contains("Mobile Return"), 30), app.Shown());
        }

        [Fact]
        public void SyncAllFillsTheGroupsAndAFailedGroupIsRetried()
        {
            app.LoginAs("alice", "alice123");
            app.Do("tap 2", "tap refreshButton", "answer yes");
            Assert.True(app.Until(() => app.Page is talrerio.im.SyncApiView, 20), app.Shown());
            // The group objects are captured once. Sync updates these same objects, so later reads
            // of IsFailed and IsSuccessFull show its progress.
            var groups = app.Ui(() => ((SyncApiViewModel)app.Page.BindingContext).SyncTemplateSource.ToList());

            app.Do("offline", "tap Sync All");
            // A group counts as finished only when it is also no longer busy, so the wait does not
            // stop on a group still retrying.
            Assert.True(app.Until(() => groups.All(g => g.IsFailed && !g.IsBusy), 30), app.Shown());
            app.Do("online");
            // the refresh icon of the failed Inventory row runs this command
            app.Ui(() => ((SyncApiViewModel)app.Page.BindingContext).DownloadDataCommand.Execute(groups[2]));
            // Only the retried group succeeds; group 0 stays failed, showing that the command
            // downloads just the group passed to it.
            Assert.True(app.Until(() => groups[2].IsSuccessFull, 30), app.Shown());
            Assert.True(groups[0].IsFailed);

            app.Do("tap Sync All");
            Assert.True(app.Until(() => groups.All(g => g.IsSuccessFull), 60), app.Shown());
            // Equal bounds on each group mean all of its calls ran.
            Assert.All(groups, g => Assert.Equal(g.UpperBound, g.LowerBound));   // every call of every group counted
            Assert.Equal(app.ServerState()["Companies"].Count(), app.Rows<Company>().Count);
        }
    }
}
