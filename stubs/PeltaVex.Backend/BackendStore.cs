// Stand-in for the info server and the organisation's server (PeltaVex backend): the state it
// keeps in memory (company, staff, sessions and licences, the ServerData tables with a version per
// row, sync cursors, files, push messages). Every public member takes the one lock.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace PeltaVex.Backend;

public sealed class StaffMember
{
    public int Nummer { get; set; }
    public string Password { get; set; }
    public string Vorname { get; set; }
    public string Nachname { get; set; }
    public string Nickname { get; set; }
    public int? Funktion { get; set; }
    public string Team { get; set; }
    /// <summary>One digit per slot: slots 0-2 the old rule ('4' = may edit care planning,
    /// medication, biography), slot N = PermissionPosition N with a PermissionLevel digit (0, 1, 3).</summary>
    public string Permissions { get; set; }
    public string DisplayName => $"{Vorname} {Nachname}";
}

public sealed class Session
{
    public string Token { get; init; }
    public int StaffId { get; init; }
    public string DeviceId { get; init; }
    public DateTime ExpiresUtc { get; init; }
}

public sealed class StoredFile
{
    public string Name { get; init; }
    public string Href { get; init; }
    public byte[] Bytes { get; init; }
    public int ClientId { get; init; }
    public string DocumentType { get; init; }
    public int? ProgressId { get; init; }
    public int StaffId { get; init; }
    public DateTimeOffset Modified { get; init; }
}

public sealed class PushMessage
{
    public string Mid { get; set; }
    public int Sid { get; set; }
    public int Eid { get; set; }
    public string Date { get; set; }
    public string Message { get; set; }
    public string Visibility { get; set; } = "1";
    public string Command { get; set; } = "0";
    public int Sync { get; set; }
}

public enum LoginOutcome { Ok, BadCredentials, LicenceExceeded }

public sealed partial class BackendStore
{
    /// <summary>The 87 list keys of ServerData (the download root), in its order.</summary>
    public static readonly string[] ListKeys =
    [
        "patient", "standard_leistung", "standard_funktion", "planung", "rai_leist_verordnung_detail",
        "rai_leistungscode", "personal", "rai_spitex_leistungscode", "verlauf_textbst", "pflegeplanung",
        "schlagwort", "medikation", "raicode_funktion", "vitalwerte", "verlauf", "sturzprotokoll",
        "schmerzprot", "ein_ausfuhr", "comburtest", "message",
        "puls_bem", "temperatur_bem", "blutdruck_bem", "blutzucker_bem", "gewicht_bem", "pdok_stuhlgang",
        "pdok_vitalreserve1", "pdok_vitalreserve2", "pdok_vitalreserve3", "ernaehrung", "wdoku_entstehungsort",
        "wdoku_lokalisation", "wdoku_wundart", "wdoku_stadium", "klassifikation", "exsudation", "wdoku_exudat",
        "wundgeruch", "wundumgebung", "wdoku_wundrand", "wundreinigung", "wundumgebung_h", "wundfueller",
        "wundflaeche_bef", "wundabdeckung", "verbandfixierung", "vacuumversiegelung", "pdok_schutzmassnahmen",
        "pain_scale", "pain_value", "exsudate_quantity", "wound_moistening", "hilfsmittel", "pdok_verletzungsort",
        "sturzart", "sturzort", "sturzursache", "verletzungsart", "schuhwerk", "arzt", "spital",
        "sp_item1", "sp_item2", "sp_item3", "sp_item4", "sp_item5", "sp_item6", "sp_item7", "sp_item8",
        "sp_item9", "sp_item10", "sp_item11",
        "pdok_lc", "pdok_nitrit", "pdok_ph", "pdok_eiweiss", "pdok_glucose", "pdok_keton", "pdok_urobilinogen",
        "pdok_bilirubin", "pdok_blut", "pdok_haemoglobin", "fachperson", "wunddoku", "einfuhrart", "ausfuhrart", "biografie",
        "postfallevent",
    ];

    /// <summary>Pick lists whose rows are SpinnerNr {id, nr, bezeichnung}.</summary>
    public static readonly HashSet<string> SpinnerNrKeys =
    [
        "ernaehrung", "wdoku_lokalisation", "klassifikation", "exsudation", "wundgeruch", "wundumgebung",
        "wundreinigung", "wundumgebung_h", "wundfueller", "wundflaeche_bef", "wundabdeckung", "verbandfixierung",
        "vacuumversiegelung", "pain_scale", "pain_value", "exsudate_quantity", "wound_moistening", "sturzart",
        "sturzort", "sturzursache", "verletzungsart", "schuhwerk", "sp_item1", "sp_item2", "sp_item3", "sp_item4",
        "sp_item5", "sp_item6", "sp_item7", "sp_item8", "sp_item9", "sp_item10", "sp_item11", "einfuhrart",
        "ausfuhrart", "postfallevent",
    ];

    /// <summary>Pick lists whose rows are SpinnerId {id, bezeichnung}.</summary>
    public static readonly HashSet<string> SpinnerIdKeys =
    [
        "puls_bem", "temperatur_bem", "blutdruck_bem", "blutzucker_bem", "gewicht_bem", "pdok_stuhlgang",
        "pdok_vitalreserve1", "pdok_vitalreserve2", "pdok_vitalreserve3", "wdoku_entstehungsort", "wdoku_wundart",
        "wdoku_stadium", "wdoku_exudat", "wdoku_wundrand", "pdok_schutzmassnahmen", "pdok_verletzungsort", "spital",
        "pdok_lc", "pdok_nitrit", "pdok_ph", "pdok_eiweiss", "pdok_glucose", "pdok_keton", "pdok_urobilinogen",
        "pdok_bilirubin", "pdok_blut", "pdok_haemoglobin", "fachperson",
    ];

    /// <summary>The RootObjectExport lists that are records kept in the same-named table.</summary>
    public static readonly string[] RecordTables =
        ["vitalwerte", "verlauf", "sturzprotokoll", "schmerzprot", "ein_ausfuhr", "comburtest", "wunddoku", "biografie", "pflegeplanung", "medikation"];

    /// <summary>Export fields that are numbers on upload but strings in ServerData.</summary>
    static readonly Dictionary<string, string[]> NumbersToStrings = new()
    {
        ["vitalwerte"] = ["temperatur", "blutzucker", "gewicht", "groesse"],
        ["wunddoku"] = ["flaeche", "tiefe"],
        ["ein_ausfuhr"] = ["einfuhr", "ausfuhr", "aktueller_bedarf"],
    };

    public const string TokenKey = "@CompletenessAcknowledgementToken";
    public const string DateTimeFormat = "dd.MM.yyyy HH:mm:ss";

    readonly object _gate = new();
    long _version;
    readonly Dictionary<string, List<JObject>> _tables = ListKeys.ToDictionary(k => k, _ => new List<JObject>());
    readonly Dictionary<string, Session> _sessions = new();
    readonly Dictionary<string, long> _cursors = new();
    readonly Dictionary<string, (string CursorKey, long Version)> _pending = new();
    readonly List<StoredFile> _documents = new();
    readonly List<StoredFile> _pictures = new();
    readonly List<PushMessage> _push = new();
    readonly List<JObject> _performed = new();
    readonly Dictionary<int, Dictionary<string, string>> _pushTokens = new();
    readonly Dictionary<(string Table, int Staff, int SentId), int> _uploadedIds = new();
    readonly Dictionary<(int Staff, int Patient), int> _lastVerlauf = new();

    public string CompanyId { get; init; }
    public string CompanyName { get; init; }
    public string PlanningMethod { get; init; } = "1";
    /// <summary>How many different staff may hold a session at once.</summary>
    public int Licences { get; init; }
    public TimeSpan TokenLifetime { get; init; } = TimeSpan.FromHours(12);
    public List<StaffMember> Staff { get; } = new();

    // ---------- seed ----------

    internal void AddSeedRow(string key, JObject row)
    {
        row["_seed"] = true;
        row["_ver"] = ++_version;
        row["_created"] = _version;
        _tables[key].Add(row);
    }

    internal void AddSeedPush(PushMessage m) => _push.Add(m);
    internal void AddDocument(StoredFile f) => _documents.Add(f);
    internal void AddPicture(StoredFile f) => _pictures.Add(f);

    // ---------- staff, sessions, licences ----------

    public StaffMember FindStaff(string userId)
    {
        lock (_gate)
            return int.TryParse(userId?.Trim(), out var n) ? Staff.FirstOrDefault(s => s.Nummer == n) : null;
    }

    public StaffMember CheckCredentials(string userId, string password)
    {
        var s = FindStaff(userId);
        lock (_gate)
            return s != null && password != null && s.Password == password ? s : null;
    }

    /// <summary>
    /// Licence rule: the staff members holding an unexpired session are the licence holders. A
    /// login by a holder always succeeds; a login by anyone else succeeds only while there are
    /// fewer holders than Licences. A holder's new login on the same device ends its old session.
    /// </summary>
    public LoginOutcome Login(string userId, string password, string deviceId, out Session session, out StaffMember staff)
    {
        session = null;
        staff = CheckCredentials(userId, password);
        if (staff == null) return LoginOutcome.BadCredentials;
        lock (_gate)
        {
            PurgeExpired();
            var holders = _sessions.Values.Select(s => s.StaffId).ToHashSet();
            if (!holders.Contains(staff.Nummer) && holders.Count >= Licences)
                return LoginOutcome.LicenceExceeded;
            var me = staff.Nummer;
            if (!string.IsNullOrEmpty(deviceId))
                foreach (var old in _sessions.Values.Where(s => s.StaffId == me && s.DeviceId == deviceId).ToList())
                    _sessions.Remove(old.Token);
            session = new Session
            {
                Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant(),
                StaffId = me,
                DeviceId = deviceId,
                ExpiresUtc = DateTime.UtcNow + TokenLifetime,
            };
            _sessions[session.Token] = session;
            return LoginOutcome.Ok;
        }
    }

    public Session Authorize(string token)
    {
        if (string.IsNullOrEmpty(token)) return null;
        lock (_gate)
        {
            PurgeExpired();
            return _sessions.TryGetValue(token, out var s) ? s : null;
        }
    }

    /// <summary>Staff members currently holding a licence (an unexpired session).</summary>
    public IReadOnlyList<int> LicenceHolders()
    {
        lock (_gate)
        {
            PurgeExpired();
            return _sessions.Values.Select(s => s.StaffId).Distinct().Order().ToList();
        }
    }

    /// <summary>Logs a staff member out everywhere, which frees the licence.</summary>
    public void EndSessions(int staffId)
    {
        lock (_gate)
            foreach (var s in _sessions.Values.Where(s => s.StaffId == staffId).ToList())
                _sessions.Remove(s.Token);
    }

    void PurgeExpired()
    {
        var now = DateTime.UtcNow;
        foreach (var s in _sessions.Values.Where(s => s.ExpiresUtc <= now).ToList())
            _sessions.Remove(s.Token);
    }

    public bool ChangePassword(StaffMember staff, string newPassword)
    {
        if (string.IsNullOrWhiteSpace(newPassword) || newPassword == staff.Password) return false;
        lock (_gate) staff.Password = newPassword;
        return true;
    }

    public void SetPushToken(int staffId, string deviceId, string pushToken)
    {
        lock (_gate)
        {
            if (!_pushTokens.TryGetValue(staffId, out var d)) _pushTokens[staffId] = d = new();
            d[deviceId ?? ""] = pushToken;
        }
    }

    public string GetPushToken(int staffId, string deviceId = "")
    {
        lock (_gate)
            return _pushTokens.TryGetValue(staffId, out var d) && d.TryGetValue(deviceId ?? "", out var t) ? t : null;
    }

    // ---------- sync ----------

    static string CursorKey(Session s, string deviceId) => $"{s.StaffId}|{(string.IsNullOrEmpty(deviceId) ? s.Token : deviceId)}";

    /// <summary>
    /// Full: every live row the staff member may see, codtr "1". Incremental: the rows changed
    /// since this staff member's device last confirmed a download, codtr "1" (new since then),
    /// "2" (changed) or "3" (deleted). Every list key is present. The returned token confirms.
    /// </summary>
    public JObject Download(Session session, string deviceId, bool full)
    {
        lock (_gate)
        {
            var key = CursorKey(session, deviceId);
            long since = full ? 0 : _cursors.GetValueOrDefault(key);
            var token = Guid.NewGuid().ToString("N");
            var root = new JObject { [TokenKey] = token };
            foreach (var listKey in ListKeys)
            {
                var arr = new JArray();
                foreach (var row in _tables[listKey])
                {
                    var owner = row["_staff"];
                    if (owner != null && Int(owner) != session.StaffId) continue;
                    bool deleted = (bool?)row["_deleted"] ?? false;
                    string codtr;
                    if (full)
                    {
                        if (deleted) continue;
                        codtr = "1";
                    }
                    else
                    {
                        if ((long)row["_ver"] <= since) continue;
                        codtr = deleted ? "3" : (long)row["_created"] > since ? "1" : "2";
                    }
                    arr.Add(Present(row, codtr));
                }
                root[listKey] = arr;
            }
            _pending[token] = (key, _version);
            return root;
        }
    }

    /// <summary>Moves the device's cursor to the state the download with this token carried.</summary>
    public bool Confirm(string token)
    {
        lock (_gate)
        {
            if (string.IsNullOrEmpty(token) || !_pending.Remove(token, out var p)) return false;
            _cursors[p.CursorKey] = Math.Max(_cursors.GetValueOrDefault(p.CursorKey), p.Version);
            return true;
        }
    }

    /// <summary>
    /// Keeps the lists of an uploaded RootObjectExport. Record rows: codtr "3" deletes the row
    /// with that id; an id of an existing row of the same patient (and codtr not "1") replaces it;
    /// anything else is added under a new server id. Every kept row gets a new version, so the next
    /// download (the uploader's too) returns it with its server id. prest/prestrai are logged, and
    /// a prest whose id or leistungsid is a planung id marks that planung row done (durchgef 1).
    /// Returns the server ids per list.
    /// </summary>
    public JObject Upload(Session session, JObject root)
    {
        lock (_gate)
        {
            var stored = new JObject();
            foreach (var table in RecordTables)
            {
                if (root.GetValue(table, StringComparison.OrdinalIgnoreCase) is not JArray arr) continue;
                var ids = new JArray();
                foreach (var item in arr.OfType<JObject>())
                    ids.Add(Upsert(table, item, session.StaffId));
                stored[table] = ids;
            }
            foreach (var kind in new[] { "prest", "prestrai" })
            {
                if (root.GetValue(kind, StringComparison.OrdinalIgnoreCase) is not JArray arr) continue;
                foreach (var item in arr.OfType<JObject>())
                {
                    var copy = (JObject)item.DeepClone();
                    copy["_kind"] = kind;
                    copy["_staff"] = session.StaffId;
                    copy["_received"] = DateTime.Now.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                    _performed.Add(copy);
                    if (kind == "prest") MarkPlanungDone(item);
                }
                stored[kind] = arr.Count;
            }
            return stored;
        }
    }

    int Upsert(string table, JObject item, int staffId)
    {
        var keyField = table == "ein_ausfuhr" ? "nr" : "id";
        var rows = _tables[table];
        int sentId = Int(item[keyField]);
        if (sentId == 0 && keyField == "nr") sentId = Int(item["id"]);
        var codtr = (string)item["codtr"];
        int index = sentId > 0
            ? rows.FindIndex(r => Int(r[keyField]) == sentId && (item["patientnummer"] == null || Int(r["patientnummer"]) == Int(item["patientnummer"])))
            : -1;
        // The app sends an entry it uploaded again under the device's id (codtr "1") until it has
        // the entry's server id: it changes the row made from that upload.
        if (codtr == "1" && _uploadedIds.TryGetValue((table, staffId, sentId), out var uploaded))
            (sentId, codtr, index) = (uploaded, "2", rows.FindIndex(r => Int(r[keyField]) == uploaded));

        if (codtr == "3")
        {
            if (index >= 0) { rows[index]["_deleted"] = true; rows[index]["_ver"] = ++_version; }
            return sentId;
        }

        var row = (JObject)item.DeepClone();
        foreach (var p in row.Properties().Where(p => p.Name.StartsWith('_') || p.Value.Type == JTokenType.Null).ToList()) p.Remove();
        // The app's VitalValuesExport has non-nullable numbers, so a value not measured arrives as
        // 0: it is kept as not measured (pulse and blood pressure null, the others "").
        if (table == "vitalwerte")
        {
            foreach (var f in new[] { "puls", "blutdruck_sys", "blutdruck_dia" })
                if (row[f] is JValue { Type: JTokenType.Integer or JTokenType.Float } z && Convert.ToDecimal(z.Value, CultureInfo.InvariantCulture) == 0) row.Remove(f);
            foreach (var f in NumbersToStrings[table])
                if (row[f] is JValue { Type: JTokenType.Integer or JTokenType.Float } z && Convert.ToDecimal(z.Value, CultureInfo.InvariantCulture) == 0) row[f] = "";
        }
        if (NumbersToStrings.TryGetValue(table, out var fields))
            foreach (var f in fields)
                if (row[f] is JValue v && v.Type is JTokenType.Integer or JTokenType.Float)
                    row[f] = Convert.ToString(v.Value, CultureInfo.InvariantCulture);

        int id;
        row["_ver"] = ++_version;
        if (index >= 0 && codtr != "1")
        {
            id = sentId;
            row["_created"] = rows[index]["_created"];
            rows[index] = row;
        }
        else
        {
            id = rows.Select(r => Int(r[keyField])).DefaultIfEmpty(0).Max() + 1;
            row["_created"] = _version;
            rows.Add(row);
        }
        row[keyField] = id;
        if (keyField != "id") row["id"] = id;

        if (sentId != 0 && codtr == "1") _uploadedIds[(table, staffId, sentId)] = id;
        if (table == "verlauf")
        {
            _lastVerlauf[(staffId, Int(row["patientnummer"]))] = id;
        }
        return id;
    }

    /// <summary>
    /// The app sends a done planned service as prest with id = the planung id, leistungsid = its
    /// lcode and patientnummer = its pat_id; a service added on the device carries the device's own
    /// id, which these three together do not match.
    /// </summary>
    void MarkPlanungDone(JObject prest)
    {
        int id = Int(prest["id"]), lcode = Int(prest["leistungsid"]), patient = Int(prest["patientnummer"]);
        if (id == 0) return;
        foreach (var row in _tables["planung"].Where(r => Int(r["id"]) == id
                     && (lcode == 0 || Int(r["lcode"]) == lcode)
                     && (prest["patientnummer"] == null || Int(r["pat_id"]) == patient)))
        {
            row["durchgef"] = 1;
            row["_ver"] = ++_version;
        }
    }

    /// <summary>The live rows of one ServerData list as the app would get them (codtr "1").</summary>
    public IReadOnlyList<JObject> Rows(string listKey)
    {
        lock (_gate)
            return _tables[listKey].Where(r => !((bool?)r["_deleted"] ?? false)).Select(r => Present(r, "1")).ToList();
    }

    /// <summary>The prest/prestrai rows received (with _kind, _staff, _received).</summary>
    public IReadOnlyList<JObject> Performed()
    {
        lock (_gate) return _performed.Select(r => (JObject)r.DeepClone()).ToList();
    }

    static JObject Present(JObject row, string codtr)
    {
        var copy = (JObject)row.DeepClone();
        bool seeded = (bool?)row["_seed"] ?? false;
        foreach (var p in copy.Properties().ToList())
        {
            if (p.Name.StartsWith('_')) p.Remove();
            else if (seeded && p.Value is JValue { Type: JTokenType.String } v) p.Value = ResolveDates((string)v);
        }
        copy["codtr"] = codtr;
        return copy;
    }

    [GeneratedRegex(@"\{d([+-]?\d+)\}")]
    private static partial Regex DayToken();

    /// <summary>"{d0}" is today, "{d-2}" two days ago, as dd.MM.yyyy.</summary>
    public static string ResolveDates(string s) =>
        s == null || !s.Contains("{d") ? s
            : DayToken().Replace(s, m => DateTime.Today.AddDays(int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture));

    public static int Int(JToken t) => t switch
    {
        null => 0,
        JValue { Type: JTokenType.Integer } v => Convert.ToInt32(v.Value, CultureInfo.InvariantCulture),
        JValue { Type: JTokenType.Float } v => (int)Convert.ToDecimal(v.Value, CultureInfo.InvariantCulture),
        JValue { Type: JTokenType.String } v => int.TryParse((string)v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : 0,
        _ => 0,
    };

    // ---------- files ----------

    public IReadOnlyList<StoredFile> Documents() { lock (_gate) return _documents.ToList(); }
    public IReadOnlyList<StoredFile> Pictures() { lock (_gate) return _pictures.ToList(); }

    [GeneratedRegex(@"^verlauf_?(\d{12})_?(-?\d+)_(-?\d+)_(-?\d+)_(-?\d+)", RegexOptions.IgnoreCase)]
    private static partial Regex AttachmentName();

    /// <summary>
    /// Keeps an uploaded attachment. Its name verlauf_{yyyyMMddHHmm}_{progressId}_{imageId}_{patientId}_{staffId}.ext
    /// gives the client and the note: the app names a note the server has not sent back yet by
    /// the device's id it was uploaded with (the verlauf row's "id", codtr "1"), and a note the
    /// server sent by its server id. So the progress id is the server id of the verlauf row this
    /// staff member uploaded with that id, else a verlauf row of that client with that server id,
    /// else the row last uploaded for that client, else it stays as sent.
    /// </summary>
    public StoredFile AddAttachment(Session session, string fileName, byte[] bytes)
    {
        var name = Path.GetFileName(fileName ?? "upload.bin");
        int clientId = 0, staffId = session.StaffId;
        int? progressId = null;
        var m = AttachmentName().Match(name);
        lock (_gate)
        {
            if (m.Success)
            {
                int sentProgress = int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
                clientId = int.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture);
                progressId = ResolveProgress(staffId, sentProgress, clientId);
            }
            var file = new StoredFile
            {
                Name = name,
                Href = "/attachments/" + Uri.EscapeDataString(name),
                Bytes = bytes,
                ClientId = clientId,
                ProgressId = progressId,
                StaffId = staffId,
                DocumentType = "attachment",
                Modified = DateTimeOffset.Now,
            };
            _pictures.RemoveAll(p => p.Name == name);
            _pictures.Add(file);
            return file;
        }
    }

    int ResolveProgress(int staffId, int sentProgress, int clientId)
    {
        bool IsVerlaufOfClient(int id) => _tables["verlauf"].Any(r => Int(r["id"]) == id
            && !((bool?)r["_deleted"] ?? false) && (clientId == 0 || Int(r["patientnummer"]) == clientId));
        if (_uploadedIds.TryGetValue(("verlauf", staffId, sentProgress), out var mapped) && IsVerlaufOfClient(mapped)) return mapped;
        if (IsVerlaufOfClient(sentProgress)) return sentProgress;
        if (_lastVerlauf.TryGetValue((staffId, clientId), out var last)) return last;
        return sentProgress;
    }

    /// <summary>A file whose href ends the request path (the app doubles the path).</summary>
    public StoredFile FindByPath(string path)
    {
        if (string.IsNullOrEmpty(path)) return null;
        lock (_gate)
            return _documents.Concat(_pictures)
                .Where(f => path.EndsWith(Uri.UnescapeDataString(f.Href), StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(f => f.Href.Length)
                .FirstOrDefault();
    }

    public StoredFile FindByName(string name)
    {
        lock (_gate)
            return _documents.Concat(_pictures).FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    // ---------- push messages ----------

    public PushMessage SendPush(int from, int to, string text, string visibility, string command)
    {
        lock (_gate)
        {
            var next = _push.Select(p => int.TryParse(p.Mid, out var i) ? i : 0).DefaultIfEmpty(0).Max() + 1;
            var m = new PushMessage
            {
                Mid = next.ToString(CultureInfo.InvariantCulture),
                Sid = from,
                Eid = to,
                Date = DateTime.Now.ToString(DateTimeFormat, CultureInfo.InvariantCulture),
                Message = text,
                Visibility = string.IsNullOrEmpty(visibility) ? "1" : visibility,
                Command = string.IsNullOrEmpty(command) ? "0" : command,
            };
            _push.Add(m);
            return m;
        }
    }

    /// <summary>All messages the staff member sent or received, oldest first.</summary>
    public IReadOnlyList<PushMessage> PushFor(int staffId)
    {
        lock (_gate)
            return _push.Where(p => p.Sid == staffId || p.Eid == staffId)
                .Select(p => new PushMessage { Mid = p.Mid, Sid = p.Sid, Eid = p.Eid, Date = ResolveDates(p.Date), Message = p.Message, Visibility = p.Visibility, Command = p.Command, Sync = p.Sync })
                .ToList();
    }

    /// <summary>Marks the messages from sid to the user as synced (read); returns how many.</summary>
    public int MarkFromStaff(int userId, int sid)
    {
        lock (_gate)
        {
            var hits = _push.Where(p => p.Sid == sid && p.Eid == userId).ToList();
            hits.ForEach(p => p.Sync = 1);
            return hits.Count;
        }
    }

    public int MarkMessage(int userId, string mid)
    {
        lock (_gate)
        {
            var hits = _push.Where(p => p.Mid == mid && (p.Eid == userId || p.Sid == userId)).ToList();
            hits.ForEach(p => p.Sync = 1);
            return hits.Count;
        }
    }
}
