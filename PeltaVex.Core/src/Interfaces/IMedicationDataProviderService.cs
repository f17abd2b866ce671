/*
 * Declares the asynchronous medication contract over IBaseDataProviderService: fetch by id, list
 * and count new entries per patient id, and save a copy.
 */
namespace PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;

public interface IMedicationDataProviderService : IBaseDataProviderService
{
	Task<Medication> GetMedicationById(int id);
	Task<List<Medication>> MedicationListByClientId(int patientId);
	Task<int> NewMedicationCount(int patientId);
    Task<Medication> SaveCopyOfMedication(Medication item);
}
