/*
 * Uses reflection to count the elements in a Rootobject's array-typed public properties, and tests
 * whether that total is above zero.
 */
using PeltaVex.Core.Models.Rest;
using System;
using System.Reflection;

namespace PeltaVex.Core.Extensions
{
    public static class RootObjectExtensions
    {
        public static int GetAmountOfEntriesViewReflection(this Rootobject root)
        {
            PropertyInfo[] props = root.GetType().GetProperties();
            int size = 0;
            foreach (PropertyInfo prop in props)
            {
                // Non-array values, lists included, fail the as-cast and add nothing. Example:
                // arrays of length 3 and 0 plus a null one total 3.
                var v = prop.GetValue(root, null) as Array;
                if (v != null && v.Length > 0)
                {
                    size += v.Length;
                }
            }
            return size;
        }

        public static bool ContainsElements(this Rootobject root)
        {
            return GetAmountOfEntriesViewReflection(root) > 0;
        }
    }
}
