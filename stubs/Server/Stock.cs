// Stand-in of the backend server: stock movements and requisitions posted through the envelope API.
using Newtonsoft.Json.Linq;
using static StandIn.Store;

namespace StandIn;

public sealed partial class Envelope
{
    // ---- transaction records (kept for InvTxHistory) -----------------------------------------

    JObject NewTx(string type, JObject loc, JObject user, JObject rec, string consumedBy = null)
    {
        var company = st.Company(Str(loc, "ManagedByCompanyID"));
        var performer = st.User(A(rec, "UserName")) ?? user;
        var consumer = string.IsNullOrEmpty(consumedBy) ? null : st.User(consumedBy) ?? throw new ApiFail("2009", $"Unknown user '{consumedBy}'.", consumedBy);
        return new JObject
        {
            ["@TransactionId"] = Guid.NewGuid().ToString(),
            ["@TransactionDate"] = NowText, ["@TransactionType"] = type,
            ["@CompanyName"] = Str(company, "Name"), ["@CompanyMnemonic"] = Str(company, "Mnemonic"),
            ["@LocationGroupName"] = Str(company, "Name"), ["@LocationGroupMnemonic"] = Str(company, "Mnemonic"), ["@LocationGroupType"] = "Company",
            ["@InventoryLocationName"] = Str(loc, "Name"), ["@InventoryLocationMnemonic"] = Str(loc, "Mnemonic"), ["@InventoryLocationType"] = st.LocationType(loc),
            ["@ConsumedByUsername"] = Str(consumer, "UserName"), ["@ConsumedByFirstName"] = Str(consumer, "FirstName"), ["@ConsumedByLastName"] = Str(consumer, "LastName"),
            ["@PerformedByUsername"] = Str(performer, "UserName"), ["@PerformedByFirstName"] = Str(performer, "FirstName"), ["@PerformedByLastName"] = Str(performer, "LastName"),
            ["@Note"] = A(rec, "Note") ?? "", ["@RequisitionType"] = null, ["@RequisitionNo"] = null,
            ["@RestockSupplierName"] = null, ["@RestockSupplierMnemonic"] = null, ["@CreateIfNotExist"] = false,
            ["TransactionItems"] = new JObject { ["TransactionItem"] = new JArray() },
            ["Udfs"] = new JObject { ["Udf"] = NameValues(rec?["Udfs"]) },
            ["Refs"] = new JObject { ["Ref"] = NameValues(rec?["Refs"]) },
            ["_CompanyId"] = Str(company, "ID"), ["_LocId"] = Str(loc, "ID"),
        };
    }

    static JArray NameValues(JToken t) => new(Items(t).Select(x => new JObject { ["@Name"] = A(x, "Name"), ["@Value"] = A(x, "Value") }));

    static void AddTxItem(JObject tx, JObject txItem) => ((JArray)tx["TransactionItems"]["TransactionItem"]).Add(txItem);

    JObject TxItem(JObject item, double qty, JObject inv, JObject bin, int lineNum, string reqLine = null)
    {
        var it = new JObject
        {
            ["@ItemNumber"] = Str(item, "ItemNumber"), ["@ItemShortDescription"] = Str(item, "ShortDescription"), ["@ItemLongDescription"] = Str(item, "LongDescription"),
            ["@TransactionQuantity"] = qty, ["@EndingQuantityOnHand"] = Num(inv, "Quantity").ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["@LineNum"] = lineNum.ToString(), ["@RequisitionLineNum"] = reqLine,
            ["@BinId"] = Str(bin, "BinID"), ["@BinNumber"] = Str(bin, "BinNumber"), ["@BinSequence"] = Str(bin, "BinSequence"),
            ["@BinName"] = Str(bin, "Description"), ["@BinPath"] = Str(bin, "Description"),
            ["@IsBundleTx"] = false, ["@IssueUOM"] = st.CodeOf(Str(inv, "IssueUOMID")), ["@ImageUrl"] = Str(item, "ImagePath"),
        };
        return it;
    }

    void Record(JObject tx)
    {
        if (((JArray)tx["TransactionItems"]["TransactionItem"]).Count > 0) st.T("Transactions").Add(tx);
    }

    // ---- bin arithmetic ----------------------------------------------------------------------

    static JObject FindBin(List<JObject> bins, string key) =>
        string.IsNullOrWhiteSpace(key) ? null
        : bins.FirstOrDefault(b => Eq(Str(b, "Description"), key) || Eq(Str(b, "BinID"), key) || Eq(Str(b, "ID"), key));

    /// <summary>Takes qty out of the preferred bins first, then the others (in bin sequence). Returns the first bin used.</summary>
    JObject Take(JObject inv, double qty, IEnumerable<JObject> preferred)
    {
        var bins = st.Bins(Str(inv, "ID"));
        if (bins.Count == 0) { Add(inv, "Quantity", -qty); return null; }
        JObject first = null;
        foreach (var b in preferred.Where(p => p != null).Concat(bins).Distinct())
        {
            if (qty <= 0) break;
            var take = Math.Min(qty, Math.Max(0, Num(b, "Quantity")));
            if (take <= 0) continue;
            Add(b, "Quantity", -take); Touch(b); qty -= take; first ??= b;
        }
        return first;
    }

    /// <summary>Puts qty into the given bin, or the first bin, or straight on the inventory row when it has no bins.</summary>
    JObject Put(JObject inv, double qty, JObject bin)
    {
        bin ??= st.Bins(Str(inv, "ID")).FirstOrDefault();
        if (bin == null) { Add(inv, "Quantity", qty); return null; }
        Add(bin, "Quantity", qty); Touch(bin);
        return bin;
    }

    static void Need(bool ok, string code, string msg, string recordRef) { if (!ok) throw new ApiFail(code, msg, recordRef); }

    static double Qty(JObject rec, string name, string recordRef, bool allowZero = false)
    {
        var text = A(rec, name);
        Need(TryNum(text, out var q) && (q > 0 || (allowZero && q == 0)), "2004",
             $"Invalid quantity '{text}' for {recordRef}: it must be {(allowZero ? "zero or more" : "greater than zero")}.", recordRef);
        return q;
    }

    // ---- Inventory/Issue, Return, CycleCount, Destock, Restock ---------------------------------

    JObject Stock(string command, JObject cmd, JToken payload, JObject user)
    {
        var company = CheckCompany(cmd, user);
        var kind = new[] { "Issue", "Return", "CycleCount", "Destock", "Restock" }.First(k => Eq(k, command));
        var resolveAlias = Eq(A(cmd, "ResolveAlias"), "true");
        var recs = Items(payload);
        Need(recs.Count > 0, "2004", "No inventory records were posted.", "Invs");
        var errs = new List<Err>();
        var txs = new Dictionary<string, JObject>();
        var line = 0;
        foreach (var rec in recs)
        {
            line += 10;
            var num = A(rec, "ItemID") ?? A(rec, "Id");
            try
            {
                var loc = st.Location(A(rec, "LocMnemonic"));
                Need(loc != null, "2002", $"Unknown location '{A(rec, "LocMnemonic")}'.", num ?? $"line {line}");
                Need(company == null || st.CompanyIds(company, true).Contains(Str(loc, "ManagedByCompanyID") ?? ""), "2002",
                     $"Location {Str(loc, "Mnemonic")} does not belong to company {Str(company, "Mnemonic")}.", num ?? "");
                var qty = Qty(rec, "Qty", $"item {num}", allowZero: kind == "CycleCount");
                var item = st.Item(num, resolveAlias);
                var kit = item == null && kind is "Issue" or "Return" ? st.Kit(num) : null;
                Need(item != null || kit != null, "2001", $"Unknown item number '{num}'.", num ?? $"line {line}");
                var key = Str(loc, "ID");
                if (!txs.TryGetValue(key, out var tx))
                    txs[key] = tx = NewTx(kind, loc, user, rec, kind == "Issue" ? A(rec, "IssueTo") : kind == "Return" ? A(rec, "ReturnedBy") : null);
                AddTxItem(tx, kit != null ? KitMove(kind, kit, rec, loc, qty, line) : Move(kind, item, loc, rec, qty, line));
            }
            catch (ApiFail f) { errs.AddRange(f.Errors); }
        }
        if (errs.Count > 0) throw new ApiFail(errs);
        foreach (var tx in txs.Values) Record(tx);
        log.LogInformation("Inventory/{Kind}: {Count} record(s) applied", kind, recs.Count);
        return Ok();
    }

    JObject Move(string kind, JObject item, JObject loc, JObject rec, double qty, int line)
    {
        var num = Str(item, "ItemNumber");
        var inv = st.Inventory(Str(item, "ID"), Str(loc, "ID"));
        Need(inv != null, "2006", $"Item {num} is not stocked at {Str(loc, "Mnemonic")}.", num);
        var bins = st.Bins(Str(inv, "ID"));
        var map = A(rec, "Map");
        var wanted = Items(rec?["Bins"]).Select(b => FindBin(bins, A(b, "Map") ?? A(b, "ID"))).Where(b => b != null).ToList();
        JObject Named()
        {
            if (string.IsNullOrWhiteSpace(map)) return null;
            var b = FindBin(bins, map);
            Need(b != null, "2005", $"Bin '{map}' does not hold item {num} at {Str(loc, "Mnemonic")}.", num);
            return b;
        }
        JObject bin;
        var moved = qty;
        switch (kind)
        {
            case "Issue":
                Need(qty <= Num(inv, "Quantity"), "2003", $"Not enough stock of {num} at {Str(loc, "Mnemonic")}: {Num(inv, "Quantity")} on hand, {qty} requested.", num);
                bin = Take(inv, qty, wanted.Prepend(Named()));
                inv["LastIssueDate"] = NowText;
                break;
            case "Destock":
                bin = Named() ?? wanted.FirstOrDefault() ?? bins.FirstOrDefault(b => Num(b, "Quantity") >= qty) ?? bins.FirstOrDefault();
                var avail = bin == null ? Num(inv, "Quantity") : Num(bin, "Quantity");
                Need(qty <= avail, "2003", $"Not enough stock of {num} in {(bin == null ? Str(loc, "Mnemonic") : "bin " + Str(bin, "Description"))}: {avail} on hand, {qty} to destock.", num);
                bin = Take(inv, qty, new[] { bin });
                break;
            case "Return":
            case "Restock":
                bin = Put(inv, qty, Named() ?? wanted.FirstOrDefault());
                break;
            default: // CycleCount: the posted quantity is the counted quantity of the bin
                bin = Named() ?? wanted.FirstOrDefault();
                Need(bin != null || bins.Count <= 1, "2005", $"Item {num} is kept in {bins.Count} bins at {Str(loc, "Mnemonic")}; say which bin was counted.", num);
                bin ??= bins.FirstOrDefault();
                var target = bin ?? inv;
                moved = qty - Num(target, "Quantity");
                target["Quantity"] = qty;
                if (bin != null) { bin["LastCycleCountDate"] = NowText; Touch(bin); }
                inv["LastCycleCountDate"] = NowText;
                break;
        }
        st.Recalc(inv);
        return TxItem(item, moved, inv, bin, line);
    }

    /// <summary>A kit moves its components (posted ones, else the kit definition times the quantity).</summary>
    JObject KitMove(string kind, JObject kit, JObject rec, JObject loc, double qty, int line)
    {
        var num = Str(kit, "KitNumber");
        var kitInv = st.Rows("KitInventory").FirstOrDefault(k => Eq(Str(k, "KitID"), Str(kit, "ID")) && Eq(Str(k, "InventoryLocationID"), Str(loc, "ID")));
        Need(kitInv != null, "2006", $"Kit {num} is not stocked at {Str(loc, "Mnemonic")}.", num);
        var parts = Items(rec["Components"]).Select(c => (Num: A(c, "Id") ?? A(c, "ItemNumber"), Qty: Qty(c, "Qty", $"component {A(c, "Id")} of {num}"))).ToList();
        if (parts.Count == 0)
            parts = st.Rows("KitComponents").Where(c => Eq(Str(c, "KitID"), Str(kit, "ID")) && Str(c, "DeleteDate") == null)
                      .Select(c => (Num: Str(st.ById("Items", Str(c, "ItemID")), "ItemNumber"), Qty: Num(c, "Quantity") * qty)).ToList();
        var comps = new JArray();
        foreach (var (pn, pq) in parts)
        {
            var item = st.Item(pn, true);
            Need(item != null, "2001", $"Unknown component item '{pn}' of kit {num}.", num);
            Move(kind, item, loc, null, pq, line);
            comps.Add(new JObject { ["@Id"] = pn, ["@ItemNumber"] = pn, ["@sDesc"] = Str(item, "ShortDescription"), ["@Qty"] = pq.ToString(System.Globalization.CultureInfo.InvariantCulture) });
        }
        st.RecalcKits(Str(loc, "ID"), touch: true);
        return new JObject
        {
            ["@ItemNumber"] = num, ["@ItemShortDescription"] = Str(kit, "ShortDescription"), ["@ItemLongDescription"] = Str(kit, "LongDescription"),
            ["@TransactionQuantity"] = qty, ["@EndingQuantityOnHand"] = Str(kitInv, "Quantity"), ["@LineNum"] = line.ToString(),
            ["@IsBundleTx"] = true, ["@ImageUrl"] = Str(kit, "ImagePath"), ["Components"] = new JObject { ["Component"] = comps },
        };
    }

    // ---- requisitions ------------------------------------------------------------------------

    JObject Req(string table, JObject rec)
    {
        var no = A(rec, "ReqNum");
        var req = st.Rows(table).FirstOrDefault(r => !Flag(r, "IsDeleted") && Eq(Str(r, "RequisitionNo"), no));
        Need(req != null, "2010", $"Unknown requisition '{no}'.", no ?? "");
        var state = st.CodeOf(Str(req, "StatusID"));
        Need(state is "Released" or "InProgress", "2013", $"Requisition {no} is {state}; it can no longer be changed.", no);
        return req;
    }

    /// <summary>Finds the requisition line by @LineNum (else by item number in @Id) and checks they agree.</summary>
    JObject ReqLine(string table, string fk, JObject req, JObject ln)
    {
        var no = Str(req, "RequisitionNo");
        var lines = st.Rows(table).Where(l => Eq(Str(l, fk), Str(req, "ID")) && Str(l, "DeleteDate") == null).ToList();
        var item = st.Item(A(ln, "Id"), true);
        JObject m = TryNum(A(ln, "LineNum"), out var n) ? lines.FirstOrDefault(l => Num(l, "LineNum") == n) : null;
        m ??= item == null ? lines.FirstOrDefault(l => Eq(Str(l, "ID"), A(ln, "Id"))) : lines.FirstOrDefault(l => Eq(Str(l, "ItemID"), Str(item, "ID")));
        Need(m != null, "2011", $"Requisition {no} has no line {A(ln, "LineNum")} for item {A(ln, "Id")}.", no);
        Need(item == null || Eq(Str(m, "ItemID"), Str(item, "ID")), "2011", $"Line {A(ln, "LineNum")} of {no} is not for item {A(ln, "Id")}.", no);
        return m;
    }

    void SetState(JObject req, string table, string fk, Func<JObject, bool> open)
    {
        var anyOpen = st.Rows(table).Where(l => Eq(Str(l, fk), Str(req, "ID")) && Str(l, "DeleteDate") == null).Any(open);
        req["StatusID"] = st.CodeId("RequisitionStateType", anyOpen ? "InProgress" : "Completed");
        Touch(req);
    }

    JObject RestockReceive(JObject cmd, JToken payload, JObject user)
    {
        CheckCompany(cmd, user);
        var recs = Items(payload);
        Need(recs.Count > 0, "2004", "No restock requisition was posted.", "RestockReqs");
        var errs = new List<Err>();
        foreach (var rec in recs)
        {
            try
            {
                var req = Req("RestockRequisitions", rec);
                var no = Str(req, "RequisitionNo");
                var loc = st.ById("Locations", Str(req, "DestinationInventoryLocationID"));
                Need(string.IsNullOrEmpty(A(rec, "LocMnemonic")) || Eq(A(rec, "LocMnemonic"), Str(loc, "Mnemonic")), "2002",
                     $"Requisition {no} is received at {Str(loc, "Mnemonic")}, not {A(rec, "LocMnemonic")}.", no);
                var supplier = st.Company(Str(req, "SupplierCompanyID"));
                var tx = NewTx("RestockReceive", loc, user, rec);
                tx["@RequisitionType"] = "Restock"; tx["@RequisitionNo"] = no;
                tx["@RestockSupplierName"] = Str(supplier, "Name"); tx["@RestockSupplierMnemonic"] = Str(supplier, "Mnemonic");
                var lines = Items(rec["Lines"]);
                Need(lines.Count > 0, "2004", $"No lines were posted for {no}.", no);
                foreach (var ln in lines)
                {
                    try
                    {
                        var rl = ReqLine("RestockRequisitionLines", "RestockRequisitionID", req, ln);
                        var qty = Qty(ln, "Qty", $"{no} line {Str(rl, "LineNum")}");
                        var factor = Num(st.ById("Suppliers", Str(rl, "ItemSupplierID")), "PurchaseConversionFactor");
                        var q = qty * (factor > 0 ? factor : 1);
                        Need(q <= Num(rl, "OpenReceiveQuantity"), "2012", $"Line {Str(rl, "LineNum")} of {no} has {Num(rl, "OpenReceiveQuantity")} open to receive; {q} posted.", no);
                        var item = st.ById("Items", Str(rl, "ItemID"));
                        var inv = st.Inventory(Str(item, "ID"), Str(loc, "ID"));
                        Need(inv != null, "2006", $"Item {Str(item, "ItemNumber")} is not stocked at {Str(loc, "Mnemonic")}.", no);
                        var bin = Put(inv, q, FindBin(st.Bins(Str(inv, "ID")), A(Items(ln["Bins"]).FirstOrDefault(), "Map")));
                        Add(rl, "OpenReceiveQuantity", -q, true); Add(rl, "OpenShipQuantity", -q, true); Touch(rl);
                        Add(inv, "OpenRestockQuantity", -q, true);
                        st.Recalc(inv);
                        AddTxItem(tx, TxItem(item, q, inv, bin, (int)Num(rl, "LineNum"), Str(rl, "LineNum")));
                    }
                    catch (ApiFail f) { errs.AddRange(f.Errors); }
                }
                SetState(req, "RestockRequisitionLines", "RestockRequisitionID", l => Num(l, "OpenReceiveQuantity") > 0);
                Record(tx);
            }
            catch (ApiFail f) { errs.AddRange(f.Errors); }
        }
        if (errs.Count > 0) throw new ApiFail(errs);
        return Ok();
    }

    /// <summary>TransferReq/Transfer ships from the source; TransferReq/Receive takes what is in transit into the destination.</summary>
    JObject TransferMove(JObject cmd, JToken payload, JObject user, bool receive)
    {
        CheckCompany(cmd, user);
        var recs = Items(payload);
        Need(recs.Count > 0, "2004", "No transfer requisition was posted.", "TransferReqs");
        var errs = new List<Err>();
        foreach (var rec in recs)
        {
            try
            {
                var req = Req("TransferRequisitions", rec);
                var no = Str(req, "RequisitionNo");
                var src = st.ById("Locations", Str(req, "SourceInventoryLocationID"));
                var dst = st.ById("Locations", Str(req, "DestinationInventoryLocationID"));
                var at = receive ? dst : src;
                var given = A(rec, "LocMnemonic") ?? (receive ? A(rec, "DestLocMnemonic") : A(rec, "SourceLocMnemonic"));
                Need(string.IsNullOrEmpty(given) || Eq(given, Str(at, "Mnemonic")), "2002",
                     $"Requisition {no} is {(receive ? "received at" : "shipped from")} {Str(at, "Mnemonic")}, not {given}.", no);
                var tx = NewTx(receive ? "TransferReceive" : "Transfer", at, user, rec);
                tx["@RequisitionType"] = "Transfer"; tx["@RequisitionNo"] = no;
                var lines = Items(rec["Lines"]);
                Need(lines.Count > 0, "2004", $"No lines were posted for {no}.", no);
                foreach (var ln in lines)
                {
                    try
                    {
                        var tl = ReqLine("TransferRequisitionLines", "TransferRequisitionID", req, ln);
                        var lineNo = Str(tl, "LineNum");
                        var qty = Qty(ln, "Qty", $"{no} line {lineNo}");
                        var item = st.ById("Items", Str(tl, "ItemID"));
                        var srcInv = st.Inventory(Str(item, "ID"), Str(src, "ID"));
                        var dstInv = st.Inventory(Str(item, "ID"), Str(dst, "ID"));
                        var inv = receive ? dstInv : srcInv;
                        Need(inv != null, "2006", $"Item {Str(item, "ItemNumber")} is not stocked at {Str(at, "Mnemonic")}.", no);
                        var q = qty * (Num(inv, "IssueConversionFactor") > 0 ? Num(inv, "IssueConversionFactor") : 1);
                        JObject bin;
                        if (receive)
                        {
                            var inTransit = Num(tl, "OpenReceiveQuantity") - Num(tl, "OpenTransferQuantity");
                            Need(q <= inTransit, "2012", $"Only {inTransit} of {Str(item, "ItemNumber")} on {no} line {lineNo} is in transit; {q} cannot be received.", no);
                            bin = Put(inv, q, null);
                            Add(inv, "InTransitQuantityIn", -q, true); Add(inv, "OpenTransferQuantityIn", -q, true);
                            Add(tl, "OpenReceiveQuantity", -q, true);
                        }
                        else
                        {
                            Need(q <= Num(tl, "OpenTransferQuantity"), "2012", $"Line {lineNo} of {no} has {Num(tl, "OpenTransferQuantity")} open to ship; {q} posted.", no);
                            Need(q <= Num(inv, "Quantity"), "2003", $"Not enough stock of {Str(item, "ItemNumber")} at {Str(src, "Mnemonic")}: {Num(inv, "Quantity")} on hand, {q} to ship.", no);
                            bin = Take(inv, q, Array.Empty<JObject>());
                            Add(inv, "OpenTransferQuantityOut", -q, true);
                            if (dstInv != null) { Add(dstInv, "InTransitQuantityIn", q); Touch(dstInv); }
                            Add(tl, "OpenTransferQuantity", -q, true);
                        }
                        Touch(tl);
                        st.Recalc(inv);
                        AddTxItem(tx, TxItem(item, q, inv, bin, (int)Num(tl, "LineNum"), lineNo));
                    }
                    catch (ApiFail f) { errs.AddRange(f.Errors); }
                }
                SetState(req, "TransferRequisitionLines", "TransferRequisitionID", l => Num(l, "OpenReceiveQuantity") > 0 || Num(l, "OpenTransferQuantity") > 0);
                Record(tx);
            }
            catch (ApiFail f) { errs.AddRange(f.Errors); }
        }
        if (errs.Count > 0) throw new ApiFail(errs);
        return Ok();
    }

    JObject NewInventory(JObject item, JObject loc, JObject template)
    {
        var inv = new JObject
        {
            ["ID"] = Guid.NewGuid().ToString(), ["ItemID"] = Str(item, "ID"), ["InventoryLocationID"] = Str(loc, "ID"),
            ["ReplenishmentMethodID"] = Str(template, "ReplenishmentMethodID"), ["IssueUOMID"] = Str(template, "IssueUOMID") ?? Str(item, "BaseUOMID"),
            ["Quantity"] = 0, ["EnableAutoReplenishment"] = false, ["Min"] = 0, ["Max"] = 0, ["ROQ"] = 0, ["Critical"] = 0,
            ["OpenRestockQuantity"] = 0, ["OpenIssueQuantity"] = 0, ["OpenTransferQuantityIn"] = 0, ["OpenTransferQuantityOut"] = 0,
            ["InTransitQuantityIn"] = 0, ["InTransitQuantityOut"] = 0, ["CheckedOutQuantity"] = 0,
            ["IssueConversionFactor"] = Num(template, "IssueConversionFactor") > 0 ? Num(template, "IssueConversionFactor") : 1, ["IsDeleted"] = false, ["Status"] = "Active",
        };
        var bin = new JObject
        {
            ["ID"] = Guid.NewGuid().ToString(), ["BinID"] = Guid.NewGuid().ToString(), ["InventoryID"] = Str(inv, "ID"), ["PhysicalMax"] = null, ["Quantity"] = 0,
            ["BinNumber"] = 1, ["BinSequence"] = 1, ["Description"] = "RECEIVING->1->01",
        };
        Touch(inv); Touch(bin);
        st.T("Inventory").Add(inv); st.T("InventoryBins").Add(bin);
        return inv;
    }

    JObject TransferCreate(JObject cmd, JToken payload, JObject user)
    {
        var company = CheckCompany(cmd, user);
        var createMissing = Eq(A(cmd, "CreateIfNotExist"), "true");
        var recs = Items(payload);
        Need(recs.Count > 0, "2004", "No transfer requisition was posted.", "TransferReqs");
        var errs = new List<Err>();
        var numbers = new List<string>();
        foreach (var rec in recs)
        {
            try
            {
                var src = st.Location(A(rec, "SourceLocMnemonic"));
                var dst = st.Location(A(rec, "DestLocMnemonic"));
                Need(src != null, "2002", $"Unknown source location '{A(rec, "SourceLocMnemonic")}'.", A(rec, "SourceLocMnemonic") ?? "");
                Need(dst != null, "2002", $"Unknown destination location '{A(rec, "DestLocMnemonic")}'.", A(rec, "DestLocMnemonic") ?? "");
                Need(!Eq(Str(src, "ID"), Str(dst, "ID")), "2014", "Source and destination must be different locations.", Str(src, "Mnemonic"));
                Need(company == null || st.CompanyIds(st.Root(company), true).Contains(Str(dst, "ManagedByCompanyID") ?? ""), "2002",
                     $"Location {Str(dst, "Mnemonic")} is outside company {Str(company, "Mnemonic")}.", Str(dst, "Mnemonic"));
                var no = "TR-" + st.NextNumber("TransferReq");
                var req = new JObject
                {
                    ["ID"] = Guid.NewGuid().ToString(), ["SourceInventoryLocationID"] = Str(src, "ID"), ["DestinationInventoryLocationID"] = Str(dst, "ID"),
                    ["StatusID"] = st.CodeId("RequisitionStateType", "Released"), ["RouteID"] = null,
                    ["DueDate"] = (ParseDate(A(rec, "DueDate")) ?? DateTime.UtcNow.AddDays(7)).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"),
                    ["Notes"] = A(rec, "Note"), ["AllowPartialRestock"] = true, ["AllowPartialTransfer"] = true, ["IsDeleted"] = false,
                    ["RequisitionNo"] = no, ["DeleteDate"] = null, ["IsRequisitionEdited"] = false,
                    ["_Udfs"] = NameValues(rec["Udfs"]), ["_CreatedBy"] = Str(user, "UserName"),
                };
                var tx = NewTx("TransferCreate", src, user, rec);
                tx["@RequisitionType"] = "Transfer"; tx["@RequisitionNo"] = no; tx["@CreateIfNotExist"] = createMissing;
                var lines = Items(rec["Lines"]);
                Need(lines.Count > 0, "2004", "A transfer requisition needs at least one line.", no);
                var i = 0;
                foreach (var ln in lines)
                {
                    i++;
                    try
                    {
                        var item = st.Item(A(ln, "Id"), true);
                        Need(item != null, "2001", $"Unknown item number '{A(ln, "Id")}'.", A(ln, "Id") ?? $"line {i * 10}");
                        var qty = Qty(ln, "Qty", $"item {A(ln, "Id")}");
                        var srcInv = st.Inventory(Str(item, "ID"), Str(src, "ID"));
                        Need(srcInv != null, "2006", $"Item {A(ln, "Id")} is not stocked at {Str(src, "Mnemonic")}.", A(ln, "Id"));
                        var dstInv = st.Inventory(Str(item, "ID"), Str(dst, "ID"));
                        Need(dstInv != null || createMissing, "2006", $"Item {A(ln, "Id")} is not stocked at {Str(dst, "Mnemonic")}.", A(ln, "Id"));
                        dstInv ??= NewInventory(item, dst, srcInv);
                        var q = qty * Num(srcInv, "IssueConversionFactor");
                        var lineNum = TryNum(A(ln, "LineNum"), out var n) ? (int)n : i * 10;
                        var row = new JObject
                        {
                            ["ID"] = Guid.NewGuid().ToString(), ["TransferRequisitionID"] = Str(req, "ID"), ["ItemID"] = Str(item, "ID"),
                            ["QuantityRequested"] = q, ["OpenTransferQuantity"] = q, ["OpenReceiveQuantity"] = q, ["LineNum"] = lineNum, ["DeleteDate"] = null,
                        };
                        Touch(row); st.T("TransferRequisitionLines").Add(row);
                        Add(srcInv, "OpenTransferQuantityOut", q); Touch(srcInv);
                        Add(dstInv, "OpenTransferQuantityIn", q); Touch(dstInv);
                        AddTxItem(tx, TxItem(item, q, srcInv, null, lineNum, lineNum.ToString()));
                    }
                    catch (ApiFail f) { errs.AddRange(f.Errors); }
                }
                Touch(req); st.T("TransferRequisitions").Add(req);
                Record(tx);
                numbers.Add(no);
            }
            catch (ApiFail f) { errs.AddRange(f.Errors); }
        }
        if (errs.Count > 0) throw new ApiFail(errs);
        log.LogInformation("TransferReq/Create -> {Numbers}", string.Join(",", numbers));
        return Ok(null, new JObject { ["@AdditionalInfo"] = string.Join(",", numbers) });
    }

    /// <summary>RestockReq/FreeIssue: orders the posted lines from each item's preferred supplier as Released restock requisitions.</summary>
    JObject FreeIssue(JObject cmd, JToken payload, JObject user)
    {
        var company = CheckCompany(cmd, user);
        var recs = Items(payload);
        Need(recs.Count > 0, "2004", "No replenishment was posted.", "FreeIssues");
        var errs = new List<Err>();
        var numbers = new List<string>();
        foreach (var rec in recs)
        {
            try
            {
                var loc = st.Location(A(rec, "LocMnemonic"));
                Need(loc != null, "2002", $"Unknown location '{A(rec, "LocMnemonic")}'.", A(rec, "LocMnemonic") ?? "");
                var lines = Items(rec["Lines"]);
                Need(lines.Count > 0, "2004", "A replenishment needs at least one line.", Str(loc, "Mnemonic"));
                var bySupplier = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
                var tx = NewTx("FreeIssue", loc, user, rec);
                var i = 0;
                foreach (var ln in lines)
                {
                    i++;
                    try
                    {
                        var num = A(ln, "BuyerItemId") ?? A(ln, "Id");
                        var item = st.Item(num, true);
                        Need(item != null, "2001", $"Unknown item number '{num}'.", num ?? $"line {i * 10}");
                        var qty = Qty(ln, "Qty", $"item {num}");
                        var inv = st.Inventory(Str(item, "ID"), Str(loc, "ID"));
                        Need(inv != null, "2006", $"Item {num} is not stocked at {Str(loc, "Mnemonic")}.", num);
                        var sup = st.Rows("Suppliers").Where(s => Eq(Str(s, "ItemID"), Str(item, "ID")) && Flag(s, "IsPreferredSupplier") && Str(s, "DeleteDate") == null)
                                    .OrderByDescending(s => company != null && Eq(Str(s, "CustomerCompanyID"), Str(company, "ID"))).FirstOrDefault();
                        Need(sup != null, "2007", $"Item {num} has no preferred supplier.", num);
                        var q = qty * (Num(sup, "PurchaseConversionFactor") > 0 ? Num(sup, "PurchaseConversionFactor") : 1);
                        if (!bySupplier.TryGetValue(Str(sup, "SupplierCompanyID"), out var req))
                        {
                            var no = "RR-" + st.NextNumber("RestockReq");
                            bySupplier[Str(sup, "SupplierCompanyID")] = req = new JObject
                            {
                                ["ID"] = Guid.NewGuid().ToString(), ["SupplierCompanyID"] = Str(sup, "SupplierCompanyID"), ["DestinationInventoryLocationID"] = Str(loc, "ID"),
                                ["StatusID"] = st.CodeId("RequisitionStateType", "Released"), ["RouteID"] = null,
                                ["DueDate"] = (ParseDate(A(rec, "DueDate")) ?? DateTime.UtcNow).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"),
                                ["Notes"] = A(rec, "Note"), ["AllowPartialRestock"] = true, ["AllowPartialTransfer"] = true, ["IsDeleted"] = false,
                                ["RequisitionNo"] = no, ["DeleteDate"] = null, ["IsRequisitionEdited"] = false, ["_CreatedBy"] = Str(user, "UserName"),
                            };
                            Touch(req); st.T("RestockRequisitions").Add(req); numbers.Add(no);
                        }
                        var lineNum = TryNum(A(ln, "LineNum"), out var n) ? (int)n : i * 10;
                        var row = new JObject
                        {
                            ["ID"] = Guid.NewGuid().ToString(), ["RestockRequisitionID"] = Str(req, "ID"), ["ItemID"] = Str(item, "ID"), ["ItemSupplierID"] = Str(sup, "ID"),
                            ["QuantityRequested"] = q, ["QuantityRequestedInIssueUOM"] = q / (Num(inv, "IssueConversionFactor") > 0 ? Num(inv, "IssueConversionFactor") : 1),
                            ["OpenShipQuantity"] = q, ["OpenTransferQuantity"] = 0, ["OpenReceiveQuantity"] = q, ["LineNum"] = lineNum,
                            ["UnitPrice"] = TryNum(A(ln, "UnitPrice"), out var p) ? p : Num(sup, "PurchasePrice"), ["DeleteDate"] = null,
                            ["_Currency"] = A(ln, "Currency") ?? st.CodeOf(Str(sup, "CurrencyID")),
                        };
                        Touch(row); st.T("RestockRequisitionLines").Add(row);
                        Add(inv, "OpenRestockQuantity", q); Touch(inv);
                        AddTxItem(tx, TxItem(item, q, inv, null, lineNum, lineNum.ToString()));
                    }
                    catch (ApiFail f) { errs.AddRange(f.Errors); }
                }
                tx["@RequisitionType"] = "Restock"; tx["@RequisitionNo"] = string.Join(",", bySupplier.Values.Select(r => Str(r, "RequisitionNo")));
                Record(tx);
            }
            catch (ApiFail f) { errs.AddRange(f.Errors); }
        }
        if (errs.Count > 0) throw new ApiFail(errs);
        log.LogInformation("RestockReq/FreeIssue -> {Numbers}", string.Join(",", numbers));
        return Ok(null, new JObject { ["@AdditionalInfo"] = string.Join(",", numbers) });
    }
}
