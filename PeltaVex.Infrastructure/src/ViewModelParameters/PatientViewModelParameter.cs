/*
 * Holds a single patient id to pass to a view model.
 */
namespace PeltaVex.Infrastructure.ViewModelParameters
{
    public class PatientViewModelParameter
    { 
        public int PatientId { get; set; }
    }
}
