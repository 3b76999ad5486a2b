// Receive and transfer as a user meets them on the seeded data: the requisitions of the location on ReceiveSearchPage,
// received on ReceivePage (restock RR-1001 at MAIN, inbound transfer TR-2001 at NORTH), the outbound transfer TR-2002
// shipped from NORTH, and a new transfer requisition made on TransferRequisition; the server's requisitions change.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using talrerio.im.Helpers;
using Xunit;

namespace QuasaLio.Tests
{
    /// <summary>Brings alice to a store room with MAIN and NORTH synced and batch mode off, through the app's own pages.</summary>
    static class StoreRoom
    {
        /// <summary>
        /// Main and North are compared with the server's SourceInventoryLocationID and
        /// DestinationInventoryLocationID and with local Inventory.InventoryLocationID values, so
        /// they must equal the seeded location IDs.
        /// </summary>
        public static readonly Guid Main = Guid.Parse("10000000-0000-0000-0000-000000000001");
        public static readonly Guid North = Guid.Parse("10000000-0000-0000-0000-000000000002");

        /// <summary>
        /// At logs in every time, then opens the settings only when MAIN or NORTH is not yet synced
        /// or batch mode is on. A run that already left the app in that state skips the settings
        /// and the sync. It ends by choosing the named stocking location on the home header and
        /// asserting the header shows it.
        /// </summary>
        public static void At(this AppFixture app, string name)
        {
            app.LoginAs("alice", "alice123");
            // SyncedLocationList can be null; the null-conditional and the empty list make that
            // case count as locations missing instead of throwing.
            var synced = app.Ui(() => ConfigurationManager.Instance.Configuration.SyncedLocationList?.Select(l => l._Mnemonic).ToList()) ?? new System.Collections.Generic.List<string>();
            bool locations = synced.Contains("MAIN") && synced.Contains("NORTH");
            if (!locations || app.Ui(() => Settings.BatchMode))
            {
                app.Do("tap 2");   // the header's settings gear
                Assert.True(app.Until(() => app.Page is talrerio.im.SettingPage, 20), app.Shown());
                if (!locations)
                {
                    // Main is made the default location first. North's row is tapped only when the
                    // screen does not already show a quoted North Store Room entry, so a North
                    // that is already chosen is not tapped again.
                    app.Do("pick locationPicker Main", "tap OtherLocationEntry/touchView");
                    if (!app.Shown().Contains("\"North Store Room")) app.Do("row UDFListView North");
                    app.Do("tap UDFListDoneButton");
                }
                // A toggle flips the switch, so batch mode is read first and toggled only when it
                // is on; afterwards it is off either way.
                if (app.Ui(() => Settings.BatchMode)) app.Do("toggle batchMode");
                app.Do("tap Close");
                // Close starts a sync, which is why the wait for HomePage is as long as 60
                // seconds.
                Assert.True(app.Until(() => app.Page is talrerio.im.HomePage, 60), app.Shown());
                // the sync of the chosen locations (stock and requisitions of NORTH) has come in
                Assert.True(app.Until(() => app.Rows<Inventory>().Any(i => i.InventoryLocationID == North) && app.Rows<TransferRequisitionLine>().Any(), 90), app.Shown());
            }
            // The picker is opened only when the header shows a different location, so an already
            // chosen location is not picked twice.
            if (!app.Shown().Contains("lblStockingLocation: " + name))
                app.Do("tap pickerTouchView", "row PickerListView " + name);
            Assert.Contains("lblStockingLocation: " + name, app.Shown());
        }

        /// <summary>
        /// Reads a fresh ServerState snapshot on every call; First throws when no requisition has
        /// that number, which fails the calling test.
        /// </summary>
        public static JObject Requisition(this AppFixture app, string set, string number) =>
            (JObject)app.ServerState()[set].First(r => (string)r["RequisitionNo"] == number);

        /// <summary>
        /// Matches on RestockRequisitionID, or on TransferRequisitionID when a line has no
        /// RestockRequisitionID, so one helper serves both line sets. Sorting by LineNum lets
        /// callers compare against ordered arrays such as { 2.0, 2.0 }.
        /// </summary>
        public static JObject[] Lines(this AppFixture app, string set, JObject requisition) =>
            app.ServerState()[set].Cast<JObject>().Where(l => (string)(l["RestockRequisitionID"] ?? l["TransferRequisitionID"]) == (string)requisition["ID"]).OrderBy(l => (int)l["LineNum"]).ToArray();

        /// <summary>
        /// Resolves the requisition's StatusID through CodeTypeSystems to its Code, giving strings
        /// such as "Completed", "InProgress" or "Released".
        /// </summary>
        public static string State(this AppFixture app, JObject requisition) =>
            (string)app.ServerState()["CodeTypeSystems"].First(c => (string)c["ID"] == (string)requisition["StatusID"])["Code"];

        public static JObject LastTransaction(this AppFixture app, string type) =>
            (JObject)app.ServerState()["Transactions"].Last(t => (string)t["@TransactionType"] == type);
    }

    /// <summary>
    /// All classes in the "App" collection share one AppFixture, and xUnit does not run them in
    /// parallel. Each test therefore starts from whatever page and server state the previous one
    /// left.
    /// </summary>
    [Collection("App")]
    public class ReceiveTransferTests
    {
        readonly AppFixture app;
        public ReceiveTransferTests(AppFixture app) => this.app = app;

        [Fact]
        public void ReceivesTheRestockRequisitionWithOpenQuantitiesNoteAndUdf()
        {
            app.At("Main Store Room");
            // The search button lists the requisitions that can be received at the current
            // location.
            app.Do("tap recieveButton", "tap searchButton");
            Assert.True(app.Until("RR-1001", 20), app.Shown());
            // Typing "TR-" has to hide RR-1001, which shows that the search bar filters on the
            // requisition number; "RR-10" then brings the row back so it can be opened.
            app.Do("type searchBar TR-");
            Assert.DoesNotContain("RR-1001", app.Shown());
            app.Do("type searchBar RR-10", "row RR-1001");
            Assert.True(app.Until(() => app.Page is talrerio.im.ReceivePage, 20), app.Shown());
            // Going by the assertions below, OpenButton fills each line with its open quantity:
            // both lines end with 0 open, and the posted items are F-300=6 and T-400=20.
            app.Do("tap OpenButton", "type _notes received at dock", "type <customEntryUDF>k__BackingField PS-778", "tap RecieveButton");
            Assert.True(app.Until("Receive successful", 20), app.Shown());
            // back on the list, which no longer offers the completed requisition
            Assert.True(app.Until(() => app.Page is talrerio.im.ReceiveSearchPage && app.Shown().Contains("No requisitions found"), 20), app.Shown());

            var rr = app.Requisition("RestockRequisitions", "RR-1001");
            Assert.Equal("Completed", app.State(rr));
            // Every line must have 0 open, meaning each line was received in full and not just the
            // requisition's status changed.
            Assert.All(app.Lines("RestockRequisitionLines", rr), l => Assert.Equal(0, (double)l["OpenReceiveQuantity"]));
            var tx = app.LastTransaction("RestockReceive");
            Assert.Equal("received at dock", (string)tx["@Note"]);
            // The JSONPath filter picks the UDF whose property is literally named "@Name" and
            // equals Packing Slip, then reads its "@Value".
            Assert.Equal("PS-778", (string)tx.SelectToken("Udfs.Udf[?(@.@Name=='Packing Slip')].@Value"));
            // Items are compared as "number=quantity" strings, in the order the transaction lists
            // them.
            Assert.Equal(new[] { "F-300=6", "T-400=20" }, tx.SelectTokens("TransactionItems.TransactionItem[*]").Select(i => (string)i["@ItemNumber"] + "=" + (double)i["@TransactionQuantity"]));
        }

        [Fact]
        public void ReceivesPartOfTheInboundTransferAtNorth()
        {
            app.At("North Store Room");
            app.Do("tap recieveButton", "tap searchButton");
            Assert.True(app.Until("TR-2001", 20), app.Shown());
            app.Do("row TR-2001");
            Assert.True(app.Until(() => app.Page is talrerio.im.ReceivePage, 20), app.Shown());
            // W-100 (line 10) 3 of 5; the multiselect UDF Condition chosen from its list
            app.Do("type editQuantiryEntry 3", "type _notes north got it", "tap UDFEntry_Multiselect_0/touchView", "row UDFListView Good", "tap UDFListDoneButton", "tap RecieveButton");
            Assert.True(app.Until("Receive successful", 20), app.Shown());

            var tr = app.Requisition("TransferRequisitions", "TR-2001");
            Assert.Equal("InProgress", app.State(tr));
            Assert.Equal(new[] { 2.0, 2.0 }, app.Lines("TransferRequisitionLines", tr).Select(l => (double)l["OpenReceiveQuantity"]));
            var tx = app.LastTransaction("TransferReceive");
            Assert.Equal("north got it", (string)tx["@Note"]);
            // The multiselect choice is posted as a plain value, "Good".
            Assert.Equal("Good", (string)tx.SelectToken("Udfs.Udf[?(@.@Name=='Condition')].@Value"));
        }

        [Fact]
        public void ShipsTheOutboundTransferFromNorth()
        {
            app.At("North Store Room");
            app.Do("tap transferButton", "tap searchButton", "tap searchButton");
            Assert.True(app.Until("TR-2002", 20), app.Shown());
            // The list row shows the destination, which confirms TR-2002 is outbound from NORTH.
            Assert.Contains("Destination: Main Store Room", app.Shown());
            app.Do("row TR-2002");
            // Shipping uses the same ReceivePage and RecieveButton as receiving; only the tile it
            // was opened from differs.
            Assert.True(app.Until(() => app.Page is talrerio.im.ReceivePage, 20), app.Shown());
            app.Do("tap OpenButton", "type _notes shipped by van", "tap RecieveButton");
            // No success text is awaited here; the return to ReceiveSearchPage is what marks the
            // post as done.
            Assert.True(app.Until(() => app.Page is talrerio.im.ReceiveSearchPage, 20), app.Shown());

            var tr = app.Requisition("TransferRequisitions", "TR-2002");
            // After shipping, nothing is left to transfer and the whole 20 waits to be received at
            // MAIN, so the requisition is InProgress rather than Completed.
            Assert.Equal("InProgress", app.State(tr));
            var line = Assert.Single(app.Lines("TransferRequisitionLines", tr));
            Assert.Equal(0, (double)line["OpenTransferQuantity"]);
            Assert.Equal(20, (double)line["OpenReceiveQuantity"]);
            // The shipment posts a transaction of type "Transfer", separate from the
            // "TransferReceive" type used at the destination.
            Assert.Equal("shipped by van", (string)app.LastTransaction("Transfer")["@Note"]);
        }

        [Fact]
        public void CreatesATransferRequisitionFromNorthToMain()
        {
            app.At("Main Store Room");
            // quickButton on the transfer tile opens a blank TransferRequisition page for a new
            // requisition.
            app.Do("tap transferButton", "tap quickButton");
            Assert.True(app.Until(() => app.Page is QuasaLio.BusinessLayer.TransferRequisition, 20), app.Shown());
            // Only the source is picked. MAIN, the current location, ends up as the destination,
            // as the assertions on DestinationInventoryLocationID show.
            app.Do("pick sourceLocPicker North", "tap SelectItemsButton", "tap searchButton", "row W-100", "type Qty 4", "tap issueItemButton");
            Assert.True(app.Until("The item was added to the transfer", 20), app.Shown());
            app.Do("answer ok");
            Assert.True(app.Until(() => app.Page is QuasaLio.BusinessLayer.TransferRequisition, 20), app.Shown());
            // opening the source list again and keeping the source asks nothing and keeps the item
            app.Do("pick sourceLocPicker North");
            // An empty Alerts list also shows that the earlier "answer ok" dismissed the
            // confirmation.
            Assert.Empty(app.Alerts);
            Assert.Contains("W-100", app.Shown());
            // The due date is a week ahead and is compared later on .Date only, so the time part
            // the server returns does not matter.
            var due = DateTime.Today.AddDays(7);
            // Single() fails if the page holds more than one DatePicker. Setting Date on the UI
            // thread stands in for the dialog.
            app.Ui(() => QuasaLio.Host.Screen.Descendants(app.Page).OfType<Xamarin.Forms.DatePicker>().Single().Date = due);   // as the date dialog sets it
            app.Do("type transactionEditorNotes please send gloves", "type UDFEntry_StringNumber_0 FastFreight", "tap RecieveButton");
            Assert.True(app.Until("created successfully", 20), app.Shown());

            // The new requisition is taken as the last entry in the server's list. Its number must
            // then appear on screen, which ties that entry to this test's post.
            var tr = (JObject)app.ServerState()["TransferRequisitions"].Last();
            Assert.True(app.Until((string)tr["RequisitionNo"], 20), app.Shown());
            Assert.Equal(StoreRoom.North, (Guid)tr["SourceInventoryLocationID"]);
            Assert.Equal(StoreRoom.Main, (Guid)tr["DestinationInventoryLocationID"]);
            Assert.Equal("Released", app.State(tr));
            Assert.Equal(due, ((DateTime)tr["DueDate"]).Date);
            Assert.Equal("please send gloves", (string)tr["Notes"]);
            Assert.Equal("FastFreight", (string)tr.SelectToken("_Udfs[?(@.@Name=='Carrier')].@Value"));
            var line = Assert.Single(app.Lines("TransferRequisitionLines", tr));
            // The line's item is checked by its fixed ID, since the line does not carry the item
            // number.
            Assert.Equal("17000000-0000-0000-0000-000000000001", (string)line["ItemID"]);
            Assert.Equal(4, (double)line["QuantityRequested"]);
            // the app pulled the new requisition into its local tables
            Assert.True(app.Until(() => app.Rows<TransferRequistion>().Any(r => r.RequisitionNo == (string)tr["RequisitionNo"]), 20));
        }

        /// <summary>
        /// Both refusals must post nothing and leave the user on the same page with an alert to
        /// dismiss.
        /// </summary>
        [Fact]
        public void RefusesAReceiveWithoutQuantitiesAndATransferWithoutSource()
        {
            app.At("North Store Room");
            // The transaction count is taken before the attempt, so an unchanged count proves the
            // refused receive sent nothing.
            var posted = app.ServerState()["Transactions"].Count();
            app.Do("tap recieveButton", "tap searchButton");
            Assert.True(app.Until("TR-2001", 20), app.Shown());
            app.Do("row TR-2001");
            Assert.True(app.Until(() => app.Page is talrerio.im.ReceivePage, 20), app.Shown());
            // OpenButton is not tapped, so every line still has no quantity when Receive is
            // pressed.
            app.Do("tap RecieveButton");
            Assert.True(app.Until("Please enter a quantity for at least one item.", 10), app.Shown());
            app.Do("answer ok");
            Assert.Equal(posted, app.ServerState()["Transactions"].Count());

            // A fresh login starts the second case, instead of navigating back from ReceivePage.
            app.LoginAs("alice", "alice123");
            // SelectItemsButton is tapped before any location is picked, so the source check must
            // stop it.
            app.Do("tap transferButton", "tap quickButton", "tap SelectItemsButton");
            Assert.True(app.Until("Please select a source and a destination location.", 10), app.Shown());
            Assert.IsType<QuasaLio.BusinessLayer.TransferRequisition>(app.Page);
            app.Do("answer ok");
        }
    }
}
