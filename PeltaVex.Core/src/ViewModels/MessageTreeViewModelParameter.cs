/*
 * Plain data holder pairing an integer Id with a Fullname string.
 */
namespace PeltaVex.Core.ViewModels
{
    public class MessageTreeViewModelParameter
    {
        public int Id { get; set; }
        public string Fullname { get; set; }
    }
}
