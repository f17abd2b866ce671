using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Core.ViewModels.CareDocumentation.Management;

/// <summary>
/// One choice of the attachments menu: its title and the way the attachment is picked.
/// </summary>
public class AttachmentsMenuItem(string tittle, SelectFileItemType type)
{
    public string Tittle { get; } = tittle;

    public SelectFileItemType Type { get; } = type;
}
