// Stand-in for the info server and the organisation's server (PeltaVex backend): reads the seed
// file (seed.json) into a BackendStore. Seed layout:
//   company   {id, name, licences, planning_method, token_ttl_minutes}
//   staff     [{nummer, password, vorname, nachname, nickname, funktion, team, permissions}] -> also the `personal` rows
//   documents [{client_id, file (under documents/ beside the seed), document_type, days_ago}]
//   pictures  [{client_id, progress_id, staff, day}] -> a small PNG made here, listed by progressPictures
//   push      [{sid, eid, date, message}]
//   data      {ServerData key: [rows with the DTO's JSON names]}; a pick-list entry may be a bare
//             string, which becomes {id, bezeichnung} (SpinnerId) or {id, nr, bezeichnung} (SpinnerNr).
// Strings may hold "{dN}" (N days from today, dd.MM.yyyy), resolved each time rows are served; a
// row with "_staff" is sent only to that staff member.
// Values as the app's import reads them: standard_leistung.kk_posnr is the numeric catalogue
// position that standard_funktion.kk_posnr, planung.lcode and rai_spitex_leistungscode.tallevio_id
// name, its sort the time-picker type (0 = time span, 11 = count); planung.datum is the planned
// start and zeit the planned duration (hh:mm); verlauf.extension1 is the schlagwort nr;
// medikation.extension2 the weekdays Mon..Sun as 1/0 (absent = every day); pick-list answers of
// the care forms are their text, pick-list references (ids) are numbers.
using System.IO.Compression;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PeltaVex.Backend;

public static class SeedLoader
{
    public static BackendStore Load(string seedPath)
    {
        var fullPath = Path.GetFullPath(seedPath);
        var root = Parse(File.ReadAllText(fullPath));
        var baseDir = Path.GetDirectoryName(fullPath)!;
        var company = (JObject)root["company"] ?? throw new InvalidDataException("seed: company missing");

        var store = new BackendStore
        {
            CompanyId = (string)company["id"],
            CompanyName = (string)company["name"],
            PlanningMethod = (string)company["planning_method"] ?? "1",
            Licences = (int)company["licences"],
            TokenLifetime = TimeSpan.FromMinutes((double?)company["token_ttl_minutes"] ?? 720),
        };

        foreach (JObject s in root["staff"] ?? new JArray())
        {
            var member = s.ToObject<StaffMember>();
            store.Staff.Add(member);
            store.AddSeedRow("personal", new JObject
            {
                ["vorname"] = member.Vorname,
                ["nachname"] = member.Nachname,
                ["nummer"] = member.Nummer,
                ["barmanid"] = member.Permissions,
                ["funktion"] = member.Funktion,
                ["nickname"] = member.Nickname,
            });
        }

        foreach (var prop in ((JObject)root["data"] ?? new JObject()).Properties())
        {
            if (Array.IndexOf(BackendStore.ListKeys, prop.Name) < 0)
                throw new InvalidDataException($"seed: '{prop.Name}' is not a ServerData key");
            int n = 0;
            foreach (var item in (JArray)prop.Value)
            {
                n++;
                JObject row = item as JObject;
                if (item.Type == JTokenType.String)
                    row = BackendStore.SpinnerNrKeys.Contains(prop.Name)
                        ? new JObject { ["id"] = n, ["nr"] = n, ["bezeichnung"] = item }
                        : new JObject { ["id"] = n, ["bezeichnung"] = item };
                store.AddSeedRow(prop.Name, row ?? throw new InvalidDataException($"seed: bad row in {prop.Name}"));
            }
        }

        foreach (JObject d in root["documents"] ?? new JArray())
        {
            var file = (string)d["file"];
            var name = Path.GetFileName(file);
            var clientId = (int)d["client_id"];
            store.AddDocument(new StoredFile
            {
                Name = name,
                Href = $"/documents/{clientId}/{Uri.EscapeDataString(name)}",
                Bytes = File.ReadAllBytes(Path.Combine(baseDir, "documents", file)),
                ClientId = clientId,
                DocumentType = (string)d["document_type"] ?? "document",
                Modified = new DateTimeOffset(DateTime.Today.AddDays(-((int?)d["days_ago"] ?? 0)).AddHours(8)),
            });
        }

        int picture = 0;
        foreach (JObject p in root["pictures"] ?? new JArray())
        {
            picture++;
            var when = DateTime.Today.AddDays((int?)p["day"] ?? 0).AddHours(10);
            int clientId = (int)p["client_id"], progressId = (int)p["progress_id"], staffId = (int)p["staff"];
            var name = $"verlauf_{when:yyyyMMddHHmm}_{progressId}_{picture}_{clientId}_{staffId}.png";
            store.AddPicture(new StoredFile
            {
                Name = name,
                Href = "/attachments/" + name,
                Bytes = Png(16, 16, (byte)(60 * picture), 120, 200),
                ClientId = clientId,
                ProgressId = progressId,
                StaffId = staffId,
                DocumentType = "attachment",
                Modified = new DateTimeOffset(when),
            });
        }

        foreach (JObject m in root["push"] ?? new JArray())
            store.AddSeedPush(new PushMessage
            {
                Mid = (string)m["mid"],
                Sid = (int)m["sid"],
                Eid = (int)m["eid"],
                Date = (string)m["date"],
                Message = (string)m["message"],
                Sync = (int?)m["sync"] ?? 0,
            });

        return store;
    }

    /// <summary>JSON as the wire carries it: date-like strings stay strings, decimals stay exact.</summary>
    public static JToken Parse(string json)
    {
        using var reader = new JsonTextReader(new StringReader(json))
        {
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Decimal,
        };
        return JToken.ReadFrom(reader);
    }

    /// <summary>A plain RGB PNG of one colour with a lighter diagonal.</summary>
    public static byte[] Png(int width, int height, byte r, byte g, byte b)
    {
        var raw = new byte[height * (1 + width * 3)];
        for (int y = 0, i = 0; y < height; y++)
        {
            raw[i++] = 0; // filter: none
            for (int x = 0; x < width; x++, i += 3)
            {
                bool diagonal = x == y;
                raw[i] = diagonal ? (byte)255 : r;
                raw[i + 1] = diagonal ? (byte)255 : g;
                raw[i + 2] = diagonal ? (byte)255 : b;
            }
        }
        using var png = new MemoryStream();
        png.Write([0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A]);
        var header = new byte[13];
        WriteBigEndian(header, 0, (uint)width);
        WriteBigEndian(header, 4, (uint)height);
        header[8] = 8; // bit depth
        header[9] = 2; // colour type: RGB
        Chunk(png, "IHDR", header);
        using (var packed = new MemoryStream())
        {
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, leaveOpen: true)) z.Write(raw);
            Chunk(png, "IDAT", packed.ToArray());
        }
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var buf = new byte[12 + data.Length];
        WriteBigEndian(buf, 0, (uint)data.Length);
        for (int i = 0; i < 4; i++) buf[4 + i] = (byte)type[i];
        data.CopyTo(buf, 8);
        WriteBigEndian(buf, 8 + data.Length, Crc32(buf.AsSpan(4, 4 + data.Length)));
        s.Write(buf);
    }

    static void WriteBigEndian(byte[] buf, int at, uint v)
    {
        buf[at] = (byte)(v >> 24); buf[at + 1] = (byte)(v >> 16); buf[at + 2] = (byte)(v >> 8); buf[at + 3] = (byte)v;
    }

    static uint Crc32(ReadOnlySpan<byte> data)
    {
        uint crc = 0xFFFFFFFF;
        foreach (var d in data)
        {
            crc ^= d;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        return ~crc;
    }
}
