/*
 * Gives an item a settable flag that tells whether it is new.
 */
namespace PeltaVex.Infrastructure.Interfaces
{
    public interface IUpdatable
    {
        bool IsNew { get; set; }
    }
}
