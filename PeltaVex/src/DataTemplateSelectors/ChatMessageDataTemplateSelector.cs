using Microsoft.Extensions.DependencyInjection;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Helpers;

namespace PeltaVex.DataTemplateSelectors;

/// <summary>
/// A chat message: the user's own (sent by the logged-in staff member) or the other person's.
/// </summary>
public class ChatMessageDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate MyMessageDataTemplate { get; set; }

    public DataTemplate TheirMessageDataTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container) =>
        item is PushMessage message && message.StaffId == StaffId() ? MyMessageDataTemplate : TheirMessageDataTemplate;

    /// <summary>
    /// The logged-in staff member, from the settings (read off the main thread, which the
    /// settings' storage may need).
    /// </summary>
    private static int StaffId()
    {
        var settings = ServiceHelper.Services?.GetService<ISettingsService>();
        return settings == null ? 0 : Task.Run(settings.GetStaffId).GetAwaiter().GetResult();
    }
}
