// Stand-in of the backend server: the envelope API (POST .../ObtabexApi.svc/ProcessJson).
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static StandIn.Store;

namespace StandIn;

public sealed partial class Envelope
{
    readonly Store st;
    readonly ILogger log;
    public Envelope(Store store, ILogger logger) { st = store; log = logger; }

    // ---- parsing -----------------------------------------------------------------------------

    /// <summary>Parses the request; on failure drops trailing commas and closes unclosed strings/braces, then retries.</summary>
    public static JObject ParseLenient(string text)
    {
        try { return Parse(text); } catch (JsonException) { }
        var t = Regex.Replace(text ?? "", @",\s*(?=[}\]])", "");
        var open = new Stack<char>();
        bool inStr = false, esc = false;
        foreach (var ch in t)
        {
            if (inStr) { if (esc) esc = false; else if (ch == '\\') esc = true; else if (ch == '"') inStr = false; continue; }
            if (ch == '"') inStr = true;
            else if (ch == '{' || ch == '[') open.Push(ch);
            else if ((ch == '}' || ch == ']') && open.Count > 0) open.Pop();
        }
        var sb = new StringBuilder(t.TrimEnd());
        if (inStr) sb.Append('"');
        while (open.Count > 0) sb.Append(open.Pop() == '{' ? '}' : ']');
        return Parse(sb.ToString());
    }

    /// <summary>
    /// Normalises a payload to a list of records: a bare array, an object whose single key holds an object
    /// or an array (any depth), or a single record (an object with "@" attributes).
    /// </summary>
    public static List<JObject> Items(JToken t)
    {
        var list = new List<JObject>();
        void Walk(JToken x)
        {
            if (x == null || x.Type == JTokenType.Null) return;
            if (x is JArray a) { foreach (var e in a) Walk(e); return; }
            if (x is not JObject o) return;
            if (o.Properties().Any(p => p.Name.StartsWith('@') || p.Name.StartsWith('_'))) { list.Add(o); return; }
            foreach (var p in o.Properties()) Walk(p.Value);
        }
        Walk(t);
        return list;
    }

    /// <summary>Reads attribute "@name" (also accepts "_name" or "name").</summary>
    static string A(JToken o, string name)
    {
        if (o is not JObject jo) return null;
        var t = jo.GetValue("@" + name, StringComparison.OrdinalIgnoreCase) ?? jo.GetValue("_" + name, StringComparison.OrdinalIgnoreCase)
                ?? jo.GetValue(name, StringComparison.OrdinalIgnoreCase);
        if (t == null || t.Type == JTokenType.Null) return null;
        return t.Type == JTokenType.Boolean ? t.ToString().ToLowerInvariant() : t.ToString().Trim();
    }

    // ---- replies -----------------------------------------------------------------------------

    static JObject Ok(JObject body = null, JObject status = null)
    {
        var s = new JObject { ["@Code"] = "200", ["@Text"] = "OK" };
        if (status != null) s.Merge(status);
        return new JObject { ["ResponseMessage"] = new JObject { ["Status"] = s, ["Body"] = body ?? new JObject() } };
    }

    public static JObject Fail(List<Err> errors)
    {
        var details = new JArray(errors.Select(e => new JObject { ["@ErrorCode"] = e.Code, ["@ErrorMsg"] = e.Msg, ["@RecordRef"] = e.Ref ?? "" }));
        return new JObject
        {
            ["ResponseMessage"] = new JObject
            {
                ["Status"] = new JObject { ["@Code"] = "400", ["@Text"] = "BadRequest" },
                ["Error"] = new JObject
                {
                    ["@ErrorCode"] = errors[0].Code,
                    ["@ErrorMsg"] = errors.Count == 1 ? errors[0].Msg : $"{errors.Count} errors: " + string.Join(" ", errors.Select(e => e.Msg)),
                    ["ErrorDetails"] = new JObject { ["ErrorDetail"] = details },
                },
                ["Body"] = new JObject(),
            }
        };
    }

    /// <summary>Copies the given entity fields as "@Field" attributes.</summary>
    static JObject At(JObject row, params string[] keys)
    {
        var o = new JObject();
        foreach (var k in keys) o["@" + k] = row[k]?.DeepClone() ?? JValue.CreateNull();
        return o;
    }

    // ---- dispatch ----------------------------------------------------------------------------

    public JObject Handle(JObject request, string authorization)
    {
        var root = request["nXML"] as JObject ?? request;
        var body = root["Body"] as JObject ?? throw new ApiFail("2400", "The request has no Body.");
        var cmd = body["Cmd"] as JObject ?? throw new ApiFail("2400", "The request has no Body.Cmd.");
        var op = $"{A(cmd, "Type")}/{A(cmd, "Command")}";
        var payload = body.Properties().FirstOrDefault(p => p.Name != "Cmd")?.Value;

        lock (st.Gate)
        {
            if (op.Equals("User/Login", StringComparison.OrdinalIgnoreCase)) return Login(cmd);
            var user = st.UserByToken(authorization)
                       ?? throw new ApiFail("2201", "The session is not valid (unknown or missing token). Please log in again.", "Authorization");
            var backup = (JObject)st.S.DeepClone();
            try
            {
                var reply = op.ToLowerInvariant() switch
                {
                    "termsconditions/get" => Terms(cmd, user),
                    "onetimepassword/get" => OtpGet(cmd, payload, user),
                    "onetimepassword/verify" => OtpVerify(cmd, payload, user),
                    "invtxhistory/get" => History(cmd, user),
                    "notification/subscribe" => Notify(cmd, payload, user, true),
                    "notification/unsubscribe" => Notify(cmd, payload, user, false),
                    "inventory/issue" or "inventory/return" or "inventory/cyclecount" or "inventory/destock" or "inventory/restock"
                        => Stock(A(cmd, "Command"), cmd, payload, user),
                    "restockreq/freeissue" => FreeIssue(cmd, payload, user),
                    "restockreq/receive" => RestockReceive(cmd, payload, user),
                    "transferreq/receive" => TransferMove(cmd, payload, user, receive: true),
                    "transferreq/transfer" => TransferMove(cmd, payload, user, receive: false),
                    "transferreq/create" => TransferCreate(cmd, payload, user),
                    _ => throw new ApiFail("2404", $"Unknown operation '{op}'.", op),
                };
                if (!op.Equals("InvTxHistory/Get", StringComparison.OrdinalIgnoreCase)) st.Save();
                return reply;
            }
            catch (ApiFail)
            {
                st.Restore(backup);
                throw;
            }
        }
    }

    /// <summary>When the call names a company, it must be known and inside the caller's company tree.</summary>
    JObject CheckCompany(JObject cmd, JObject user)
    {
        var mn = A(cmd, "CompanyMnemonic");
        if (string.IsNullOrEmpty(mn)) return null;
        var c = st.Company(mn) ?? throw new ApiFail("2008", $"Unknown company '{mn}'.", mn);
        var tree = st.CompanyIds(st.Root(st.Company(Str(user, "CompanyID"))), true);
        if (!tree.Contains(Str(c, "ID"))) throw new ApiFail("2201", $"User {Str(user, "UserName")} has no access to company {mn}.", mn);
        return c;
    }

    // ---- user, terms, OTP, notifications -----------------------------------------------------

    JObject Login(JObject cmd)
    {
        var name = A(cmd, "UserName");
        var user = st.User(name);
        if (user == null || Str(user, "_Password") == null || Str(user, "_Password") != (A(cmd, "Password") ?? ""))
            return Fail(new List<Err> { new("2202", "Invalid user name or password.", name ?? "") });
        var root = st.Root(st.Company(Str(user, "CompanyID")));
        var token = $"c={Str(root, "Mnemonic")}&u={Str(user, "UserName")}&t={Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant()}";
        var tokens = (JObject)st.S["Tokens"];
        tokens[token] = new JObject { ["User"] = Str(user, "UserName"), ["Issued"] = NowText };
        foreach (var old in tokens.Properties().Where(p => Eq(Str(p.Value, "User"), Str(user, "UserName"))).SkipLast(20).ToList()) old.Remove();
        st.Save();

        var tree = st.CompanyIds(root, true);
        var privs = user["_Privs"]?.Values<string>().ToList() ?? new List<string>();
        if (privs.Contains("*")) privs = st.S["PrivilegeCodes"]?.Values<string>().ToList() ?? new List<string>();
        var u = new JObject
        {
            ["@UserName"] = Str(user, "UserName"),
            ["@Userfullname"] = $"{Str(user, "FirstName")} {Str(user, "LastName")}".Trim(),
            ["@Token"] = token,
            ["@MobileAppSyncPeriod"] = st.Setting("MobileAppSyncPeriod", "15"),
            ["@CompanyId"] = Str(root, "ID"),
            ["@UserId"] = Str(user, "ID"),
            ["@FN"] = Str(user, "FirstName"), ["@LN"] = Str(user, "LastName"), ["@Email"] = Str(user, "Email"),
            ["@Firstname"] = Str(user, "FirstName"), ["@Lastname"] = Str(user, "LastName"),
            ["Privs"] = new JObject { ["Priv"] = new JArray(privs.Select(p => new JObject { ["@Code"] = p })) },
            ["UserNotifications"] = new JObject
            {
                ["UserNotification"] = new JArray((user["_Notifications"]?.Values<string>() ?? Enumerable.Empty<string>())
                    .Select(n => new JObject { ["@Name"] = n, ["@Subscribed"] = "true" }))
            },
            ["Locations"] = new JObject
            {
                ["LocationLite"] = new JArray(st.Rows("Locations").Where(l => !Flag(l, "IsDeleted") && tree.Contains(Str(l, "ManagedByCompanyID") ?? ""))
                    .Select(l => At(l, "ID", "ParentLocationID", "InventoryLocationTypeID", "ConfigurationID", "ManagedByCompanyID", "LocationManagementTypeID",
                        "PrimaryContactID", "Name", "Description", "IsDeleted", "IsNonStockLocation", "DeleteDate", "Mnemonic", "IsIdentifyUserByBadge", "Restricted")))
            },
            ["Companies"] = new JObject
            {
                ["CompanyLite"] = new JArray(st.Rows("Companies").Where(c => tree.Contains(Str(c, "ID")))
                    .Select(c => At(c, "ID", "Hierarchy", "Name", "Abbreviation", "Division", "Logo", "BrandingID", "IsDeleted", "DeleteDate", "Mnemonic", "IsAccessible")))
            },
        };
        log.LogInformation("Login {User} -> token for company {Company}", Str(user, "UserName"), Str(root, "Mnemonic"));
        return Ok(new JObject { ["User"] = u });
    }

    JObject UserFor(JObject cmd, JObject tokenUser)
    {
        var named = A(cmd, "UserName");
        if (string.IsNullOrEmpty(named)) return tokenUser;
        return st.User(named) ?? throw new ApiFail("2009", $"Unknown user '{named}'.", named);
    }

    JObject Terms(JObject cmd, JObject tokenUser)
    {
        CheckCompany(cmd, tokenUser);
        var user = UserFor(cmd, tokenUser);
        var pending = (user["_PendingTerms"] as JArray)?.OfType<JObject>().FirstOrDefault();
        if (pending == null) return Ok();
        var terms = st.Rows("Terms").FirstOrDefault(t => Eq(Str(t, "Id"), Str(pending, "Id")));
        if (terms == null) return Ok();
        if (Str(pending, "Since") == null) pending["Since"] = NowText;
        var days = (DateTime.UtcNow - (ParseDate(Str(pending, "Since")) ?? DateTime.UtcNow)).Days;
        return Ok(new JObject
        {
            ["TermsConditions"] = new JObject
            {
                ["TermsConditions"] = new JObject
                {
                    ["Id"] = Str(terms, "Id"), ["@Synopsis"] = Str(terms, "Synopsis"), ["@Title"] = Str(terms, "Title"), ["@Details"] = Str(terms, "Details"),
                    ["@PendingGracePeriodDays"] = Math.Max(0, (int)Num(terms, "GracePeriodDays") - days),
                }
            }
        });
    }

    JObject OtpGet(JObject cmd, JToken payload, JObject tokenUser)
    {
        var user = UserFor(cmd, tokenUser);
        var email = A(Items(payload).FirstOrDefault(), "EmailId");
        if (string.IsNullOrWhiteSpace(email) || !Eq(email, Str(user, "Email")))
            throw new ApiFail("2101", "The e-mail address does not match the one on file for this user.", email ?? "");
        var code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
        user["_Otp"] = new JObject { ["Code"] = code, ["Email"] = email, ["Expires"] = DateTime.UtcNow.AddMinutes(15).ToString("o") };
        log.LogInformation("One-time password for {User} ({Email}): {Code}", Str(user, "UserName"), email, code);
        var termsId = Str((user["_PendingTerms"] as JArray)?.FirstOrDefault(), "Id") ?? "";
        return Ok(new JObject
        {
            ["OneTimePasswords"] = new JObject { ["OneTimePassword"] = new JObject { ["@EmailId"] = email, ["@TermsConditionId"] = termsId, ["@OTP"] = code } }
        });
    }

    JObject OtpVerify(JObject cmd, JToken payload, JObject tokenUser)
    {
        var user = UserFor(cmd, tokenUser);
        var rec = Items(payload).FirstOrDefault();
        var otp = user["_Otp"] as JObject;
        var valid = otp != null && Str(otp, "Code") == A(rec, "OTP") && (ParseDate(Str(otp, "Expires")) ?? DateTime.MinValue) > DateTime.UtcNow
                    && (string.IsNullOrEmpty(A(rec, "EmailId")) || Eq(A(rec, "EmailId"), Str(otp, "Email")));
        if (!valid) throw new ApiFail("2102", "The one-time password is wrong or has expired.", A(rec, "OTP") ?? "");
        user.Remove("_Otp");
        var termsId = A(rec, "TermsConditionId");
        var pending = user["_PendingTerms"] as JArray ?? new JArray();
        foreach (var p in pending.OfType<JObject>().Where(p => string.IsNullOrEmpty(termsId) || Eq(Str(p, "Id"), termsId)).ToList())
        {
            ((JArray)(user["_AcceptedTerms"] ??= new JArray())).Add(new JObject { ["Id"] = Str(p, "Id"), ["At"] = NowText, ["Email"] = Str(otp, "Email") });
            p.Remove();
        }
        return Ok();
    }

    JObject Notify(JObject cmd, JToken payload, JObject tokenUser, bool subscribe)
    {
        CheckCompany(cmd, tokenUser);
        var user = UserFor(cmd, tokenUser);
        var names = Items(payload).Select(i => A(i, "Name")).Where(n => !string.IsNullOrWhiteSpace(n)).ToList();
        if (names.Count == 0) throw new ApiFail("2004", "No notification name was given.", "Notifications");
        var list = (JArray)(user["_Notifications"] ??= new JArray());
        foreach (var n in names)
        {
            var existing = list.FirstOrDefault(x => Eq(x.ToString(), n));
            if (subscribe && existing == null) list.Add(n);
            if (!subscribe) existing?.Remove();
        }
        return Ok();
    }

    // ---- transaction history -----------------------------------------------------------------

    JObject History(JObject cmd, JObject user)
    {
        var company = CheckCompany(cmd, user);
        var companies = company == null ? null : st.CompanyIds(company, true);
        var loc = A(cmd, "LocMnemonic");
        var types = (A(cmd, "TxTypes") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var from = ParseDate(A(cmd, "FromDate")) ?? DateTime.MinValue;
        var to = (ParseDate(A(cmd, "ToDate")) ?? DateTime.MaxValue.AddDays(-1)).AddMinutes(Num(st.S["Settings"], "TransactionTimeToleranceMinutes"));
        var start = (int)Math.Max(0, TryNum(A(cmd, "Start"), out var s) ? s : 0);
        var limit = (int)(TryNum(A(cmd, "Limit"), out var l) && l > 0 ? l : 10);
        var rows = st.Rows("Transactions").Reverse().Where(t =>
            (string.IsNullOrEmpty(loc) || Eq(A(t, "InventoryLocationMnemonic"), loc))
            && (companies == null || companies.Contains(Str(t, "_CompanyId") ?? ""))
            && (types.Length == 0 || types.Any(x => Eq(x, A(t, "TransactionType"))))
            && ParseDate(A(t, "TransactionDate")) is DateTime d && d >= from && d <= to)
            .OrderByDescending(t => ParseDate(A(t, "TransactionDate"))).ToList();
        var page = rows.Skip(start).Take(limit).Select(Public).ToList();
        return Ok(new JObject { ["Transactions"] = new JObject { ["Transaction"] = new JArray(page) } },
                  new JObject { ["@Count"] = page.Count.ToString(), ["@TotalRecords"] = rows.Count.ToString() });
    }

    /// <summary>Copy of a row without the internal "_" keys.</summary>
    public static JObject Public(JObject row)
    {
        var o = (JObject)row.DeepClone();
        foreach (var p in o.Properties().Where(p => p.Name.StartsWith('_')).ToList()) p.Remove();
        return o;
    }
}
