/*
 * Adds three async yes-or-no edit checks to the base data contract.
 */
namespace PeltaVex.Infrastructure.Interfaces
{
    public interface IBaseDataProviderService : IBaseDataService
    {
        Task<bool> CanEditBiography();
        Task<bool> CanEditCarePlanning();
        Task<bool> CanEditMedication();
    }
}
