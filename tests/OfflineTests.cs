// The offline queue as a user meets it: offline, an issue, a return and a cycle count are kept locally and change the
// local stock; back online SyncUtil replays them; one the server refuses becomes a failed transaction (stock reverted),
// which FailedTransactionPage deletes or reopens prefilled for a resubmit. RecentTransactions shows the local queue
// offline and the server's history online. The logger writes a refused transaction to its file (the head's FileHelper).
// Every test ends online with an empty offline queue.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using FailedTransaction = talrerio.im.Db_Entity.FailedTransaction;
using FailTransactionReason = talrerio.im.Db_Entity.FailTransactionReason;
using OfflineTransaction = talrerio.im.Db_Entity.OfflineTransaction;
using Xunit;

namespace QuasaLio.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose after it, so the cleanup below
    /// runs after every test, even a failed one.
    /// </summary>
    [Collection("App")]
    public class OfflineTests : IDisposable
    {
        /// <summary>
        /// Item IDs of W-100, B-200, F-300 and H-500, used where stock rows are matched by ItemID
        /// rather than by item number.
        /// </summary>
        const string W100 = "17000000-0000-0000-0000-000000000001", B200 = "17000000-0000-0000-0000-000000000002",
                     F300 = "17000000-0000-0000-0000-000000000003", H500 = "17000000-0000-0000-0000-000000000005";
        readonly AppFixture app;
        public OfflineTests(AppFixture app) => this.app = app;

        /// <summary>After each test: online, and (only when a test stopped midway) the local queue emptied.</summary>
        public void Dispose()
        {
            // Going online first lets any transaction still queued replay before the tables are
            // cleared.
            app.Do("online");
            if (app.Rows<OfflineTransaction>().Count == 0) return;
            // Waits until the queue holds only transactions that have already failed, so no replay
            // is still running when the rows are deleted; on timeout the rows are deleted anyway.
            app.Until(() => app.Rows<OfflineTransaction>().Count == app.Rows<FailedTransaction>().Count, 60);
            var db = QuasaLio.Database.TalreRioDatabase.Instance.database;
            app.Ui(async () =>
            {
                // Every offline and failed-transaction table is emptied with a DELETE whose table
                // name comes from the entity type's name.
                foreach (var table in new[] { typeof(OfflineTransaction), typeof(talrerio.im.Db_Entity.TransactionDetail), typeof(talrerio.im.Db_Entity.OfflineLine), typeof(talrerio.im.Db_Entity.OfflineUdf),
                                              typeof(talrerio.im.Db_Entity.OfflineReferences), typeof(talrerio.im.Db_Entity.OfflineBundleComponent), typeof(FailedTransaction), typeof(FailTransactionReason) })
                    await db.ExecuteAsync("DELETE FROM [" + table.Name + "]");
            });
        }

        /// <summary>
        /// Single throws unless exactly one local stock row exists for the item at the main store
        /// room; a null quantity counts as 0.
        /// </summary>
        double Local(string item) => app.Rows<Inventory>().Single(i => i.ItemID == Guid.Parse(item) && i.InventoryLocationID == StoreRoom.Main).Quantity ?? 0;
        /// <summary>
        /// The same lookup on the server's inventory, so local and server stock can be compared
        /// item by item.
        /// </summary>
        double Server(string item) => (double)app.ServerState()["Inventory"].Single(i => (string)i["ItemID"] == item && (Guid)i["InventoryLocationID"] == StoreRoom.Main)["Quantity"];

        /// <summary>Another device posts to the server (Inventory Issue/Return at MAIN).</summary>
        void OtherDevice(string command, string item, double qty)
        {
            using var http = new HttpClient();
            JObject Post(string body, string token = null)
            {
                var request = new HttpRequestMessage(HttpMethod.Post, app.ServerUrl + "/ObtabexApi.svc/ProcessJson") { Content = new StringContent(body, Encoding.UTF8, "application/json") };
                if (token != null) request.Headers.TryAddWithoutValidation("Authorization", token);
                return JObject.Parse(http.Send(request).Content.ReadAsStringAsync().Result);
            }
            // Logs in over HTTP to get a token, then posts the inventory command with it, as a
            // second device would.
            var token = (string)Post("{\"nXML\":{\"Body\":{\"Cmd\":{\"@Type\":\"User\",\"@Command\":\"Login\",\"@UserName\":\"alice\",\"@Password\":\"alice123\",\"@CompanyMnemonic\":\"\"}}}}").SelectToken("ResponseMessage.Body.User.@Token");
            var done = Post("{\"nXML\":{\"Body\":{\"Cmd\":{\"@Type\":\"Inventory\",\"@Command\":\"" + command + "\",\"@CompanyMnemonic\":\"ACME\"},\"Invs\":{\"Inv\":[{\"@LocMnemonic\":\"MAIN\",\"@ItemID\":\"" + item + "\",\"@Qty\":\"" + qty + "\"}]}}}}", token);
            // Checking the OK status makes a failed setup post fail the test at once instead of
            // skewing later stock checks.
            Assert.Equal("OK", (string)done.SelectToken("ResponseMessage.Status.@Text"));
        }

        /// <summary>From HomePage: issue (or return) the item on ItemDetails, then back to HomePage.</summary>
        void Post(string tile, string item, int qty)
        {
            // Issue and return share the same screens; only the tile tapped first decides which
            // one is posted.
            app.Do("tap " + tile, "tap searchButton", "row " + item, "type Qty " + qty, "tap issueItemButton");
            Assert.True(app.Until(() => app.Page is talrerio.im.ItemSearchPage, 20), app.Shown());
            app.Do("back", "back");
        }

        /// <summary>Offline, an issue of H-500 larger than what another device left on the server; back online it is refused.</summary>
        double QueueRefusedIssue(int qty)
        {
            // Worked example: with 5 on the server, the other device issues 4 and leaves 1; the
            // app, still showing the old stock offline, queues an issue of 2, and the replay is
            // refused.
            app.At("Main Store Room");
            var server = Server(H500);
            app.Do("offline");
            OtherDevice("Issue", "H-500", server - 1);
            Post("issueButton", "H-500", qty);
            app.Do("online");
            Assert.True(app.Until(() => app.Rows<FailedTransaction>().Count == 1, 60), app.Shown());
            // Returns what the other device took, so the caller can give it back in its finally
            // block.
            return server - 1;
        }

        void OpenFailedTransactions()
        {
            app.Do("tap transactionButton", "tap searchButton");
            Assert.True(app.Until(() => app.Page is talrerio.im.FailedTransactionPage, 20), app.Shown());
        }

        [Fact]
        public void IssueReturnAndCountAreQueuedOfflineAndReplayedOnline()
        {
            app.At("Main Store Room");
            // Local and server stock are taken before going offline, so both can be checked for
            // the same deltas.
            double w = Local(W100), b = Local(B200), sw = Server(W100), sb = Server(B200);
            app.Do("offline");
            Post("issueButton", "W-100", 2);
            Post("returnButton", "B-200", 5);
            // The count sets F-300 to 9 rather than changing it by 9, so both local and server
            // expectations use 9 itself.
            app.Do("tap cycleCountButton", "tap searchButton", "row F-300", "type BinDetailsListItem_entryQty_0 9", "tap btnCompleteCycleCount");
            Assert.True(app.Until(() => app.Page is talrerio.im.ItemSearchPage, 20), app.Shown());
            app.Do("back", "back");

            // The queue keeps the transactions in the order they were entered.
            Assert.Equal(new[] { "Issue", "Return", "CycleCount" }, app.Rows<OfflineTransaction>().Select(t => t.transaction_type));
            // Offline, local stock changes as soon as each transaction is queued.
            Assert.Equal(new[] { w - 2, b + 5, 9 }, new[] { Local(W100), Local(B200), Local(F300) });

            app.Do("online");
            // The queue is empty only once every replay has finished, after which the server must
            // show the same changes.
            Assert.True(app.Until(() => app.Rows<OfflineTransaction>().Count == 0, 60), app.Shown());
            Assert.Empty(app.Rows<FailedTransaction>());
            Assert.Equal(new[] { sw - 2, sb + 5, 9 }, new[] { Server(W100), Server(B200), Server(F300) });
        }

        [Fact]
        public void ARefusedReplayBecomesAFailedTransactionRevertsStockAndIsDeleted()
        {
            app.At("Main Store Room");
            var local = Local(H500);
            var taken = QueueRefusedIssue(2);
            try
            {
                // Single also asserts that the refusal left exactly one reason row.
                var reason = Assert.Single(app.Rows<FailTransactionReason>());
                Assert.StartsWith("Not enough stock of H-500 at MAIN", reason.error_message);
                // The refused issue's local decrease has been reverted, so local stock is back
                // where it was before the test.
                Assert.Equal(local, Local(H500));

                OpenFailedTransactions();
                Assert.True(app.Until("Not enough stock of H-500", 20), app.Shown());
                // The long press is not simulated; the row's Remove context action is activated
                // directly on the UI thread.
                app.Ui(() =>
                {
                    var list = (Xamarin.Forms.ListView)app.Screen().Find("failedTransactionListview", "list").Element;
                    var cell = ((Xamarin.Forms.ITemplatedItemsView<Xamarin.Forms.Cell>)list).TemplatedItems[0];
                    ((Xamarin.Forms.IMenuItemController)cell.ContextActions.Single(m => m.Text == "Remove")).Activate();   // long press, Remove
                    QuasaLio.Host.Launcher.Settle();
                });
                Assert.DoesNotContain("Not enough stock", app.Shown());
                // Removing the failed transaction also deletes its queued row.
                Assert.Empty(app.Rows<FailedTransaction>());
                Assert.Empty(app.Rows<OfflineTransaction>());
            }
            finally { OtherDevice("Return", "H-500", taken); }
        }

        [Fact]
        public void AFailedTransactionReopensPrefilledAndIsResubmitted()
        {
            var taken = QueueRefusedIssue(3);
            try
            {
                OpenFailedTransactions();
                app.Do("row 1");
                Assert.True(app.Until(() => app.Page is talrerio.im.ItemDetails, 20), app.Shown());
                Assert.Contains("H-500", app.Shown());
                // The reopened detail page carries the refused quantity of 3.
                Assert.Equal("3", ((Xamarin.Forms.Entry)app.Screen().Find("Qty", "entry").Element).Text);
                // Resubmitting 1 takes the single unit left on the server, so server stock drops
                // to 0.
                app.Do("type Qty 1", "tap issueItemButton");
                Assert.True(app.Until(() => app.Rows<FailedTransaction>().Count == 0, 20), app.Shown());
                Assert.Empty(app.Rows<OfflineTransaction>());
                Assert.Equal(0, Server(H500));
                // Worked example: with 5 at the start, the other device took 4 and the resubmit 1,
                // so the finally block returns 5 and restores the starting stock.
                taken += 1;
            }
            finally { OtherDevice("Return", "H-500", taken); }
        }

        [Fact]
        public void RecentTransactionsShowTheQueueOfflineAndTheServerHistoryOnline()
        {
            app.At("Main Store Room");
            app.Do("offline");
            Post("issueButton", "W-100", 1);
            app.Do("tap transactionButton", "tap quickButton");
            Assert.True(app.Until("Transaction: ISSUE", 20), app.Shown());
            // Offline, the list shows only the local queue, which holds the one issue just made.
            Assert.Single(app.Screen().Find("recentTransactionsList", "list").Rows);   // the one queued transaction
            app.Do("back", "back", "online");
            Assert.True(app.Until(() => app.Rows<OfflineTransaction>().Count == 0, 60), app.Shown());

            app.Do("tap transactionButton", "tap quickButton");
            Assert.True(app.Until("Transaction: ISSUE", 20), app.Shown());
            // Counts the server's Issue and Return history at MAIN, which the online list is drawn
            // from.
            var history = app.ServerState()["Transactions"].Count(t => (string)t["@InventoryLocationMnemonic"] == "MAIN" && ((string)t["@TransactionType"] is "Issue" or "Return"));
            Assert.Equal(Math.Min(history, 10), app.Screen().Find("recentTransactionsList", "list").Rows.Count);   // a page of 10, newest first
            app.Do("row 1");
            // Opening a history row shows it read-only on ViewBatchPage, so its quantity entry is
            // disabled.
            Assert.True(app.Until(() => app.Page is talrerio.im.ViewBatchPage, 20), app.Shown());
            Assert.Contains("Transaction Type: Issue", app.Shown());
            Assert.Contains("W-100", app.Shown());
            Assert.False(((Xamarin.Forms.Entry)app.Screen().Find("editQuantiryEntry", "entry").Element).IsEnabled);
        }

        [Fact]
        public void TheLoggerWritesARefusedTransactionToItsLogFile()
        {
            app.At("Main Store Room");
            var path = app.Ui(() => Xamarin.Forms.DependencyService.Get<QuasaLio.IFileHelper>().GetLoggerFilePath());
            Assert.StartsWith(app.DataDir, path);
            // The log's earlier content is kept, or empty when there is no file yet, so only what
            // this test adds is checked.
            var before = File.Exists(path) ? File.ReadAllText(path) : "";
            var taken = Server(H500) - 1;
            // The detail page is opened while online and before the other device drains the stock,
            // so the issue goes straight to the server and is refused there rather than queued.
            app.Do("tap issueButton", "tap searchButton", "row H-500");
            OtherDevice("Issue", "H-500", taken);
            try
            {
                app.Do("type Qty 2", "tap issueItemButton");
                Assert.True(app.Until("Not enough stock of H-500", 20), app.Shown());
                var after = File.ReadAllText(path);
                // The log is only appended to; its earlier content must stay unchanged at its
                // start.
                Assert.StartsWith(before, after);
                Assert.Contains("Not enough stock of H-500 at MAIN", after.Substring(before.Length));
            }
            finally { OtherDevice("Return", "H-500", taken); }
        }
    }
}
