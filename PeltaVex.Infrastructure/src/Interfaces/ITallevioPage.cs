/*
 * Pairs a page with a settable view model of type T.
 */
namespace PeltaVex.Infrastructure.Interfaces
{
    public interface ITallevioPage<T>
    {
        T ViewModel { get; set; }
    }
}
