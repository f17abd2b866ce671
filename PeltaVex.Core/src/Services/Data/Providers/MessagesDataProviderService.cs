/*
 * Reads push settings, push messages, staff and messages from the local database through the base
 * class's table queries, with one raw SQL query for the sorted staff search. Unread counts and
 * staff lists built from push messages leave out messages whose StaffId equals the passed staff
 * id, while the per-staff count keeps only that id. Message lists are shifted from UTC to local
 * time before they are returned; push messages and staff come back as stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Services.Data.Providers;

public class MessagesDataProviderService : BaseDataProviderService, IMessagesDataProviderService
{
    public MessagesDataProviderService(ISettingsService settingsService,
        IDatabaseService databaseService,
        ITallevioCrashlyticsService tallevioCrashlyticsService) : base(settingsService, databaseService, tallevioCrashlyticsService)
    {
    }

    public async Task<int> GetLoginStatus()
    {
        // FirstAsync throws when the PushSettings table has no row, so the login state can only be
        // read once settings have been stored.
        var pushSettings = await GetTableQuery<PushSettings>().FirstAsync();
        return pushSettings.Login;
    }

    // Alle Messages
    public async Task<List<PushMessage>> GetMessageListAsync()
    {
        return await GetTableQuery<PushMessage>().ToListAsync();
    }

    public async Task<int> CountUnreadMessagesAsync(int staffId)
    {
        // Counts unread push messages that carry any staff id other than the one passed, so
        // messages attributed to that staff id are left out.
        return await GetTableQuery<PushMessage>().CountAsync(x => x.StaffId != staffId && !x.IsViewed);
    }

    public async Task<List<Staff>> StaffMatchingLastnameListAsync(string filter)
    {
        return await GetTableQuery<Staff>().Where(x => x.Lastname.Contains(filter) || x.Firstname.Contains(filter))
            .OrderBy(x => x.Lastname).ToListAsync();
    }

    public async Task<List<Staff>> StaffMatchingLastnameListForUnreadMessagesAsync(string filter, int staffId)
    {
        var filteredStaffList = new List<Staff>();

        var staffList = await GetTableQuery<Staff>()
            .Where(x => x.Lastname.Contains(filter) || x.Firstname.Contains(filter) && x.Id != staffId)
            .OrderBy(x => x.Lastname).ToListAsync();

        // Each unread message from another staff id adds the matching staff from the filtered
        // list, so someone with two unread messages is added twice; the same object is added both
        // times, so Distinct below keeps one.
        foreach (var pushMessage in await GetTableQuery<PushMessage>().Where(x => x.StaffId != staffId && !x.IsViewed).ToListAsync())
        {
            filteredStaffList.AddRange(staffList.Where(staff => pushMessage.StaffId == staff.Id));
        }

        return filteredStaffList.Distinct().ToList();
    }

    public async Task<List<Staff>> StaffMatchingLastnameListSorted(int staffId, string filter)
    {
        // Also matches the filter against the id as text (in SQL: sqlite-net cannot translate
        // Id.ToString()). Sort order: most new messages first, then latest message, then last name.
        var like = $"%{filter}%";
        // The staff id is bound first and the same pattern three times, in placeholder order;
        // filter "12" becomes "%12%" and also matches staff with id 112.
        return await ExecuteQueryAsync<Staff>(
            "select * from Staff where Id <> ? and (Lastname like ? or Firstname like ? or cast(Id as text) like ?) " +
            "order by NewMessagesCount desc, LastMessageDate desc, Lastname", staffId, like, like, like);
    }

    // Alle Messages einer Person
    public async Task<List<PushMessage>> GetMessageListById(int id)
    {
        return await GetTableQuery<PushMessage>().Where(x => x.StaffId == id || x.EID == id)
            .OrderBy(m => m.Id).ToListAsync();
    }

    public async Task<List<PushMessage>> GetMessageListWithTransferCodeOne()
    {
        return await GetTableQuery<PushMessage>().Where(x => x.Transfer.Equals(1))
            .ToListAsync();
    }

    public async Task<List<PushMessage>> GetMessageListWithTransferCodeTwo()
    {
        return await GetTableQuery<PushMessage>().Where(x => x.Transfer.Equals(2))
            .ToListAsync();
    }

    public async Task<int> CountUnreadMessagesByStaff(int staffId)
    {
        return await GetTableQuery<PushMessage>().CountAsync(x => x.StaffId == staffId && !x.IsViewed);
    }

    public async Task<List<IGrouping<int, PushMessage>>> GetStaffListForUnreadMessages(int staffId)
    {
        // All unread messages are loaded and grouped in memory; each group's key is a StaffId and
        // holds that id's unread messages.
        var pushMessages = await GetTableQuery<PushMessage>().Where(x => !x.IsViewed).ToListAsync();

        return pushMessages.GroupBy(x => x.StaffId).ToList();
    }

    public async Task<PushMessage> GetMessage(string mid)
    {
        // Throws when no push message has that MessageId instead of returning null.
        return await GetTableQuery<PushMessage>().FirstAsync(x => x.MessageId.Equals(mid));
    }

    public async Task<List<Message>> GetAllUnreadMessages()
    {
        // Sorting happens in the query on the stored UTC dates, before the shift to local time
        // below.
        var messageList = await GetTableQuery<Message>().Where(m => m.Read == false).OrderBy(m => m.Date)
            .ToListAsync();

        foreach (var message in messageList)
        {
            message.DeepConvertFromUtc(TimeZoneInfo.Local);
        }

        return messageList;
    }

    public async Task<List<Message>> GetAllReadMessages()
    {
        var messageList = await GetTableQuery<Message>().Where(m => m.Read == true).OrderBy(m => m.Date)
            .ToListAsync();

        foreach (var message in messageList)
        {
            message.DeepConvertFromUtc(TimeZoneInfo.Local);
        }

        return messageList;
    }
}
