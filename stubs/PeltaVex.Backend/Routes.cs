// Stand-in for the info server and the organisation's server (PeltaVex backend): the routes. The
// app puts the operation in the query string (…/index.php?PeltaVex/2_1/<op>[&<sub>]), so routing
// reads the raw query and ignores the path; a GET without a known operation is a file download
// whose stored href ends the path. Every answer except a file download is JSON.
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.StaticFiles;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PeltaVex.Backend;

public sealed partial class Routes(BackendStore store, ILogger logger)
{
    const string DeviceHeader = "X-TALLEVIO-Device-ID";
    static readonly FileExtensionContentTypeProvider ContentTypes = new();

    public async Task HandleAsync(HttpContext ctx)
    {
        var (op, flags) = ParseQuery(ctx.Request.QueryString.Value);
        try
        {
            await DispatchAsync(ctx, op, flags);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "{Method} {Query} failed", ctx.Request.Method, ctx.Request.QueryString);
            if (!ctx.Response.HasStarted)
                await Json(ctx, 500, new JObject { ["errorcode"] = "server_error", ["errormessage"] = ex.Message });
        }
        logger.LogInformation("{Method} {Path}{Query} -> {Status}", ctx.Request.Method, ctx.Request.Path, ctx.Request.QueryString, ctx.Response.StatusCode);
    }

    [GeneratedRegex(@"^peltavex/\d+_\d+/", RegexOptions.IgnoreCase)]
    private static partial Regex ApiPrefix();

    /// <summary>"?PeltaVex/2_1/sync&amp;token=ab" → ("sync", {token: "ab"}); flags without '=' map to "".</summary>
    public static (string Op, Dictionary<string, string> Flags) ParseQuery(string query)
    {
        var q = ApiPrefix().Replace((query ?? "").TrimStart('?'), "");
        var parts = q.Split('&', StringSplitOptions.RemoveEmptyEntries);
        var flags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var part in parts.Skip(1))
        {
            int eq = part.IndexOf('=');
            if (eq < 0) flags[part] = "";
            else flags[part[..eq]] = Uri.UnescapeDataString(part[(eq + 1)..]);
        }
        return (parts.Length > 0 ? parts[0].ToLowerInvariant() : "", flags);
    }

    Task DispatchAsync(HttpContext ctx, string op, Dictionary<string, string> flags)
    {
        var method = ctx.Request.Method;
        bool post = HttpMethods.IsPost(method);
        return op switch
        {
            "backendurl" => Info(ctx, flags),
            "auth" => AuthAsync(ctx, flags),
            "sync" when flags.ContainsKey("token") => Confirm(ctx, flags["token"]),
            "sync" when post => UploadAsync(ctx),
            "sync" => Download(ctx, flags.ContainsKey("full")),
            "files" when post => FileUploadAsync(ctx),
            "files" => FilesList(ctx),
            "progresspictures" => PicturesList(ctx),
            "data" when HttpMethods.IsDelete(method) => Json(ctx, 200, new JObject()),
            "data" when flags.ContainsKey("documents") => FilesList(ctx),
            "data" when flags.ContainsKey("file") => DataFile(ctx, flags["file"]),
            "data" when post && ctx.Request.HasFormContentType => FileUploadAsync(ctx),
            "data" => DataList(ctx),
            _ when HttpMethods.IsGet(method) || HttpMethods.IsHead(method) => FileDownload(ctx),
            _ when HttpMethods.IsDelete(method) => Json(ctx, 200, new JObject()),
            _ => Json(ctx, 404, new JObject()),
        };
    }

    // ---------- info server ----------

    /// <summary>backendurl&amp;id=N → {id, url (this server, or null for an unknown id), planning_method}.</summary>
    Task Info(HttpContext ctx, Dictionary<string, string> flags)
    {
        var id = flags.GetValueOrDefault("id")?.Trim();
        bool known = id == store.CompanyId;
        int.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number);
        return Json(ctx, 200, new JObject
        {
            ["id"] = number,
            ["url"] = known ? new JValue(OwnAddress(ctx)) : JValue.CreateNull(),
            ["planning_method"] = known ? store.PlanningMethod : "0",
        });
    }

    static string OwnAddress(HttpContext ctx) =>
        BackendServer.BaseAddress(ctx.RequestServices) ?? $"{ctx.Request.Scheme}://{ctx.Request.Host}";

    // ---------- auth and messages (credentials in the body, no token) ----------

    async Task AuthAsync(HttpContext ctx, Dictionary<string, string> flags)
    {
        var body = await ReadFieldsAsync(ctx);
        string userId = body.GetValueOrDefault("userid"), password = body.GetValueOrDefault("password");
        var sub = flags.Keys.FirstOrDefault()?.ToLowerInvariant() ?? "";

        if (sub == "")
        {
            var outcome = store.Login(userId, password, ctx.Request.Headers[DeviceHeader], out var session, out var staff);
            switch (outcome)
            {
                case LoginOutcome.BadCredentials:
                    await Json(ctx, 401, new JObject { ["errorcode"] = "invalid_credentials", ["errormessage"] = "Unknown user or wrong password." });
                    return;
                case LoginOutcome.LicenceExceeded:
                    await Json(ctx, 401, new JObject
                    {
                        ["errorcode"] = "license_exceeded",
                        ["errormessage"] = $"All {store.Licences} licences of company {store.CompanyId} are in use.",
                    });
                    return;
            }
            await Json(ctx, 200, new JObject
            {
                ["accesstoken"] = session.Token,
                ["api_version"] = 2,
                ["Api_revision"] = 1,
                ["displayname"] = staff.DisplayName,
                ["initials"] = staff.Nickname,
                ["company"] = store.CompanyName,
                ["team"] = staff.Team,
                ["instantsync"] = "1",
                ["permissions"] = staff.Permissions,
            });
            return;
        }

        if (sub == "check_user")
        {
            await Json(ctx, 200, new JObject { ["User_exists"] = store.FindStaff(userId) != null });
            return;
        }

        if (!CredentialCalls.Contains(sub))
        {
            await Json(ctx, 404, new JObject());
            return;
        }
        var user = store.CheckCredentials(userId, password);
        if (user == null)
        {
            await Json(ctx, 401, new JObject());
            return;
        }

        switch (sub)
        {
            case "set_push_token":
                store.SetPushToken(user.Nummer, ctx.Request.Headers[DeviceHeader], body.GetValueOrDefault("pushtoken"));
                await Json(ctx, 200, new JObject());
                break;
            case "set_new_password":
                var newPassword = body.GetValueOrDefault("newpassword") ?? body.GetValueOrDefault("newpass") ?? body.GetValueOrDefault("passwordnew");
                if (store.ChangePassword(user, newPassword)) await Json(ctx, 200, new JObject());
                else await Json(ctx, 400, new JObject { ["errorcode"] = "invalid_new_password", ["errormessage"] = "The new password is empty or unchanged." });
                break;
            case "set_push":
                if (!int.TryParse(body.GetValueOrDefault("pushto"), out var to) || string.IsNullOrEmpty(body.GetValueOrDefault("message")))
                {
                    await Json(ctx, 400, new JObject { ["errorcode"] = "invalid_message", ["errormessage"] = "push_to and message are required." });
                    break;
                }
                var sent = store.SendPush(user.Nummer, to, body["message"], body.GetValueOrDefault("visibility"), body.GetValueOrDefault("command"));
                await Json(ctx, 200, new JObject { ["mid"] = sent.Mid });
                break;
            case "get_push_all":
                await Json(ctx, 200, new JArray(store.PushFor(user.Nummer).Select(p => new JObject
                {
                    ["mid"] = p.Mid,
                    ["sid"] = p.Sid,
                    ["eid"] = p.Eid,
                    ["date"] = p.Date,
                    ["message"] = p.Message,
                    ["visibility"] = p.Visibility,
                    ["command"] = p.Command,
                    ["sync"] = p.Sync,
                })));
                break;
            case "mark_push_as_synced_by_staff_id":
                int.TryParse(body.GetValueOrDefault("sid"), out var sid);
                await Json(ctx, 200, new JObject { ["marked"] = store.MarkFromStaff(user.Nummer, sid) });
                break;
            case "mark_push_as_synced_by_message_id":
                await Json(ctx, 200, new JObject { ["marked"] = store.MarkMessage(user.Nummer, body.GetValueOrDefault("mid")) });
                break;
        }
    }

    static readonly HashSet<string> CredentialCalls =
    [
        "set_push_token", "set_new_password", "set_push", "get_push_all",
        "mark_push_as_synced_by_staff_id", "mark_push_as_synced_by_message_id",
    ];

    // ---------- data calls (Authorization: Accesstoken token="…") ----------

    [GeneratedRegex(@"token=""?([^"",\s]*)", RegexOptions.IgnoreCase)]
    private static partial Regex TokenInHeader();

    Session SessionOf(HttpContext ctx)
    {
        var m = TokenInHeader().Match(ctx.Request.Headers.Authorization.ToString());
        return m.Success ? store.Authorize(m.Groups[1].Value) : null;
    }

    static Task Unauthorized(HttpContext ctx) => Json(ctx, 401, new JObject());

    Task Download(HttpContext ctx, bool full)
    {
        var session = SessionOf(ctx);
        if (session == null) return Unauthorized(ctx);
        return Json(ctx, 200, store.Download(session, ctx.Request.Headers[DeviceHeader], full));
    }

    Task Confirm(HttpContext ctx, string token)
    {
        if (SessionOf(ctx) == null) return Unauthorized(ctx);
        return Json(ctx, store.Confirm(token) ? 200 : 404, new JObject());
    }

    async Task UploadAsync(HttpContext ctx)
    {
        var session = SessionOf(ctx);
        if (session == null) { await Unauthorized(ctx); return; }
        var body = await ReadJsonAsync(ctx);
        if (body is not JObject root)
        {
            await Json(ctx, 400, new JObject { ["errorcode"] = "invalid_body", ["errormessage"] = "Expected a RootObjectExport JSON object." });
            return;
        }
        await Json(ctx, 200, new JObject { ["stored"] = store.Upload(session, root) });
    }

    Task FilesList(HttpContext ctx)
    {
        if (SessionOf(ctx) == null) return Unauthorized(ctx);
        return Json(ctx, 200, new JObject { ["documents"] = new JArray(store.Documents().Select(Describe)) });
    }

    Task PicturesList(HttpContext ctx)
    {
        if (SessionOf(ctx) == null) return Unauthorized(ctx);
        var list = new JArray(store.Pictures().Select(Describe));
        // The app's list type is not in the tree; the same array goes under each likely name.
        return Json(ctx, 200, new JObject { ["progressPictures"] = list, ["pictures"] = list.DeepClone(), ["documents"] = list.DeepClone() });
    }

    static JObject Describe(StoredFile f)
    {
        var o = new JObject
        {
            ["name"] = f.Name,
            ["size"] = f.Bytes.Length,
            ["last_modified"] = (double)f.Modified.ToUnixTimeSeconds(),
            ["href"] = f.Href,
            ["client_id"] = f.ClientId,
            ["document_type"] = f.DocumentType,
        };
        if (f.ProgressId.HasValue)
        {
            o["progress_id"] = f.ProgressId.Value;
            o["staff_id"] = f.StaffId;
        }
        return o;
    }

    async Task FileUploadAsync(HttpContext ctx)
    {
        var session = SessionOf(ctx);
        if (session == null) { await Unauthorized(ctx); return; }
        if (!ctx.Request.HasFormContentType)
        {
            await Json(ctx, 400, new JObject { ["errorcode"] = "invalid_body", ["errormessage"] = "Expected multipart/form-data with a file part." });
            return;
        }
        var form = await ctx.Request.ReadFormAsync();
        var stored = new JArray();
        foreach (var file in form.Files)
        {
            using var ms = new MemoryStream();
            await file.CopyToAsync(ms);
            stored.Add(Describe(store.AddAttachment(session, file.FileName, ms.ToArray())));
        }
        await Json(ctx, stored.Count > 0 ? 200 : 400, new JObject { ["files"] = stored });
    }

    async Task FileDownload(HttpContext ctx)
    {
        var file = store.FindByPath(ctx.Request.Path.Value);
        if (file == null) { await Json(ctx, 404, new JObject()); return; }
        if (SessionOf(ctx) == null) { await Unauthorized(ctx); return; }
        ctx.Response.StatusCode = 200;
        ctx.Response.ContentType = ContentTypes.TryGetContentType(file.Name, out var type) ? type : "application/octet-stream";
        ctx.Response.ContentLength = file.Bytes.Length;
        if (!HttpMethods.IsHead(ctx.Request.Method))
            await ctx.Response.Body.WriteAsync(file.Bytes);
    }

    Task DataList(HttpContext ctx)
    {
        if (SessionOf(ctx) == null) return Unauthorized(ctx);
        return Json(ctx, 200, new JObject { ["files"] = new JArray(store.Documents().Concat(store.Pictures()).Select(f => f.Name)) });
    }

    Task DataFile(HttpContext ctx, string name)
    {
        if (SessionOf(ctx) == null) return Unauthorized(ctx);
        var file = store.FindByName(name);
        return file == null
            ? Json(ctx, 404, new JObject())
            : Json(ctx, 200, new JObject { ["Data"] = Convert.ToBase64String(file.Bytes), ["FileName"] = file.Name });
    }

    // ---------- helpers ----------

    static Task Json(HttpContext ctx, int status, JToken body)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        return ctx.Response.WriteAsync(body.ToString(Formatting.None));
    }

    /// <summary>The body as JSON (a JSON string holding JSON is unwrapped); null if it is not JSON.</summary>
    static async Task<JToken> ReadJsonAsync(HttpContext ctx)
    {
        using var reader = new StreamReader(ctx.Request.Body);
        var text = await reader.ReadToEndAsync();
        try
        {
            var token = SeedLoader.Parse(text);
            return token.Type == JTokenType.String ? SeedLoader.Parse((string)token) : token;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// The body's top-level fields as strings, keyed case- and underscore-insensitively
    /// ("user_id", "UserId" and "userid" are all "userid"). JSON or a form body.
    /// </summary>
    static async Task<Dictionary<string, string>> ReadFieldsAsync(HttpContext ctx)
    {
        var fields = new Dictionary<string, string>();
        static string Key(string k) => k.Replace("_", "").Replace("-", "").ToLowerInvariant();
        if (ctx.Request.HasFormContentType)
        {
            foreach (var (k, v) in await ctx.Request.ReadFormAsync()) fields[Key(k)] = v.ToString();
            return fields;
        }
        if (await ReadJsonAsync(ctx) is JObject o)
            foreach (var p in o.Properties())
                fields[Key(p.Name)] = p.Value.Type == JTokenType.Null ? null
                    : p.Value is JValue v ? Convert.ToString(v.Value, CultureInfo.InvariantCulture) : p.Value.ToString(Formatting.None);
        return fields;
    }
}
