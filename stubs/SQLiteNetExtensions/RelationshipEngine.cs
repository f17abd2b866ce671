// Stand-in for the SQLiteNetExtensions package (reading and writing relationships), written from its callers in this repository.
using System.Collections;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    /// <summary>How the entity passed by the caller is written itself.</summary>
    internal enum WriteMode
    {
        Insert,
        InsertOrReplace,
        Update,
        /// <summary>Insert when the auto-increment key is unset, otherwise insert-or-replace.</summary>
        Auto,
    }

    /// <summary>
    /// Reads and writes the relationship properties of entities on a synchronous connection.
    /// The async extensions run these inside <see cref="SQLiteAsyncConnection.RunInTransactionAsync"/>.
    /// </summary>
    internal static class RelationshipEngine
    {
        #region Reading

        /// <summary>Objects already loaded in one read, so shared and circular references keep one instance.</summary>
        internal sealed class ReadContext
        {
            public Dictionary<(string Table, object Key), object> Loaded { get; } = new();
            public HashSet<object> Filled { get; } = new(ReferenceEqualityComparer.Instance);
        }

        public static T GetWithChildren<T>(SQLiteConnection connection, object primaryKey, bool recursive) where T : new()
        {
            var element = connection.Get<T>(primaryKey);
            FillRelations(connection, element, recursive, new ReadContext());
            return element;
        }

        public static List<T> GetAllWithChildren<T>(SQLiteConnection connection, System.Linq.Expressions.Expression<Func<T, bool>> filter, bool recursive) where T : new()
        {
            var query = connection.Table<T>();
            var elements = (filter == null ? query : query.Where(filter)).ToList();
            var context = new ReadContext();
            foreach (var element in elements)
            {
                Remember(connection, element, context);
            }
            foreach (var element in elements)
            {
                FillRelations(connection, element, recursive, context);
            }
            return elements;
        }

        /// <summary>
        /// Sets every relationship property of <paramref name="entity"/> from the database. The related
        /// objects get their own relationships filled when <paramref name="recursive"/> is set or the
        /// relationship cascades reads.
        /// </summary>
        public static void FillRelations(SQLiteConnection connection, object entity, bool recursive, ReadContext context)
        {
            if (entity == null || !context.Filled.Add(entity))
            {
                return;
            }

            var type = entity.GetType();
            var mapping = connection.GetMapping(type);
            Remember(connection, entity, context);

            foreach (var relation in Relationships.Of(type))
            {
                // In this stub the related objects are filled further when either recursive is set
                // or the relationship cascades reads. SQLiteNetExtensions needs both: it follows
                // only relationships marked CascadeRead, and only when recursive is set.
                var descend = recursive || relation.Cascades(CascadeOperation.CascadeRead);
                var relatedMapping = connection.GetMapping(relation.RelatedType);
                switch (relation.Kind)
                {
                    case RelationKind.ToOneOwner:
                    {
                        var key = relation.ForeignKey.GetValue(entity);
                        var related = Relationships.IsDefaultKey(key) ? null : Load(connection, relatedMapping, key, context);
                        relation.Property.SetValue(entity, related);
                        if (related != null)
                        {
                            if (relation.Attribute is OneToOneAttribute)
                            {
                                relation.Inverse?.SetValue(related, entity);
                            }
                            if (descend)
                            {
                                FillRelations(connection, related, recursive, context);
                            }
                        }
                        break;
                    }
                    case RelationKind.ToOneInverse:
                    {
                        var related = QueryByForeignKey(connection, mapping, entity, relation, relatedMapping, context).FirstOrDefault();
                        relation.Property.SetValue(entity, related);
                        if (related != null)
                        {
                            relation.Inverse?.SetValue(related, entity);
                            if (descend)
                            {
                                FillRelations(connection, related, recursive, context);
                            }
                        }
                        break;
                    }
                    case RelationKind.OneToMany:
                    {
                        var children = QueryByForeignKey(connection, mapping, entity, relation, relatedMapping, context);
                        relation.Property.SetValue(entity, Relationships.MakeCollection(relation.Property.PropertyType, relation.RelatedType, children));
                        foreach (var child in children)
                        {
                            relation.Inverse?.SetValue(child, entity);
                            if (descend)
                            {
                                FillRelations(connection, child, recursive, context);
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>The rows of the related table whose foreign key holds the entity's primary key.</summary>
        private static List<object> QueryByForeignKey(SQLiteConnection connection, TableMapping mapping, object entity,
            Relation relation, TableMapping relatedMapping, ReadContext context)
        {
            var result = new List<object>();
            var key = PrimaryKey(mapping).GetValue(entity);
            if (Relationships.IsDefaultKey(key))
            {
                return result;
            }

            var column = Column(relatedMapping, relation.ForeignKey);
            var sql = $"SELECT * FROM \"{relatedMapping.TableName}\" WHERE \"{column.Name}\" = ?";
            foreach (var row in connection.Query(relatedMapping, sql, key))
            {
                result.Add(Remember(connection, row, context));
            }
            return result;
        }

        private static object Load(SQLiteConnection connection, TableMapping mapping, object key, ReadContext context)
        {
            if (mapping.PK != null && context.Loaded.TryGetValue((mapping.TableName, key), out var known))
            {
                return known;
            }
            var row = connection.Find(key, mapping);
            return row == null ? null : Remember(connection, row, context);
        }

        /// <summary>Registers a loaded row, or returns the instance already loaded for the same key.</summary>
        private static object Remember(SQLiteConnection connection, object row, ReadContext context)
        {
            var mapping = connection.GetMapping(row.GetType());
            if (mapping.PK == null)
            {
                return row;
            }
            var key = (mapping.TableName, mapping.PK.GetValue(row));
            if (context.Loaded.TryGetValue(key, out var known))
            {
                return known;
            }
            context.Loaded[key] = row;
            return row;
        }

        #endregion

        #region Writing

        /// <summary>
        /// Writes <paramref name="entity"/> and its relationships: objects it refers to through its own
        /// foreign keys are written first and their keys stored in those foreign keys; then the entity
        /// itself; then its children, after their foreign keys are set to the entity's primary key.
        /// The related objects' own relationships are written when <paramref name="recursive"/> is set
        /// or the relationship cascades inserts.
        /// </summary>
        public static void WriteWithChildren(SQLiteConnection connection, object entity, WriteMode mode, bool recursive, HashSet<object> visited)
        {
            if (entity == null || !visited.Add(entity))
            {
                return;
            }

            var type = entity.GetType();
            var mapping = connection.GetMapping(type);
            var relations = Relationships.Of(type);

            foreach (var relation in relations.Where(r => r.Kind == RelationKind.ToOneOwner))
            {
                var related = relation.Property.GetValue(entity);
                if (related == null)
                {
                    // An unloaded relationship leaves the foreign key as it is.
                    continue;
                }
                WriteRelated(connection, related, relation, recursive, visited);
                var relatedKey = PrimaryKey(connection.GetMapping(related.GetType())).GetValue(related);
                if (!Relationships.IsDefaultKey(relatedKey))
                {
                    relation.ForeignKey.SetValue(entity, Relationships.ConvertKey(relatedKey, relation.ForeignKey.PropertyType));
                }
            }

            Save(connection, entity, mapping, mode);

            var ownKey = PrimaryKey(mapping).GetValue(entity);
            foreach (var relation in relations.Where(r => r.Kind != RelationKind.ToOneOwner))
            {
                var value = relation.Property.GetValue(entity);
                if (value == null)
                {
                    continue;
                }
                var children = relation.Kind == RelationKind.OneToMany
                    ? ((IEnumerable)value).Cast<object>().Where(c => c != null).ToList()
                    : new List<object> { value };
                foreach (var child in children)
                {
                    relation.ForeignKey.SetValue(child, Relationships.ConvertKey(ownKey, relation.ForeignKey.PropertyType));
                    if (visited.Contains(child))
                    {
                        // Already written earlier in this operation; store the new foreign key.
                        var childMapping = connection.GetMapping(child.GetType());
                        if (childMapping.PK != null && !Relationships.IsDefaultKey(childMapping.PK.GetValue(child)))
                        {
                            connection.Update(child);
                        }
                        continue;
                    }
                    WriteRelated(connection, child, relation, recursive, visited);
                }
                if (relation.Kind == RelationKind.OneToMany)
                {
                    UnlinkRemovedChildren(connection, relation, ownKey, children);
                }
            }
        }

        /// <summary>
        /// Rows of the child table that still point at the owner but are no longer in its one-to-many
        /// list lose the link: their foreign key goes back to its default.
        /// </summary>
        private static void UnlinkRemovedChildren(SQLiteConnection connection, Relation relation, object ownKey, List<object> children)
        {
            var childMapping = connection.GetMapping(relation.RelatedType);
            var column = Column(childMapping, relation.ForeignKey).Name;
            var pk = PrimaryKey(childMapping);
            var keptKeys = children.Select(c => pk.GetValue(c)).ToList();
            var type = relation.ForeignKey.PropertyType;
            var unlinked = type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            var sql = $"UPDATE \"{childMapping.TableName}\" SET \"{column}\" = ? WHERE \"{column}\" = ?";
            if (keptKeys.Count > 0)
            {
                sql += $" AND \"{pk.Name}\" NOT IN ({string.Join(",", keptKeys.Select(_ => "?"))})";
            }
            connection.Execute(sql, new[] { unlinked, Relationships.ConvertKey(ownKey, type) }.Concat(keptKeys).ToArray());
        }

        private static void WriteRelated(SQLiteConnection connection, object related, Relation relation, bool recursive, HashSet<object> visited)
        {
            if (visited.Contains(related))
            {
                return;
            }
            // Here either recursive or an insert cascade alone is enough to write the related
            // object's own relationships. SQLiteNetExtensions needs both: the recursive flag and a
            // cascade on that relationship.
            if (recursive || relation.Cascades(CascadeOperation.CascadeInsert))
            {
                WriteWithChildren(connection, related, WriteMode.Auto, recursive, visited);
            }
            else
            {
                // Without a cascade, this stub still inserts or replaces the related object
                // itself. SQLiteNetExtensions does not write related objects in that case; it only
                // stores their existing keys in the foreign key columns.
                Save(connection, related, connection.GetMapping(related.GetType()), WriteMode.Auto);
            }
        }

        private static void Save(SQLiteConnection connection, object entity, TableMapping mapping, WriteMode mode)
        {
            switch (mode)
            {
                case WriteMode.Insert:
                    connection.Insert(entity);
                    break;
                case WriteMode.Update:
                    connection.Update(entity);
                    break;
                case WriteMode.InsertOrReplace:
                case WriteMode.Auto:
                    var pk = mapping.PK;
                    if (pk == null || (pk.IsAutoInc && Relationships.IsDefaultKey(pk.GetValue(entity))))
                    {
                        // A replace would store the unset key literally; an insert lets SQLite assign it.
                        connection.Insert(entity);
                    }
                    else
                    {
                        connection.InsertOrReplace(entity);
                    }
                    break;
            }
        }

        #endregion

        #region Deleting

        /// <summary>Largest number of keys bound in one DELETE statement.</summary>
        private const int DeleteChunkSize = 500;

        public static void DeleteAllIds(SQLiteConnection connection, Type type, IEnumerable<object> primaryKeys)
        {
            var mapping = connection.GetMapping(type);
            var pk = PrimaryKey(mapping);
            foreach (var chunk in primaryKeys.Chunk(DeleteChunkSize))
            {
                var placeholders = string.Join(",", Enumerable.Repeat("?", chunk.Length));
                connection.Execute($"DELETE FROM \"{mapping.TableName}\" WHERE \"{pk.Name}\" IN ({placeholders})", chunk);
            }
        }

        #endregion

        private static TableMapping.Column PrimaryKey(TableMapping mapping)
            => mapping.PK ?? throw new InvalidOperationException($"Table {mapping.TableName} has no primary key; relationships need one.");

        private static TableMapping.Column Column(TableMapping mapping, System.Reflection.PropertyInfo property)
            => mapping.FindColumnWithPropertyName(property.Name)
               ?? throw new InvalidOperationException($"{property.DeclaringType?.Name}.{property.Name} is not a column of table {mapping.TableName}.");
    }
}
