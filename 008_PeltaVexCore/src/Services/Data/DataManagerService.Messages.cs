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

		foreach (var message in messageList)
		{
			if (held.Any(h => h.MessageId == message.MessageId))
				continue;

			var own = held.FirstOrDefault(h => h.MessageId == "0" && h.StaffId == message.StaffId && h.EID == message.EID && h.Message == message.Message);
			if (own != null)
			{
				own.MessageId = message.MessageId;
				await ExecuteNonQueryAsync("update PushMessage set MessageId = ? where Id = ?", message.MessageId, own.Id);
				continue;
			}

			await AddItemAsync(message);
			held.Add(message);
			if (message.StaffId != currentStaffId && !message.IsViewed)
			{
				var date = DateTime.TryParseExact(message.Date, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var sent) ? sent : DateTime.Now;
				await ExecuteNonQueryAsync("update Staff set NewMessagesCount = NewMessagesCount + 1, LastMessageDate = ? where Id = ?", date.ToUniversalTime(), message.StaffId);
			}
		}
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
