// Stand-in for the SQLiteNetExtensions package (attributes), written from its callers in this repository.
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>
    /// Which operations follow a relationship to the related objects.
    /// </summary>
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1 << 0,
        CascadeInsert = 1 << 1,
        CascadeDelete = 1 << 2,
        All = CascadeRead | CascadeInsert | CascadeDelete,
    }

    /// <summary>
    /// Marks a column that holds the primary key of a row of <see cref="ForeignType"/>.
    /// It stays an ordinary (indexed) sqlite-net column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType ?? throw new ArgumentNullException(nameof(foreignType));
        }

        /// <summary>The entity type whose primary key this column holds.</summary>
        public Type ForeignType { get; }
    }

    /// <summary>
    /// Base of the relationship attributes. Relationship properties are not columns, so the
    /// attribute derives from sqlite-net's <see cref="IgnoreAttribute"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        protected RelationshipAttribute(string foreignKey, string inverseProperty)
        {
            ForeignKey = foreignKey;
            InverseProperty = inverseProperty;
        }

        /// <summary>Name of the foreign key property, or null to find it by its [ForeignKey] type.</summary>
        public string ForeignKey { get; }

        /// <summary>Name of the property on the related type that points back, or null.</summary>
        public string InverseProperty { get; }

        public CascadeOperation CascadeOperations { get; set; }
    }

    /// <summary>
    /// A collection of related rows whose [ForeignKey] column holds this entity's primary key.
    /// </summary>
    public class OneToManyAttribute : RelationshipAttribute
    {
        /// <param name="inverseForeignKey">Name of the foreign key property on the child type.</param>
        /// <param name="inverseProperty">Name of the child property that refers back to the parent.</param>
        public OneToManyAttribute(string inverseForeignKey = null, string inverseProperty = null)
            : base(inverseForeignKey, inverseProperty)
        {
        }
    }

    /// <summary>
    /// A single related row whose primary key is held in a [ForeignKey] column of this entity.
    /// </summary>
    public class ManyToOneAttribute : RelationshipAttribute
    {
        /// <param name="foreignKey">Name of the foreign key property on this entity.</param>
        /// <param name="inverseProperty">Name of the related type's property that refers back.</param>
        public ManyToOneAttribute(string foreignKey = null, string inverseProperty = null)
            : base(foreignKey, inverseProperty)
        {
        }
    }

    /// <summary>
    /// A single related row. The [ForeignKey] column is on this entity, or else on the related type.
    /// </summary>
    public class OneToOneAttribute : RelationshipAttribute
    {
        /// <param name="foreignKey">Name of the foreign key property (on this entity, or else on the related type).</param>
        /// <param name="inverseProperty">Name of the related type's property that refers back.</param>
        public OneToOneAttribute(string foreignKey = null, string inverseProperty = null)
            : base(foreignKey, inverseProperty)
        {
        }
    }
}
