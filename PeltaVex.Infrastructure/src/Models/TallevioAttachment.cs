using Microsoft.Maui.Controls;

namespace PeltaVex.Infrastructure.Models;

/// <summary>
/// One tile of the attachments gallery; an empty Title or SubTitle hides that line.
/// </summary>
public class TallevioAttachment
{
    public string Title { get; set; }
    public string SubTitle { get; set; }
    public ImageSource Image { get; set; }
}
