/*
 * Holds two settable integers, Id and Key, with no logic of its own.
 */
namespace PeltaVex.Core.ViewModels
{
    public class ClientdataViewmodelParameter
    {
        public int Id { get; set; }
        public int Key { get; set; }
    }
}
