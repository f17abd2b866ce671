/*
 * An empty class that holds no data and whose constructor does nothing.
 */
namespace PeltaVex.Core.Models {
    public class AddedServiceWithChildren {
        public AddedServiceWithChildren() {
        }
    }
}
