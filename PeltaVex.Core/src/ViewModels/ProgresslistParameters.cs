/*
 * Holds a single WoundDocuId integer as a parameter object.
 */
namespace PeltaVex.Core.ViewModels
{
    public class ProgresslistParameters
    {
        public int WoundDocuId { get; set; }
    }
}
