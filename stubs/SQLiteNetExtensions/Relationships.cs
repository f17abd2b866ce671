// Stand-in for the SQLiteNetExtensions package (relationship discovery), written from its callers in this repository.
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    internal enum RelationKind
    {
        /// <summary>Collection of children; the foreign key is on the child type.</summary>
        OneToMany,
        /// <summary>Single related object; the foreign key is on the owning entity.</summary>
        ToOneOwner,
        /// <summary>Single related object; the foreign key is on the related type (OneToOne only).</summary>
        ToOneInverse,
    }

    /// <summary>
    /// One relationship property of an entity type, resolved by reflection.
    /// </summary>
    internal sealed class Relation
    {
        public PropertyInfo Property { get; init; }
        public RelationshipAttribute Attribute { get; init; }
        public RelationKind Kind { get; init; }

        /// <summary>The related entity type (the element type for a collection).</summary>
        public Type RelatedType { get; init; }

        /// <summary>
        /// The foreign key property: on the owning entity for <see cref="RelationKind.ToOneOwner"/>,
        /// on the related type otherwise.
        /// </summary>
        public PropertyInfo ForeignKey { get; init; }

        /// <summary>A property of the related type that refers back to the entity, or null.</summary>
        public PropertyInfo Inverse { get; init; }

        public bool Cascades(CascadeOperation operation)
            => (Attribute.CascadeOperations & operation) == operation;
    }

    internal static class Relationships
    {
        private static readonly ConcurrentDictionary<Type, IReadOnlyList<Relation>> Cache = new();

        public static IReadOnlyList<Relation> Of(Type type) => Cache.GetOrAdd(type, Resolve);

        private static IReadOnlyList<Relation> Resolve(Type type)
        {
            var result = new List<Relation>();
            foreach (var property in PublicProperties(type))
            {
                var attribute = (RelationshipAttribute)System.Attribute.GetCustomAttribute(property, typeof(RelationshipAttribute), true);
                if (attribute == null)
                {
                    continue;
                }

                result.Add(attribute switch
                {
                    OneToManyAttribute => ResolveOneToMany(type, property, attribute),
                    ManyToOneAttribute => ResolveToOne(type, property, attribute, allowInverse: false),
                    OneToOneAttribute => ResolveToOne(type, property, attribute, allowInverse: true),
                    _ => throw new NotSupportedException($"Relationship attribute {attribute.GetType().Name} is not supported."),
                });
            }

            return result;
        }

        private static Relation ResolveOneToMany(Type type, PropertyInfo property, RelationshipAttribute attribute)
        {
            var childType = ElementType(property.PropertyType)
                ?? throw new InvalidOperationException(
                    $"[OneToMany] property {type.Name}.{property.Name} must be a List<T>, an array or another IEnumerable<T>.");

            var foreignKey = FindForeignKey(childType, type, attribute.ForeignKey)
                ?? throw new InvalidOperationException(
                    $"[OneToMany] {type.Name}.{property.Name}: {childType.Name} has no [ForeignKey(typeof({type.Name}))] property" +
                    (attribute.ForeignKey != null ? $" named {attribute.ForeignKey}." : "."));

            return new Relation
            {
                Property = property,
                Attribute = attribute,
                Kind = RelationKind.OneToMany,
                RelatedType = childType,
                ForeignKey = foreignKey,
                Inverse = FindInverse(childType, type, attribute.InverseProperty, collection: false),
            };
        }

        private static Relation ResolveToOne(Type type, PropertyInfo property, RelationshipAttribute attribute, bool allowInverse)
        {
            var relatedType = property.PropertyType;
            var kind = RelationKind.ToOneOwner;
            var foreignKey = FindForeignKey(type, relatedType, attribute.ForeignKey);
            if (foreignKey == null && allowInverse)
            {
                kind = RelationKind.ToOneInverse;
                foreignKey = FindForeignKey(relatedType, type, attribute.ForeignKey);
            }

            if (foreignKey == null)
            {
                var name = attribute is OneToOneAttribute ? "OneToOne" : "ManyToOne";
                throw new InvalidOperationException(
                    $"[{name}] {type.Name}.{property.Name}: no [ForeignKey(typeof({relatedType.Name}))] property found on {type.Name}" +
                    (allowInverse ? $" (nor a [ForeignKey(typeof({type.Name}))] one on {relatedType.Name})" : "") +
                    (attribute.ForeignKey != null ? $" named {attribute.ForeignKey}." : "."));
            }

            return new Relation
            {
                Property = property,
                Attribute = attribute,
                Kind = kind,
                RelatedType = relatedType,
                ForeignKey = foreignKey,
                Inverse = FindInverse(relatedType, type, attribute.InverseProperty, collection: attribute is ManyToOneAttribute),
            };
        }

        /// <summary>
        /// Finds on <paramref name="holder"/> the foreign key property that refers to <paramref name="target"/>:
        /// the one named <paramref name="name"/> if given, else one marked [ForeignKey] with a matching type.
        /// </summary>
        private static PropertyInfo FindForeignKey(Type holder, Type target, string name)
        {
            var properties = PublicProperties(holder).ToList();
            if (name != null)
            {
                return properties.FirstOrDefault(p => p.Name == name);
            }

            var candidates = properties
                .Select(p => (Property: p, Attribute: (ForeignKeyAttribute)System.Attribute.GetCustomAttribute(p, typeof(ForeignKeyAttribute), true)))
                .Where(x => x.Attribute != null && Related(x.Attribute.ForeignType, target))
                .ToList();

            // An exact type match wins over a base or derived type; then the conventional name.
            return candidates
                .OrderBy(x => x.Attribute.ForeignType == target ? 0 : 1)
                .ThenBy(x => x.Property.Name == target.Name + "Id" ? 0 : 1)
                .Select(x => x.Property)
                .FirstOrDefault();
        }

        /// <summary>
        /// The property of <paramref name="relatedType"/> that refers back to <paramref name="ownerType"/>:
        /// the named one if given, else the only relationship property whose type matches.
        /// </summary>
        private static PropertyInfo FindInverse(Type relatedType, Type ownerType, string name, bool collection)
        {
            var properties = PublicProperties(relatedType).ToList();
            if (name != null)
            {
                return properties.FirstOrDefault(p => p.Name == name)
                    ?? throw new InvalidOperationException($"Inverse property {relatedType.Name}.{name} not found.");
            }

            var matches = properties
                .Where(p => System.Attribute.IsDefined(p, typeof(RelationshipAttribute), true))
                .Where(p => collection
                    ? ElementType(p.PropertyType) is Type element && Related(element, ownerType)
                    : !IsCollection(p.PropertyType) && Related(p.PropertyType, ownerType))
                .ToList();
            return matches.Count == 1 ? matches[0] : null;
        }

        private static bool Related(Type a, Type b) => a.IsAssignableFrom(b) || b.IsAssignableFrom(a);

        /// <summary>
        /// Public instance properties; for a property hidden with <c>new</c>, only the most derived one.
        /// </summary>
        internal static IEnumerable<PropertyInfo> PublicProperties(Type type)
            => type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name)
                .Select(g => g.OrderByDescending(p => Depth(p.DeclaringType)).First());

        private static int Depth(Type type)
        {
            var depth = 0;
            for (var t = type; t != null; t = t.BaseType)
            {
                depth++;
            }
            return depth;
        }

        private static bool IsCollection(Type type) => type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type);

        internal static Type ElementType(Type collectionType)
        {
            if (collectionType == typeof(string))
            {
                return null;
            }
            if (collectionType.IsArray)
            {
                return collectionType.GetElementType();
            }
            if (collectionType.IsGenericType && collectionType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                return collectionType.GetGenericArguments()[0];
            }
            return collectionType.GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                .Select(i => i.GetGenericArguments()[0])
                .FirstOrDefault();
        }

        /// <summary>
        /// Builds a value for a collection property of type <paramref name="collectionType"/> holding <paramref name="items"/>.
        /// </summary>
        internal static object MakeCollection(Type collectionType, Type elementType, IList items)
        {
            if (collectionType.IsArray)
            {
                var array = Array.CreateInstance(elementType, items.Count);
                items.CopyTo(array, 0);
                return array;
            }

            var listType = typeof(List<>).MakeGenericType(elementType);
            var target = collectionType.IsAssignableFrom(listType)
                ? (IList)Activator.CreateInstance(listType)
                : Activator.CreateInstance(collectionType);
            if (target is IList list)
            {
                foreach (var item in items)
                {
                    list.Add(item);
                }
                return list;
            }

            var add = collectionType.GetMethod("Add", new[] { elementType })
                ?? throw new NotSupportedException($"Cannot fill a collection of type {collectionType}.");
            foreach (var item in items)
            {
                add.Invoke(target, new[] { item });
            }
            return target;
        }

        /// <summary>True for null, the default value of a value type, and the empty string.</summary>
        internal static bool IsDefaultKey(object value)
            => value switch
            {
                null => true,
                string s => s.Length == 0,
                _ => value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType())),
            };

        /// <summary>Converts a primary key value to the type of a foreign key property.</summary>
        internal static object ConvertKey(object value, Type targetType)
        {
            if (value == null)
            {
                return null;
            }

            var underlying = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (underlying.IsInstanceOfType(value))
            {
                return value;
            }
            if (underlying.IsEnum)
            {
                return Enum.ToObject(underlying, value);
            }
            if (underlying == typeof(Guid))
            {
                return Guid.Parse(value.ToString());
            }
            return Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
        }
    }
}
