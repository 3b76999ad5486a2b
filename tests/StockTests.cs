// Item search, check stock, issue, return, cycle count, destock, supplemental restock and free-issue replenishment as
// a user meets them on the seeded data: from a home tile through OptionSearchPage and ItemSearchPage to the detail
// page; each post changes the server's stock, and the next inventory pull (opening a tile) brings it to the app.
using System;
using System.Linq;
using System.Net.Http;
using Android.App;
using Newtonsoft.Json.Linq;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using talrerio.im.Helpers;
using Xunit;

namespace QuasaLio.Tests
{
    /// <summary>
    /// These helpers read the server's snapshot by item number and location mnemonic, and drive the
    /// app back to a tile so it pulls the changed stock.
    /// </summary>
    static class Stock
    {
        /// <summary>
        /// Single throws on zero or several matches, so item numbers and mnemonics must each be
        /// unique in the seeded data.
        /// </summary>
        static JToken Id(JObject state, string set, string key, string value) => state[set].Single(x => (string)x[key] == value)["ID"];

        /// <summary>The server's inventory row of the item (number) at the location (mnemonic).</summary>
        public static JObject ServerRow(this AppFixture app, string item, string location)
        {
            // A single snapshot is used for both ID lookups and the inventory row, so all three
            // come from the same server state.
            var s = app.ServerState();
            return (JObject)s["Inventory"].Single(i => (string)i["ItemID"] == (string)Id(s, "Items", "ItemNumber", item)
                && (string)i["InventoryLocationID"] == (string)Id(s, "Locations", "Mnemonic", location));
        }

        public static double ServerQty(this AppFixture app, string item, string location = "MAIN") => (double)app.ServerRow(item, location)["Quantity"];

        /// <summary>Back to HomePage and open a tile: OptionSearchPage pulls the inventory; true once the local row matches.</summary>
        public static bool PulledLocally(this AppFixture app, string item, string location, Func<Inventory, bool> shows)
        {
            // The server row is read first to get its ID; the local row is then matched on that
            // ID.
            var row = app.ServerRow(item, location);
            // At most five backs are taken; if HomePage is still not reached, the tile tap is
            // tried anyway.
            for (int i = 0; i < 5 && !(app.Page is talrerio.im.HomePage); i++) app.Do("back");
            app.Do("tap checkStockButton");
            // shows checks the pulled values, such as i.Quantity == before - 3; the result is
            // false after 30 seconds without a match.
            return app.Until(() => app.Rows<Inventory>().Any(i => i.ID == (Guid)row["ID"] && shows(i)), 30);
        }

        /// <summary>Batch mode switched in the settings, as a user does.</summary>
        public static void BatchMode(this AppFixture app, bool on)
        {
            // A toggle flips the switch, so nothing is done when the setting already has the
            // wanted value.
            if (app.Ui(() => Settings.BatchMode) == on) return;
            app.Do("tap 2", "toggle batchMode", "tap Close");
            Assert.True(app.Until(() => app.Page is talrerio.im.HomePage, 60), app.Shown());
        }

        /// <summary>At the free-issue location FREE1 (added to the synced locations in the settings when missing), batch mode on or off.</summary>
        public static void AtFreeIssue(this AppFixture app, bool batch = false)
        {
            // At first, which leaves batch mode off and MAIN and NORTH synced; FREE1 is added
            // afterwards only when missing.
            app.At("Main Store Room");
            if (!app.Ui(() => ConfigurationManager.Instance.Configuration.SyncedLocationList.Any(l => l._Mnemonic == "FREE1")))
            {
                app.Do("tap 2", "tap OtherLocationEntry/touchView", "row UDFListView Line 1 Free Issue", "tap UDFListDoneButton", "tap Close");
                // Waits for inventory rows of that location ID to arrive locally, which shows the
                // Close sync brought the new location in.
                Assert.True(app.Until(() => app.Page is talrerio.im.HomePage && app.Rows<Inventory>().Any(i => i.InventoryLocationID == Guid.Parse("10000000-0000-0000-0000-000000000003")), 60), app.Shown());
            }
            // Batch mode is set after the location sync, because At turns it off.
            app.BatchMode(batch);
            if (!app.Shown().Contains("lblStockingLocation: Line 1 Free Issue")) app.Do("tap pickerTouchView", "row PickerListView Line 1 Free Issue");
        }
    }

    [Collection("App")]
    public class StockTests
    {
        readonly AppFixture app;
        public StockTests(AppFixture app) => this.app = app;

        [Fact]
        public void TilesOpenTheirSearchAndQuickScanTakesScannedOrTypedCodes()
        {
            app.At("Main Store Room");
            // Each tile's search must reach ItemSearchPage with that tile's title and the W-100
            // row; two backs return to HomePage for the next tile.
            foreach (var (tile, title) in new[] { ("issueButton", "Issue"), ("returnButton", "Return"), ("checkStockButton", "Check Stock"),
                ("destockButton", "Destock"), ("supplimentalRestockButton", "Restock"), ("cycleCountButton", "Cycle Count") })
            {
                app.Do("tap " + tile, "tap searchButton");
                Assert.True(app.Until(() => app.Page is talrerio.im.ItemSearchPage && app.Shown().Contains("label: Search (" + title + ")") && app.Shown().Contains("W-100  Nitrile gloves"), 10), app.Shown());
                app.Do("back", "back");
            }
            // the camera scanner hands its code to the page: a known item opens its stock, an unknown one the app's message
            app.Do("tap checkStockButton", "tap quickButton", "scan F-300");
            Assert.True(app.Until(() => app.Page is talrerio.im.CheckStockPage && app.Shown().Contains("Item #: F-300"), 10), app.Shown());
            // An unknown code shows the message and leaves the user on OptionSearchPage.
            app.Do("back", "tap quickButton", "scan ZZZ-999");
            Assert.True(app.Until("Item not found.", 10), app.Shown());
            Assert.IsType<talrerio.im.OptionSearchPage>(app.Page);
            // a Bluetooth scan-fob types the code into the scan field
            app.Do("back", "tap 2", "toggle BluetoothScanfob", "tap Close", "tap checkStockButton", "tap quickButton", "type ScanfobScanEntry W-100");
            Assert.True(app.Until(() => app.Page is talrerio.im.CheckStockPage && app.Shown().Contains("Item #: W-100"), 10), app.Shown());
            // The scan-fob setting is switched back off so other tests in the collection see the
            // usual scan field.
            app.Do("back", "back", "tap 2", "toggle BluetoothScanfob", "tap Close");
        }

        [Fact]
        public void ItemSearchFindsByNumberOrDescriptionKeepsRecentSearchesAndPages()
        {
            app.At("Main Store Room");
            app.Do("tap checkStockButton", "tap searchButton");
            // "No More Data" appears once the list is fully loaded, so the row count below is
            // final.
            Assert.True(app.Until("No More Data", 10), app.Shown());
            var list = app.Screen().Find("nativeListView", "list");
            // The list must hold exactly the local inventory rows at MAIN.
            Assert.Equal(app.Rows<Inventory>().Count(i => i.InventoryLocationID == StoreRoom.Main), list.Rows.Count);
            Assert.Contains("No More Data", app.Screen().Find("loadButton", "button").Text);   // all five on the first page of ten

            app.Do("type searchBar W-100");
            // Searching by item number leaves a single row.
            Assert.StartsWith("1: W-100", app.Screen().Find("nativeListView", "list").Rows.Single());
            // Searching by description text alone also finds a single item.
            app.Do("type searchBar hard hat");
            Assert.StartsWith("1: H-500", app.Screen().Find("nativeListView", "list").Rows.Single());
            app.Do("type searchBar ZZZ-999");
            Assert.True(app.Until("No items found.", 10), app.Shown());

            // the search field offers the last three searches, newest first; one tap runs it again
            app.Do("tap clearButtonParent", "focus searchBar");
            // Rows come in the order of the searches run above, newest first.
            Assert.Equal(new[] { "1: ZZZ-999", "2: hard hat", "3: W-100" }, app.Screen().Find("recentSearchesListView", "list").Rows);
            app.Do("row recentSearchesListView hard hat");
            Assert.StartsWith("1: H-500", app.Screen().Find("nativeListView", "list").Rows.Single());
        }

        [Fact]
        public void CheckStockShowsDetailsMoreDetailsAndOtherLocations()
        {
            app.At("Main Store Room");
            app.Do("tap checkStockButton", "tap searchButton", "row W-100");
            Assert.True(app.Until(() => app.Page is talrerio.im.CheckStockPage, 10), app.Shown());
            var main = app.ServerRow("W-100", "MAIN");
            // The double is formatted with its default string, so a quantity of 40 is expected as
            // "40".
            Assert.Contains("QuantityText/valueField: " + (double)main["Quantity"], app.Shown());
            Assert.Contains("A->1->01", app.Shown());
            app.Do("tap moreDetailsButton");
            Assert.Contains("MoreDetailsMinText/valueField: " + (int)main["Min"], app.Shown());
            Assert.Contains("MoreDetailsMaxText/valueField: " + (int)main["Max"], app.Shown());
            app.Do("tap locButton");
            var shown = app.Shown();
            Assert.Contains("NORTH STORE ROOM (STORE ROOM)", shown);
            // The text is cut from the NORTH heading onward so the quantity found belongs to NORTH
            // and not MAIN; the assertion above ensures the heading exists.
            Assert.Contains("valueField: " + app.ServerQty("W-100", "NORTH"), shown.Substring(shown.IndexOf("NORTH STORE ROOM")));
        }

        [Fact]
        public void IssueToAnotherUserSendsUdfsAndReferences()
        {
            app.At("Main Store Room");
            // The server quantity is read before the issue so the expected drop of 3 can be
            // checked.
            var before = app.ServerQty("W-100");
            app.Do("tap issueButton", "tap searchButton", "row W-100", "tap IssueToButton");
            Assert.True(app.Until(() => app.Page is talrerio.im.UserDetails, 10), app.Shown());
            app.Do("row Carol");
            // Both Carol's quoted name and the first reference field must appear before the
            // references can be opened.
            Assert.True(app.Until(() => app.Shown().Contains("\"Carol Clark\"") && app.Shown().Contains("ReferenceEntry_0"), 10), app.Shown());
            // the references offered are those of Carol's department
            app.Do("tap ReferenceEntry_0/touchView");
            // Only the two references of Carol's department are offered.
            Assert.Equal(new[] { "1: CC-200", "2: CC-210" }, app.Screen().Find("searchList", "list").Rows);
            app.Do("row searchList CC-210", "type Qty 3", "type UDFEntry_StringNumberInteger_0 WO-77",
                "tap UDFEntry_Multiselect_1/touchView", "row UDFListView Lathe", "tap UDFListDoneButton", "tap issueItemButton");
            Assert.True(app.Until("Issued", 10), app.Shown());
            Assert.True(app.Until(() => app.Page is talrerio.im.ItemSearchPage, 15), app.Shown());

            Assert.Equal(before - 3, app.ServerQty("W-100"));
            var tx = app.LastTransaction("Issue");
            // The transaction records the consuming user by username, not by display name.
            Assert.Equal("carol", (string)tx["@ConsumedByUsername"]);
            Assert.Equal("CC-210", (string)tx.SelectToken("Refs.Ref[?(@.@Name=='Cost Center')].@Value"));
            Assert.Equal("WO-77", (string)tx.SelectToken("Udfs.Udf[?(@.@Name=='Work Order')].@Value"));
            Assert.Equal("Lathe", (string)tx.SelectToken("Udfs.Udf[?(@.@Name=='Machine')].@Value"));
            // The app's local stock must then match the server after a pull.
            Assert.True(app.PulledLocally("W-100", "MAIN", i => i.Quantity == before - 3), app.Shown());
        }

        [Fact]
        public void ReturnRaisesTheStock()
        {
            app.At("Main Store Room");
            var before = app.ServerQty("B-200");
            app.Do("tap returnButton", "tap searchButton", "row B-200");
            // The return page shows its "Returned By" field.
            Assert.Contains("Returned By", app.Shown());
            app.Do("type Qty 5", "tap UDFEntry_Multiselect_0/touchView", "row UDFListView Unused", "tap UDFListDoneButton", "tap issueItemButton");
            Assert.True(app.Until("Returned", 10), app.Shown());
            Assert.True(app.Until(() => app.Page is talrerio.im.ItemSearchPage, 15), app.Shown());
            Assert.Equal(before + 5, app.ServerQty("B-200"));
            Assert.Equal("Unused", (string)app.LastTransaction("Return").SelectToken("Udfs.Udf[?(@.@Name=='Return Reason')].@Value"));
            Assert.True(app.PulledLocally("B-200", "MAIN", i => i.Quantity == before + 5), app.Shown());
        }

        [Fact]
        public void EmptyOrZeroQuantityIsRefused()
        {
            app.At("Main Store Room");
            // The transaction count is taken first so the refusals can be shown to post nothing.
            var posted = app.ServerState()["Transactions"].Count();
            // No quantity is typed, which gives the empty-quantity message; 0 then gives the zero
            // message.
            app.Do("tap issueButton", "tap searchButton", "row W-100", "tap issueItemButton");
            Assert.Contains("Please enter a valid quantity.", string.Join("\n", app.Alerts));
            app.Do("answer ok", "type Qty 0", "tap issueItemButton");
            Assert.Contains("The quantity must be greater than zero.", string.Join("\n", app.Alerts));
            app.Do("answer ok");
            // After both refusals the user stays on the item's detail page.
            Assert.IsType<talrerio.im.ItemDetails>(app.Page);
            Assert.Equal(posted, app.ServerState()["Transactions"].Count());
        }

        [Fact]
        public async System.Threading.Tasks.Task AttachmentIsListedAndOpened()
        {
            app.At("Main Store Room");
            app.Do("tap issueButton", "tap searchButton", "row F-300", "tap moreDetailsButton");
            Assert.Contains("F-300 spec sheet Filter specification", app.Shown());
            // The intent count is taken before the tap so that Skip(before).Single() isolates the
            // one intent the tap raised.
            int before = ActivityHost.ExternalIntents.Count;
            app.Do("tap F-300 spec sheet");
            var url = ActivityHost.ExternalIntents.Skip(before).Single().ToString();   // Device.OpenUri: an ACTION_VIEW intent
            Assert.Contains(app.ServerUrl + "/assets/F-300-spec.txt", url);
            using var http = new HttpClient();
            // The linked file must also be served, with its expected content.
            Assert.Contains("MERV 11", await http.GetStringAsync(app.ServerUrl + "/assets/F-300-spec.txt"));
        }

        [Fact]
        public void CycleCountCopiesAllAndCompletes()
        {
            app.At("Main Store Room");
            app.Do("tap cycleCountButton", "tap searchButton", "row W-100");
            Assert.True(app.Until(() => app.Page is talrerio.im.CycleCountDetailsPage, 10), app.Shown());
            // Copy All fills each bin's quantity entry with that bin's quantity on hand; entries
            // show their text in quotes.
            app.Do("tap btnCopyAll");
            var first = app.Screen().Find("BinDetailsListItem_labelQohValue_0", "label").Text;
            var second = app.Screen().Find("BinDetailsListItem_labelQohValue_1", "label").Text;
            Assert.Equal("\"" + first + "\"", app.Screen().Find("BinDetailsListItem_entryQty_0", "entry").Text);
            Assert.Equal("\"" + second + "\"", app.Screen().Find("BinDetailsListItem_entryQty_1", "entry").Text);
            // Only the first bin is overridden with 12; the second keeps its copied value.
            app.Do("type BinDetailsListItem_entryQty_0 12", "type UDFEntry_StringNumberInteger_0 AA", "tap btnCompleteCycleCount");
            Assert.True(app.Until("Cycle count successful", 10), app.Shown());

            // The new total is 12 plus the second bin's copied value; for example, a second bin of
            // "8" gives 20.
            var expected = 12 + double.Parse(second);
            Assert.Equal(expected, app.ServerQty("W-100"));
            Assert.Equal("AA", (string)app.LastTransaction("CycleCount").SelectToken("Udfs.Udf[?(@.@Name=='Counter Initials')].@Value"));
            Assert.True(app.PulledLocally("W-100", "MAIN", i => i.Quantity == expected), app.Shown());
        }

        [Fact]
        public void DestockLowersTheStock()
        {
            app.At("Main Store Room");
            var before = app.ServerQty("B-200");
            app.Do("tap destockButton", "tap searchButton", "row B-200");
            Assert.True(app.Until(() => app.Page is talrerio.im.DestockDetailsPage, 10), app.Shown());
            // The UDF row named "1" is chosen from the multiselect list.
            app.Do("type BinDetailsListItem_entryQty_0 5", "tap UDFEntry_Multiselect_0/touchView", "row UDFListView 1", "tap UDFListDoneButton", "tap btnCompleteDestock");
            Assert.True(app.Until("Destock successful", 10), app.Shown());
            Assert.Equal(before - 5, app.ServerQty("B-200"));
            Assert.True(app.PulledLocally("B-200", "MAIN", i => i.Quantity == before - 5), app.Shown());
        }

        [Fact]
        public void SupplementalRestockRaisesTheStock()
        {
            app.At("Main Store Room");
            var before = app.ServerQty("H-500");
            app.Do("tap supplimentalRestockButton", "tap searchButton", "row H-500");
            Assert.True(app.Until(() => app.Page is talrerio.im.RestockDetails, 10), app.Shown());
            // The restock is 4 into the first bin; the UDF gets the value 2.
            app.Do("type BinDetailsListItem_entryQty_0 4", "type UDFEntry_StringNumberInteger_0 2", "tap btnCompleteRestock");
            Assert.True(app.Until("Restock successful", 10), app.Shown());
            Assert.Equal(before + 4, app.ServerQty("H-500"));
            Assert.True(app.PulledLocally("H-500", "MAIN", i => i.Quantity == before + 4), app.Shown());
        }

        [Fact]
        public void ReplenishCreatesARestockRequisition()
        {
            app.AtFreeIssue();
            // The open restock quantity at FREE1 is read first, since the new requisition adds 100
            // to it.
            var open = (double)app.ServerRow("B-200", "FREE1")["OpenRestockQuantity"];
            // a scanned code opens the same page with the item's preferred supplier
            app.Do("tap replenishmentButton", "tap quickButton", "scan B-200");
            Assert.True(app.Until(() => app.Page is talrerio.im.ReplenishDetails, 10), app.Shown());
            Assert.Contains("PreferredSupplierText/valueField: Fast Parts Ltd", app.Shown());
            app.Do("back", "back", "tap replenishmentButton", "tap searchButton", "row B-200");
            Assert.True(app.Until(() => app.Page is talrerio.im.ReplenishDetails, 10), app.Shown());
            Assert.Contains("PreferredSupplierText/valueField: Fast Parts Ltd", app.Shown());
            app.Do("type entryQty 100", "tap btnReplenish");
            Assert.True(app.Until("Restock created", 10), app.Shown());

            // The new requisition is taken as the last in the server's list and must be alice's.
            var rr = (JObject)app.ServerState()["RestockRequisitions"].Last();
            Assert.Equal("alice", (string)rr["_CreatedBy"]);
            var line = Assert.Single(app.Lines("RestockRequisitionLines", rr));
            Assert.Equal(100, (double)line["QuantityRequested"]);
            Assert.Equal(open + 100, (double)app.ServerRow("B-200", "FREE1")["OpenRestockQuantity"]);
            Assert.True(app.PulledLocally("B-200", "FREE1", i => i.OpenRestockQuantity == open + 100), app.Shown());
        }
    }
}
