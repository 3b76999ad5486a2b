// Stand-in of the backend server: the data store (one JSON state file) and lookups over it.
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn;

/// <summary>A rule broken by a request; becomes one ErrorDetail of the error reply.</summary>
public sealed record Err(string Code, string Msg, string Ref);

/// <summary>Thrown to abort a call with the error reply; the state is rolled back.</summary>
public sealed class ApiFail : Exception
{
    public List<Err> Errors { get; }
    public ApiFail(List<Err> errors) : base(errors[0].Msg) => Errors = errors;
    public ApiFail(string code, string msg, string recordRef = "") : this(new List<Err> { new(code, msg, recordRef) }) { }
}

/// <summary>
/// Holds the whole state as a JObject of tables (JArray of rows whose keys are the client's entity
/// property names). Keys starting with "_" are internal (password, modify date, ...) and are never sent.
/// </summary>
public sealed class Store
{
    public JObject S { get; private set; }
    public readonly object Gate = new();
    readonly string dataFile;
    public static readonly DateTime OldDate = new(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public Store(string dataFile, string seedFile)
    {
        this.dataFile = dataFile;
        var dir = Path.GetDirectoryName(Path.GetFullPath(dataFile));
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        if (!File.Exists(dataFile))
        {
            if (!File.Exists(seedFile)) throw new FileNotFoundException("Seed file not found", seedFile);
            File.Copy(seedFile, dataFile);
        }
        S = Parse(File.ReadAllText(dataFile));
        Normalise();
        Save();
    }

    /// <summary>Puts back a copy taken before a call that failed.</summary>
    public void Restore(JObject backup) => S = backup;

    public static JObject Parse(string text)
    {
        using var r = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
        return JObject.Load(r, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
    }

    /// <summary>Fills defaults the rules rely on and recomputes derived quantities.</summary>
    void Normalise()
    {
        foreach (var inv in Rows("Inventory"))
        {
            foreach (var k in new[] { "OpenRestockQuantity", "OpenIssueQuantity", "OpenTransferQuantityIn", "OpenTransferQuantityOut", "InTransitQuantityIn", "InTransitQuantityOut", "CheckedOutQuantity" })
                if (inv[k] == null || inv[k].Type == JTokenType.Null) inv[k] = 0;
            if (Num(inv, "IssueConversionFactor") <= 0) inv["IssueConversionFactor"] = 1;
            if (Bins(Str(inv, "ID")).Count > 0) inv["Quantity"] = Bins(Str(inv, "ID")).Sum(b => Num(b, "Quantity"));
        }
        foreach (var loc in Rows("Locations")) RecalcKits(Str(loc, "ID"), touch: false);
        S["Tokens"] ??= new JObject();
        S["Counters"] ??= new JObject();
        S["Settings"] ??= new JObject();
    }

    public void Save()
    {
        var tmp = dataFile + ".tmp";
        File.WriteAllText(tmp, "// Stand-in of the backend server: live state (seeded from seed.json, rewritten after every change).\n" + S.ToString(Formatting.Indented));
        File.Move(tmp, dataFile, true);
    }

    // ---- generic helpers -------------------------------------------------------------------
    public JArray T(string name) => (JArray)(S[name] ??= new JArray());
    public IEnumerable<JObject> Rows(string table) => T(table).OfType<JObject>();
    public JObject ById(string table, string id) => id == null ? null : Rows(table).FirstOrDefault(r => Eq(Str(r, "ID"), id));
    public static bool Eq(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
    public static string Str(JToken o, string k)
    {
        var t = o is JObject jo ? jo.GetValue(k, StringComparison.OrdinalIgnoreCase) : o?[k];
        return t == null || t.Type == JTokenType.Null ? null : t.Type == JTokenType.Boolean ? t.ToString().ToLowerInvariant() : t.ToString();
    }
    public static double Num(JToken o, string k) => TryNum(Str(o, k), out var d) ? d : 0;
    public static bool TryNum(string s, out double d) => double.TryParse(s?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
    public static bool Flag(JToken o, string k) => Eq(Str(o, k), "true");
    public static string NowText => DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
    public static void Touch(JObject row) => row["_Mod"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
    public static DateTime Mod(JObject row) => ParseDate(Str(row, "_Mod")) ?? OldDate;
    public static DateTime? ParseDate(string s) =>
        DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d) ? d.UtcDateTime : null;
    public static void Add(JObject row, string k, double delta, bool floorZero = false)
    {
        var v = Num(row, k) + delta;
        row[k] = floorZero && v < 0 ? 0 : v;
    }
    public string Setting(string k, string dflt) => Str(S["Settings"], k) ?? dflt;
    public int NextNumber(string counter)
    {
        var c = (JObject)S["Counters"];
        var n = (int)Num(c, counter);
        c[counter] = n + 1;
        return n;
    }

    // ---- companies and users -----------------------------------------------------------------
    public JObject Company(string idOrMnemonic) =>
        string.IsNullOrWhiteSpace(idOrMnemonic) ? null
        : Rows("Companies").FirstOrDefault(c => Eq(Str(c, "ID"), idOrMnemonic) || Eq(Str(c, "Mnemonic"), idOrMnemonic));

    /// <summary>The top company of the tree (shortest Hierarchy prefix of the given company's Hierarchy).</summary>
    public JObject Root(JObject company)
    {
        if (company == null) return null;
        var h = Str(company, "Hierarchy") ?? "";
        return Rows("Companies").Where(c => !Flag(c, "_Supplier") && h.StartsWith(Str(c, "Hierarchy") ?? "\0", StringComparison.Ordinal))
                                .OrderBy(c => (Str(c, "Hierarchy") ?? "").Length).FirstOrDefault() ?? company;
    }

    /// <summary>IDs of the company and, when hierarchical, of all its descendants (by Hierarchy prefix).</summary>
    public HashSet<string> CompanyIds(JObject company, bool hierarchical)
    {
        var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (company == null) return set;
        set.Add(Str(company, "ID"));
        if (hierarchical)
        {
            var h = Str(company, "Hierarchy") ?? "\0";
            foreach (var c in Rows("Companies").Where(c => !Flag(c, "_Supplier") && (Str(c, "Hierarchy") ?? "").StartsWith(h, StringComparison.Ordinal)))
                set.Add(Str(c, "ID"));
        }
        return set;
    }

    public JObject User(string userName) =>
        string.IsNullOrWhiteSpace(userName) ? null
        : Rows("Users").FirstOrDefault(u => !Flag(u, "IsDeleted") && Eq(Str(u, "UserName"), userName));

    /// <summary>The login session a token names (its user and what was sent in it), or null.</summary>
    public JObject Session(string token)
    {
        if (string.IsNullOrWhiteSpace(token)) return null;
        var t = token.Trim();
        if (t.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) t = t[7..].Trim();
        return ((JObject)S["Tokens"]).GetValue(t) as JObject;
    }

    public JObject UserByToken(string token)
    {
        var entry = Session(token);
        return entry == null ? null : User(Str(entry, "User"));
    }

    // ---- catalogue and stock -----------------------------------------------------------------
    public JObject Location(string mnemonic) =>
        string.IsNullOrWhiteSpace(mnemonic) ? null : Rows("Locations").FirstOrDefault(l => !Flag(l, "IsDeleted") && Eq(Str(l, "Mnemonic"), mnemonic));
    public string LocationType(JObject loc) => Str(ById("CodeTypeSystems", Str(loc, "InventoryLocationTypeID")), "Name");

    public JObject Item(string number, bool resolveAlias)
    {
        if (string.IsNullOrWhiteSpace(number)) return null;
        var item = Rows("Items").FirstOrDefault(i => !Flag(i, "IsDeleted") && Eq(Str(i, "ItemNumber"), number));
        if (item == null && resolveAlias)
        {
            var alias = Rows("ItemAliases").FirstOrDefault(a => !Flag(a, "IsDeleted") && Str(a, "IsActive") != "false" && Eq(Str(a, "Value"), number));
            item = alias == null ? null : ById("Items", Str(alias, "ItemID"));
        }
        return item;
    }
    public JObject Kit(string number) => Rows("Kits").FirstOrDefault(k => Str(k, "DeleteDate") == null && Eq(Str(k, "KitNumber"), number));

    public JObject Inventory(string itemId, string locId) =>
        Rows("Inventory").FirstOrDefault(i => !Flag(i, "IsDeleted") && Eq(Str(i, "ItemID"), itemId) && Eq(Str(i, "InventoryLocationID"), locId));

    public List<JObject> Bins(string invId) =>
        Rows("InventoryBins").Where(b => Eq(Str(b, "InventoryID"), invId) && Str(b, "DeleteDate") == null)
            .OrderBy(b => Num(b, "BinSequence")).ThenBy(b => Num(b, "BinNumber")).ToList();

    public string CodeOf(string codeTypeSystemId) => Str(ById("CodeTypeSystems", codeTypeSystemId), "Code");

    /// <summary>ID of the CodeTypeSystem row with this Code under the given CodeType code.</summary>
    public string CodeId(string codeType, string code)
    {
        var ct = Rows("CodeTypes").FirstOrDefault(c => Eq(Str(c, "Code"), codeType));
        return Str(Rows("CodeTypeSystems").FirstOrDefault(c => Eq(Str(c, "CodeTypeID"), Str(ct, "ID")) && Eq(Str(c, "Code"), code)), "ID");
    }

    /// <summary>Inventory.Quantity is the sum of its bins (when it has bins); marks the row changed.</summary>
    public void Recalc(JObject inv)
    {
        var bins = Bins(Str(inv, "ID"));
        if (bins.Count > 0) inv["Quantity"] = bins.Sum(b => Num(b, "Quantity"));
        Touch(inv);
        RecalcKits(Str(inv, "InventoryLocationID"), touch: true);
    }

    /// <summary>A kit's quantity at a location is how many complete kits its required components make.</summary>
    public void RecalcKits(string locId, bool touch)
    {
        foreach (var ki in Rows("KitInventory").Where(k => Eq(Str(k, "InventoryLocationID"), locId)).ToList())
        {
            var comps = Rows("KitComponents").Where(c => Eq(Str(c, "KitID"), Str(ki, "KitID")) && Str(c, "DeleteDate") == null && Str(c, "Required") != "false").ToList();
            double q = comps.Count == 0 ? 0 : comps.Min(c =>
            {
                var inv = Inventory(Str(c, "ItemID"), locId);
                var per = Math.Max(1, Num(c, "Quantity"));
                return inv == null ? 0 : Math.Floor(Math.Max(0, Num(inv, "Quantity")) / per);
            });
            if (Num(ki, "Quantity") != q || ki["Quantity"] == null) { ki["Quantity"] = q; if (touch) Touch(ki); }
        }
    }
}
