/*
 * Stores a designation and three extra text fields on a BaseItem. Every text property starts as an
 * empty string, not null, unless the constructor passes null in.
 */
using PeltaVex.Infrastructure.Models.Base;

namespace PeltaVex.Core.Models.DataBase {
    public class Catchphrase : BaseItem {
        public string Designation { get; set; } = string.Empty;

        public string Ext1 { get; set; } = string.Empty;

        public string Ext2 { get; set; } = string.Empty;

        public string Ext3 { get; set; } = string.Empty;

        public Catchphrase() {
        }

        public Catchphrase(int id, string designation, string ext1, string ext2, string ext3) {
            Id = id;
            Designation = designation;
            Ext1 = ext1;
            Ext2 = ext2;
            Ext3 = ext3;
        }
    }
}
