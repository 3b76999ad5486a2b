// Stand-in of the backend server: the delta (master data sync) API, POST {deltaBase}/companies/{requestType}.
using Newtonsoft.Json.Linq;
using static StandIn.Store;

namespace StandIn;

public sealed class Delta
{
    readonly Store st;
    public Delta(Store store) => st = store;

    /// <summary>Fields of a DeltaFetchRequest (names matched case-insensitively).</summary>
    sealed record Req(JObject Company, DateTime Since, int PageSize, int Page, bool Hierarchical, string[] TypeCodes,
                      HashSet<string> LocIds, bool LocsGiven, string[] Statuses, string TransferType, string ItemId);

    static string[] List(string s) => (s ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    /// <summary>Returns (HTTP status, JSON array). 401 for an unknown token, 404 for an unknown request type.</summary>
    public (int Status, JArray Rows) Handle(string type, JObject body, string authorization, string baseUrl)
    {
        lock (st.Gate)
        {
            var user = st.UserByToken(authorization);
            if (user == null) return (401, new JArray());
            var company = st.Company(Str(body, "companyId")) ?? st.Root(st.Company(Str(user, "CompanyID")));
            var locIds = new HashSet<string>(List(Str(body, "invLocIds")), StringComparer.OrdinalIgnoreCase);
            var r = new Req(company, ParseDate(Str(body, "lastSyncDateTime")) ?? DateTime.MinValue,
                            TryNum(Str(body, "pageSize"), out var ps) && ps > 0 ? (int)Math.Min(ps, int.MaxValue) : 10000,
                            TryNum(Str(body, "pageNumber"), out var pn) && pn > 0 ? (int)pn : 1,
                            Flag(body, "hierarchical"), List(Str(body, "typeCodes")), locIds, locIds.Count > 0,
                            List(Str(body, "statuses")), Str(body, "transferType"), Str(body, "itemId"));
            type = type.ToLowerInvariant();
            // A location not yet sent in full in this login session (for this feed) gets all its rows, whatever the
            // last-sync date: the client asks with its company-wide date right after a location is added in Settings,
            // and a login of another user in between empties the device's tables.
            var session = st.Session(authorization);
            var served = (JArray)((JObject)(session["_Served"] ??= new JObject()))[type] ?? new JArray();
            var fresh = r.LocIds.Where(id => !served.Any(x => Eq(x.ToString(), id))).ToList();
            if (fresh.Count > 0) r = r with { Since = DateTime.MinValue };
            var rows = Rows(type, r);
            if (rows == null) return (404, new JArray());
            // The "lite" reference feeds answer the whole list, whatever the date: the client empties its table and
            // writes each answer anew (BackgroundSyncService.GetReferences/GetReferenceValues).
            var since = type.EndsWith("lite") ? DateTime.MinValue : r.Since;
            var page = rows.Where(x => Mod(x) > since).Skip((int)Math.Min(int.MaxValue, (long)(r.Page - 1) * r.PageSize)).Take(r.PageSize).ToList();
            if (page.Count == 0 && fresh.Count > 0)
            {
                foreach (var id in fresh) served.Add(id);
                session["_Served"][type] = served;
                st.Save();
            }
            return (200, new JArray(page.Select(x => Output(x, baseUrl))));
        }
    }

    JObject Output(JObject row, string baseUrl)
    {
        var o = Envelope.Public(row);
        if (o.ContainsKey("RequisitionNo")) o["current_state"] = st.CodeOf(Str(row, "StatusID"));
        var path = Str(o, "AttachmentPath");
        if (path != null && path.StartsWith('/')) o["AttachmentPath"] = baseUrl + path;
        return o;
    }

    IEnumerable<JObject> Rows(string type, Req r)
    {
        // System tables cover the whole company tree: the client pulls them once and keeps them across company changes.
        var tree = st.CompanyIds(st.Root(r.Company), true);
        var companies = st.CompanyIds(r.Company, r.Hierarchical);
        var locs = r.LocsGiven ? r.LocIds
            : new HashSet<string>(st.Rows("Locations").Where(l => companies.Contains(Str(l, "ManagedByCompanyID") ?? "")).Select(l => Str(l, "ID")), StringComparer.OrdinalIgnoreCase);
        HashSet<string> Ids(IEnumerable<JObject> rows, string key) => new(rows.Select(x => Str(x, key)).Where(x => x != null), StringComparer.OrdinalIgnoreCase);
        bool In(HashSet<string> set, JObject row, string key) => set.Contains(Str(row, key) ?? "");

        HashSet<string> KitIds() => r.LocsGiven
            ? Ids(st.Rows("KitInventory").Where(k => In(locs, k, "InventoryLocationID")), "KitID")
            : Ids(st.Rows("Kits").Where(k => In(companies, k, "CompanyID")), "ID");
        HashSet<string> ItemIds()
        {
            if (!r.LocsGiven) return Ids(st.Rows("Items").Where(i => In(companies, i, "CompanyID")), "ID");
            var set = Ids(st.Rows("Inventory").Where(i => In(locs, i, "InventoryLocationID")), "ItemID");
            var kits = KitIds();
            set.UnionWith(Ids(st.Rows("KitComponents").Where(c => In(kits, c, "KitID")), "ItemID"));
            return set;
        }
        HashSet<string> InvIds() => Ids(st.Rows("Inventory").Where(i => In(locs, i, "InventoryLocationID")), "ID");

        switch (type)
        {
            case "deltacodetypesystem":
                var types = Ids(st.Rows("CodeTypes").Where(c => r.TypeCodes.Length == 0 || r.TypeCodes.Any(t => Eq(t, Str(c, "Code")))), "ID");
                return st.Rows("CodeTypeSystems").Where(c => In(types, c, "CodeTypeID"));
            case "deltausers": return st.Rows("Users").Where(u => In(tree, u, "CompanyID"));
            case "deltacompany": return st.Rows("Companies").Where(c => In(companies, c, "ID") || Flag(c, "_Supplier"));
            case "deltareferenceslite": return st.Rows("References").Where(x => In(tree, x, "CompanyID"));
            case "deltareferencevalueslite":
                var refs = Ids(st.Rows("References").Where(x => In(tree, x, "CompanyID")), "ID");
                return st.Rows("ReferenceValues").Where(v => In(refs, v, "ReferenceTypeID"));
            case "deltaudfs": return st.Rows("Udfs").Where(u => In(tree, u, "ChildCompanyID"));
            case "deltasuppliers": return st.Rows("Suppliers").Where(s => In(tree, s, "CustomerCompanyID"));
            case "deltainventorylocations": return st.Rows("Locations").Where(l => In(companies, l, "ManagedByCompanyID"));
            case "deltaitems": { var ids = ItemIds(); return st.Rows("Items").Where(i => In(ids, i, "ID")); }
            case "deltaitemalias": { var ids = ItemIds(); return st.Rows("ItemAliases").Where(a => In(ids, a, "ItemID")); }
            case "deltaitematachments":
            case "deltaitemattachments":
                { var ids = ItemIds(); return st.Rows("ItemAttachments").Where(a => In(ids, a, "ItemID") && (string.IsNullOrEmpty(r.ItemId) || Eq(Str(a, "ItemID"), r.ItemId))); }
            case "deltakits": { var ids = KitIds(); return st.Rows("Kits").Where(k => In(ids, k, "ID")); }
            case "deltakitcomponents": { var ids = KitIds(); return st.Rows("KitComponents").Where(k => In(ids, k, "KitID")); }
            case "deltakitattachments": { var ids = KitIds(); return st.Rows("KitAttachments").Where(k => In(ids, k, "KitID")); }
            case "deltakitinventory": return st.Rows("KitInventory").Where(k => In(locs, k, "InventoryLocationID"));
            case "deltainventory": return st.Rows("Inventory").Where(i => In(locs, i, "InventoryLocationID"));
            case "deltainventoryatbin": { var ids = InvIds(); return st.Rows("InventoryBins").Where(b => In(ids, b, "InventoryID")); }
            case "deltarestockrequisitions": return Restock(r, locs, r.Statuses);
            case "deltarestockrequisitionitems":
                { var ids = Ids(Restock(r, locs, Widen(r.Statuses)), "ID"); return st.Rows("RestockRequisitionLines").Where(l => In(ids, l, "RestockRequisitionID")); }
            case "deltatransferrequisitions": return Transfer(r, locs, r.Statuses);
            case "deltatransferrequisitionitems":
                { var ids = Ids(Transfer(r, locs, Widen(r.Statuses)), "ID"); return st.Rows("TransferRequisitionLines").Where(l => In(ids, l, "TransferRequisitionID")); }
            default: return null;
        }
    }

    /// <summary>For line feeds a requested "Released" also covers "InProgress" (a partly received requisition is still open).</summary>
    static string[] Widen(string[] statuses) =>
        statuses.Any(s => Eq(s, "Released")) && !statuses.Any(s => Eq(s, "InProgress")) ? statuses.Append("InProgress").ToArray() : statuses;

    /// <summary>
    /// A requisition passes the status filter when its state is listed, or when it left the listed states recently
    /// (changed after both the client's last sync and the "RecentlyClosedDays" window), so the client learns it closed.
    /// </summary>
    bool StatusOk(JObject req, Req r, string[] statuses)
    {
        if (statuses.Length == 0 || statuses.Any(s => Eq(s, st.CodeOf(Str(req, "StatusID"))))) return true;
        var window = DateTime.UtcNow.AddDays(-Num(st.S["Settings"], "RecentlyClosedDays"));
        return Mod(req) > (r.Since > window ? r.Since : window);
    }

    IEnumerable<JObject> Restock(Req r, HashSet<string> locs, string[] statuses) =>
        st.Rows("RestockRequisitions").Where(q => locs.Contains(Str(q, "DestinationInventoryLocationID") ?? "") && StatusOk(q, r, statuses)).ToList();

    IEnumerable<JObject> Transfer(Req r, HashSet<string> locs, string[] statuses) =>
        st.Rows("TransferRequisitions").Where(q =>
        {
            bool inbound = locs.Contains(Str(q, "DestinationInventoryLocationID") ?? ""), outbound = locs.Contains(Str(q, "SourceInventoryLocationID") ?? "");
            var dir = Eq(r.TransferType, "Inbound") ? inbound : Eq(r.TransferType, "Outbound") ? outbound : inbound || outbound;
            return dir && StatusOk(q, r, statuses);
        }).ToList();
}
