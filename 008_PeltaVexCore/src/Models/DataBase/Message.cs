using PeltaVex.Infrastructure.Models.Base;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A message from the server's message list (message).
/// </summary>
public class Message : BaseItem
{
    public DateTime Date { get; set; }

    public bool Read { get; set; }
}
