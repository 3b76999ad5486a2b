// Batches as a user builds them on the seeded data in batch mode: items checked on ItemSearchPage or added from the
// detail page, the batch badge of OptionSearchPage, ViewBatchPage's rows (edit, remove) and one submit that posts the
// whole batch as one issue, one return or the free-issue restocks.
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace QuasaLio.Tests
{
    /// <summary>
    /// Every class in the "App" collection shares one AppFixture, and xUnit runs that collection's
    /// tests one at a time, so each test starts from the server and app state the previous one
    /// left.
    /// </summary>
    [Collection("App")]
    public class BatchTests
    {
        readonly AppFixture app;
        public BatchTests(AppFixture app) => this.app = app;

        /// <summary>
        /// Flattens a transaction's TransactionItem array into "ItemNumber=Quantity" pairs in array
        /// order, e.g. quantities 3 and 10 give "W-100=3 B-200=10", so an assertion on it checks
        /// both the lines and their order.
        /// </summary>
        static string Lines(JObject tx) => string.Join(" ", tx.SelectTokens("TransactionItems.TransactionItem[*]").Select(i => (string)i["@ItemNumber"] + "=" + (double)i["@TransactionQuantity"]));

        /// <summary>The number on the screen of the first element named <paramref name="name"/> after the text <paramref name="after"/>.</summary>
        int After(string after, string name)
        {
            var items = app.Screen().Items;
            // FindIndex gives -1 when no text starts with the marker; Skip(-1) then skips nothing
            // and the search starts at the top of the screen.
            var start = items.FindIndex(i => i.Text.StartsWith(after));
            // First throws when no element with that name follows the marker, which fails the test
            // at the step that needed it.
            return items.Skip(start).First(i => i.Name.StartsWith(name)).Number;
        }

        [Fact]
        public void CheckedItemsAreIssuedAsOneBatch()
        {
            app.At("Main Store Room");
            app.BatchMode(true);
            // Server quantities are read before anything changes, so the end of the test can check
            // exact deltas rather than absolute stock.
            var (w, b) = (app.ServerQty("W-100"), app.ServerQty("B-200"));
            // Three items go into the batch; T-400 is removed later on ViewBatchPage, so only two
            // lines may reach the server.
            app.Do("tap issueButton", "tap searchButton", "check W-100", "check B-200", "check T-400", "tap addToBatchButton");
            Assert.True(app.Until("The item was added to the batch.", 10), app.Shown());
            app.Do("answer ok", "back");
            Assert.Contains("batchCount: 3", app.Shown());
            app.Do("tap batchButton");
            Assert.True(app.Until(() => app.Page is talrerio.im.ViewBatchPage && app.Shown().Contains("editor notes"), 10), app.Shown());   // notes come last, after the references
            // Each quantity entry is found under its own item's text, so the typed values land on
            // the right rows; the final transaction must carry exactly these quantities.
            app.Do($"type {After("W-100", "editQuantiryEntry")} 3", $"type {After("B-200", "editQuantiryEntry")} 10", $"tap {After("T-400", "removeButton")}");
            Assert.Contains("Remove item T-400?", string.Join("\n", app.Alerts));
            app.Do("answer yes");
            Assert.DoesNotContain("T-400", app.Shown());
            app.Do("tap SubmitButton");
            // Success shows only two issued items, proving the removal took effect before the
            // submit.
            Assert.True(app.Until("Items issued: 2", 10), app.Shown());
            // A batch count of 0 on OptionSearchPage shows the submit also emptied the local
            // batch.
            Assert.True(app.Until(() => app.Page is talrerio.im.OptionSearchPage && app.Shown().Contains("batchCount: 0"), 15), app.Shown());

            Assert.Equal("W-100=3 B-200=10", Lines(app.LastTransaction("Issue")));
            // Issuing lowers server stock by exactly the typed quantities.
            Assert.Equal((w - 3, b - 10), (app.ServerQty("W-100"), app.ServerQty("B-200")));
        }

        [Fact]
        public void ItemsAddedFromTheDetailPageAreReturnedAsOneBatch()
        {
            app.At("Main Store Room");
            app.BatchMode(true);
            var (w, h) = (app.ServerQty("W-100"), app.ServerQty("H-500"));
            app.Do("tap returnButton", "tap searchButton");
            foreach (var (item, qty) in new[] { ("W-100", 2), ("H-500", 1) })
            {
                // Each item is opened, given its quantity and added from the detail page; the wait
                // for ItemSearchPage makes sure the app is back on the list before the next row is
                // tapped.
                app.Do("row " + item, "type Qty " + qty, "tap issueItemButton");
                Assert.True(app.Until("The item was added to the batch.", 10), app.Shown());
                app.Do("answer ok");
                Assert.True(app.Until(() => app.Page is talrerio.im.ItemSearchPage, 10), app.Shown());
            }
            app.Do("back", "tap batchButton");
            Assert.True(app.Until(() => app.Page is talrerio.im.ViewBatchPage, 10), app.Shown());
            // The reason is picked once on the batch page, and the posted return must carry it as
            // its "Return Reason" UDF.
            app.Do("tap UDFEntry_Multiselect_0/touchView", "row UDFListView Damaged", "tap UDFListDoneButton", "tap SubmitButton");
            Assert.True(app.Until(() => app.Page is talrerio.im.OptionSearchPage && app.Shown().Contains("batchCount: 0"), 20), app.Shown());

            var tx = app.LastTransaction("Return");
            Assert.Equal("W-100=2 H-500=1", Lines(tx));
            Assert.Equal("Damaged", (string)tx.SelectToken("Udfs.Udf[?(@.@Name=='Return Reason')].@Value"));
            // A return raises server stock by the returned quantities.
            Assert.Equal((w + 2, h + 1), (app.ServerQty("W-100"), app.ServerQty("H-500")));
        }

        [Fact]
        public void ReplenishBatchCreatesARestockPerSupplier()
        {
            app.AtFreeIssue(batch: true);
            // Requisitions are counted first so that Skip(before) keeps only the ones this test
            // created, assuming new ones are appended at the end.
            var before = app.ServerState()["RestockRequisitions"].Count();
            app.Do("tap replenishmentButton", "tap searchButton");
            foreach (var (item, qty) in new[] { ("B-200", 100), ("W-100", 10) })
            {
                app.Do("row " + item, "type entryQty " + qty, "tap btnReplenish");
                Assert.True(app.Until("The item was added to the batch.", 10), app.Shown());
                app.Do("answer ok");
                Assert.True(app.Until(() => app.Page is talrerio.im.ItemSearchPage, 10), app.Shown());
            }
            app.Do("back", "tap batchButton", "tap SubmitButton");
            Assert.True(app.Until("Items to be replenished: 2", 10), app.Shown());

            var created = app.ServerState()["RestockRequisitions"].Skip(before).Cast<JObject>().ToList();
            Assert.Equal(2, created.Count);   // one per preferred supplier (Fast Parts, Global Supply)
            // Quantities are sorted so the check does not depend on which supplier's requisition
            // comes first.
            Assert.Equal(new[] { 10.0, 100.0 }, created.SelectMany(r => app.Lines("RestockRequisitionLines", r)).Select(l => (double)l["QuantityRequested"]).OrderBy(q => q));
        }
    }
}
