using PeltaVex.Infrastructure.Models.Base;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A message from the server's message list (message).
/// </summary>
public class Message : BaseItem
{
    public DateTime Date { get; set; }

    public bool Read { get; set; }

    /// <summary>
    /// absender: the sender's name as the server writes it.
    /// </summary>
    public string Sender { get; set; }

    /// <summary>
    /// empfaenger: the staff number of the recipient.
    /// </summary>
    public int RecipientId { get; set; }

    /// <summary>
    /// betreff.
    /// </summary>
    public string Subject { get; set; }

    /// <summary>
    /// text.
    /// </summary>
    public string Text { get; set; }
}
