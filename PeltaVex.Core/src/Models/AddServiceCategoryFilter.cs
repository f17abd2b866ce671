/*
 * Holds a text caption paired with an integer key, with no behaviour.
 */
namespace PeltaVex.Core.Models {
    public class AddServiceCategoryFilter {
        public string Caption { get; set; }
        public int Key { get; set; }
    }
}
