/*
 * Holds three settable integers, KkPos, ClientId and PlanningId, with no logic.
 */
namespace PeltaVex.Core.ViewModels
{
    public class EditAdditionalServicesViewModelParam
    {
        public int KkPos { get; set; }
        public int ClientId { get; set; }
        public int PlanningId { get; set; }
    }
}
