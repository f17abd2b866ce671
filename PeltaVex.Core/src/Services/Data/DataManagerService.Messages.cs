#nullable disable
using System.Globalization;
using PeltaVex.Core.Models.DataBase;

namespace PeltaVex.Core.Services.Data;

/// <summary>
/// The chat's messages (PushMessage) and the colleagues' message state (Staff.NewMessagesCount,
/// Staff.LastMessageDate, stored as UTC like every other date).
/// </summary>
public partial class DataManagerService
{
	public async Task WriteAllMessagesToDb(List<PushMessage> messageList)
	{
		var currentStaffId = await GetCurrentStaffId();
		var held = await GetTableQuery<PushMessage>().ToListAsync();
		var kept = new List<PushMessage>();

		foreach (var message in messageList)
		{
			var row = held.FirstOrDefault(h => h.MessageId == message.MessageId)
			          ?? held.FirstOrDefault(h => h.MessageId == "0" && h.StaffId == message.StaffId && h.EID == message.EID && h.Message == message.Message && !kept.Contains(h));
			if (row == null)
			{
				await AddItemAsync(message);
				if (message.StaffId != currentStaffId)
				{
					var date = DateTime.TryParseExact(message.Date, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var sent) ? sent : DateTime.Now;
					await UpdateStaffNewDate(message.StaffId, date);
				}
				continue;
			}

			kept.Add(row);
			// A read mark the server has not had yet (Transfer 2) stays.
			await ExecuteNonQueryAsync("update PushMessage set MessageId = ?, IsViewed = ? where Id = ?",
				message.MessageId, message.IsViewed || row.Transfer == 2, row.Id);
		}

		// What the server does not list is not the user's (another user's on this device), except
		// the user's own messages that have not reached the server.
		foreach (var row in held.Except(kept).Where(h => !(h.MessageId == "0" && h.StaffId == currentStaffId)))
			await DeleteItemAsync(row);

		await ExecuteNonQueryAsync("update Staff set NewMessagesCount = (select count(*) from PushMessage " +
			"where PushMessage.StaffId = Staff.Id and PushMessage.EID = ? and PushMessage.IsViewed = 0)", currentStaffId);
	}

	public async Task WriteOwnMessageToDb(PushMessage pushMessage)
	{
		await AddItemAsync(pushMessage);
	}

	public async Task MarkMessagesFromMessageTreeAsRead(string mid)
	{
		await ExecuteNonQueryAsync("update PushMessage set IsViewed = 1 where MessageId = ?", mid);
	}

	public async Task MarkMessagesFromMessageTreeAsNotTransferedByMessageId(string mid)
	{
		await ExecuteNonQueryAsync("update PushMessage set Transfer = 2 where MessageId = ?", mid);
	}

	public async Task UpdateStaffNewDate(int staffId, DateTime datum)
	{
		await ExecuteNonQueryAsync("update Staff set LastMessageDate = ? where Id = ?", datum.ToUniversalTime(), staffId);
	}

	public async Task UpdateStaffSetAsRead(int staffId)
	{
		await ExecuteNonQueryAsync("update Staff set NewMessagesCount = 0 where Id = ?", staffId);
	}
}
