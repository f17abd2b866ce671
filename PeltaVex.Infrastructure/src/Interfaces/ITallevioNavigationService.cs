/*
 * Adds switching to the main page or the login page on top of base navigation.
 */
namespace PeltaVex.Infrastructure.Interfaces
{
    public interface ITallevioNavigationService : IBaseNavigationService
    {
        Task ShowMainPage();
        Task ShowLoginPage();
    }
}
