/*
 * Contract for entities identified by a settable integer Id.
 */
namespace PeltaVex.Infrastructure.Interfaces
{
    public interface IBaseItem
    {
        int Id { get; set; }
    }
}
