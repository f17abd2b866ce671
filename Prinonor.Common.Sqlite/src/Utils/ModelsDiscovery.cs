/*
 * Finds the public types of an assembly that carry sqlite-net's TableAttribute; the result is
 * evaluated lazily, each time it is enumerated.
 */
using System;
using System.Linq;
using System.Reflection;
using SQLite;

namespace Prinonor.Common.Sqlite.Utils
{
    public static class ModelsDiscovery
    {
        public static System.Collections.Generic.IEnumerable<Type> Discover(Assembly referenceAssembly)
        {
            return referenceAssembly.ExportedTypes.Where(HasTableAttribute);
        }

        public static bool HasTableAttribute(Type type)
        {
            var result = type.GetTypeInfo().GetCustomAttribute<TableAttribute>();

            return result != null;
        }
    }
}
