/*
 * Event data carrying a navigation mode that handlers can both read and set.
 */
using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Infrastructure.Interfaces
{
    public interface ITallevioNavigateEventArgs
    {
        TallevioNavigationMode Mode { get; set; }
    }
}
