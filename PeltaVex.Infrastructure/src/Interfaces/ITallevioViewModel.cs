/*
 * Async hooks a view model exposes for when its view appears and disappears.
 */
namespace PeltaVex.Infrastructure.Interfaces
{
    public interface ITallevioViewModel
    {
        Task ViewAppearing();
        Task ViewDisappearing();
    }
}
