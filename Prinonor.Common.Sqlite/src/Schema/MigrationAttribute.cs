/*
 * Tags a migrator class with the schema version it migrates to, which PartialMigrator uses to
 * select and order steps.
 */
using System;

namespace Prinonor.Common.Sqlite.Schema
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MigrationAttribute : Attribute
    {
        public uint TargetVersion { get; }

        public MigrationAttribute(uint targetVersion)
        {
            TargetVersion = targetVersion;
        }
    }   
}
