/*
 * Stores a record that links two integer references, RefServiceId and RefRaiId, on top of
 * BaseItem's key and sync fields.
 */
using PeltaVex.Infrastructure.Models.Base;

namespace PeltaVex.Core.Models.DataBase {
    public class AddedRaiServiceCode : BaseItem {
        public int RefServiceId { get; set; }

        public int RefRaiId { get; set; }

        public AddedRaiServiceCode() {
        }

        /// <summary>
        /// Id takes the given value directly, and NewPlanningChild is set to true here but stays
        /// false through the parameterless constructor.
        /// </summary>
        public AddedRaiServiceCode(int originalId, int refServiceId, int refRaiId) {
            Id = originalId;
            RefServiceId = refServiceId;
            RefRaiId = refRaiId;
            NewPlanningChild = true;
        }

        public bool NewPlanningChild { get; set; } = false;

        public bool IsNew { get; set; } = false;
    }
}
