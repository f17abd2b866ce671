using System.Globalization;
using Newtonsoft.Json;
using PeltaVex.Infrastructure.Converters;
using PeltaVex.Infrastructure.Models.Base;
using SQLite;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A chat message. The server's get_push_all answer is deserialised straight into this class, so
/// the JSON names below are the server's field names; Id and Transfer are local only.
/// </summary>
public class PushMessage : BaseItem
{
    private static readonly string[] DateFormats = { "dd.MM.yyyy HH:mm:ss", "dd.MM.yyyy HH:mm", "dd.MM.yyyy" };

    /// <summary>
    /// The server's message id, "0" until the server has stored the message.
    /// </summary>
    [JsonProperty("mid")]
    public string MessageId { get; set; }

    /// <summary>
    /// The sender.
    /// </summary>
    [JsonProperty("sid")]
    public int StaffId { get; set; }

    /// <summary>
    /// The recipient.
    /// </summary>
    [JsonProperty("eid")]
    public int EID { get; set; }

    /// <summary>
    /// Text starting with the day as dd.MM.yyyy; the clean-up SQL reads the year, month and day
    /// from those positions.
    /// </summary>
    [JsonProperty("date")]
    public string Date { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }

    /// <summary>
    /// Whether the message has been read.
    /// </summary>
    [JsonProperty("sync")]
    [JsonConverter(typeof(BooleanJsonConverter))]
    public bool IsViewed { get; set; }

    /// <summary>
    /// Local send state: 1 when sending failed and the message waits for a retry.
    /// </summary>
    [JsonIgnore]
    public int Transfer { get; set; }

    /// <summary>
    /// Date without its seconds, for example "05.03.2024 14:07" for "05.03.2024 14:07:33"; a date
    /// without time stays as it is, and text in another format is shown unchanged.
    /// </summary>
    [Ignore]
    [JsonIgnore]
    public string ShortDate =>
        DateTime.TryParseExact(Date, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
            ? date.ToString(Date.Length > 10 ? "dd.MM.yyyy HH:mm" : "dd.MM.yyyy")
            : Date;
}
