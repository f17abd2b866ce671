/*
 * Checks whether an external app can be opened, and opens it with two integer codes.
 */
namespace PeltaVex.Infrastructure.Interfaces
{
    public interface IOpenAppService
    {
        Task<bool> CanOpenLifestageApp();
        Task OpenLifstageApp(int customerCode, int employeeСode);
    }
}
