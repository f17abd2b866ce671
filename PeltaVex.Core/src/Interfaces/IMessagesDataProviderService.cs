/*
 * Declares the asynchronous messaging contract over IBaseDataProviderService: unread counts per
 * staff id, read and unread Message lists, PushMessage lookups by string id, numeric id or
 * transfer code, and Staff searches by last-name filter.
 */
namespace PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;

public interface IMessagesDataProviderService : IBaseDataProviderService
{
	Task<int> CountUnreadMessagesAsync(int staffID);
	Task<int> CountUnreadMessagesByStaff(int staffID);
	Task<List<Message>> GetAllReadMessages();
	Task<List<Message>> GetAllUnreadMessages();
	Task<int> GetLoginStatus();
	Task<PushMessage> GetMessage(string mid);
	Task<List<PushMessage>> GetMessageListAsync();
	Task<List<PushMessage>> GetMessageListById(int id);
	Task<List<PushMessage>> GetMessageListWithTransferCodeOne();
	Task<List<PushMessage>> GetMessageListWithTransferCodeTwo();
	/// <summary>
	/// Returns PushMessage items grouped under an int key, handed back as a List of IGrouping
	/// rather than a dictionary.
	/// </summary>
	Task<List<IGrouping<int, PushMessage>>> GetStaffListForUnreadMessages(int staffID);
	Task<List<Staff>> StaffMatchingLastnameListAsync(string filter);
	Task<List<Staff>> StaffMatchingLastnameListForUnreadMessagesAsync(string filter, int staffID);
	/// <summary>
	/// Takes staffId before filter, the reverse of the order used by the method above.
	/// </summary>
	Task<List<Staff>> StaffMatchingLastnameListSorted(int staffId, string filter);
}
