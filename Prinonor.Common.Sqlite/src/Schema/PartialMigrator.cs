/*
 * Chains several migrator classes into one migration. Discovery scans the given assemblies for
 * ISchemaMigrator types that carry a MigrationAttribute. It keeps those whose target lies above
 * the start version and at or below the end version, optionally in one exact namespace, and sorts
 * them by target. Migrate then runs them in that order, passing each step's target in as the next
 * step's start version, and reports progress after each step. For example, going from 2 to 5 with
 * targets 3 and 5 runs 2 to 3, then 3 to 5; with only targets 3 and 4, it runs both and then
 * throws because it ends at 4.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Exceptions;
using Prinonor.Common.Types;
using System;
using System.Linq;

namespace Prinonor.Common.Sqlite.Schema
{
    public class PartialMigrator : ISchemaMigrator
    {
        private readonly List<Assembly> _discoveryAssemblies;
        private readonly string _namespaceFilter;

        public PartialMigrator(Assembly discoveryAssembly, string namespaceFilter = null) : this((IEnumerable<Assembly>)new []{discoveryAssembly}, namespaceFilter)
        {
            SimpleContracts.RequiresNotNull(discoveryAssembly, nameof(discoveryAssembly));
            _discoveryAssemblies = new List<Assembly>{discoveryAssembly};
            _namespaceFilter = namespaceFilter;
        }

        /// <summary>
        /// Copies the sequence into a list, so later changes to the caller's collection don't
        /// affect discovery. A null element throws ArgumentNullException naming its position, such
        /// as discoveryAssemblies[1].
        /// </summary>
        private PartialMigrator(IEnumerable<Assembly> discoveryAssemblies, string namespaceFilter = null)
        {
            SimpleContracts.RequiresNotNull(discoveryAssemblies, nameof(discoveryAssemblies));
            _discoveryAssemblies = discoveryAssemblies.ToList();
            for (int i = 0; i < _discoveryAssemblies.Count; ++i)
            {
                if(_discoveryAssemblies[i] == null)
                {
                    throw new ArgumentNullException($"{nameof(discoveryAssemblies)}[{i}]");
                }
            }
            _namespaceFilter = namespaceFilter;
        }



        public async Task Migrate(SQLiteAsyncConnectionExt connection, ISchemaManager schemaManager, int fromVersion, uint toVersion, IProgress<SchemaMigrationProgressUpdate> progress = null, CancellationToken cancellationToken = new CancellationToken())
        {
            var migrators = DiscoverMigrators(fromVersion, toVersion);
            // When no type matches at all, this fails before any step touches the database.
            if (migrators.Count<=0)
            {
                throw new MigrationException($"Don't know how to migrate from {fromVersion} to {toVersion}: Found no partial migrators with a proper {nameof(MigrationAttribute)} implementing {nameof(ISchemaMigrator)}");
            }
            // ReSharper disable once RedundantAssignment
            SchemaMigrationProgressUpdate update = null;
            if (progress!=null)
            {
                update = new SchemaMigrationProgressUpdate(migrators.Count, 0);
                progress.Report(update);
            }
            foreach (Type type in migrators)
            {
                // Each step returns its target version, which becomes the start version of the
                // next step. If two types share a target, both run, and the second starts from
                // that target.
                fromVersion = await MigratePartition(fromVersion, connection, schemaManager, cancellationToken, type).AnyContext();
                // ReSharper disable once PossibleNullReferenceException
                progress?.Report(update.CompleteStep());
            }

            // Steps that already ran stay applied when this throws, because the check comes only
            // after the loop.
            if (fromVersion != toVersion)
            {
                throw new MigrationException($"Don't know how to migrate from {fromVersion} to {toVersion}: Found not enough partial migrators with proper {nameof(MigrationAttribute)}s implementing {nameof(ISchemaMigrator)}");
            }
            cancellationToken.ThrowIfCancellationRequested();

        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected virtual async Task<int> MigratePartition(int currentVersion, SQLiteAsyncConnectionExt connection, ISchemaManager schemaManager,
            CancellationToken cancellationToken, Type migratorType)
        {
            // This check sits outside the try, so cancellation before a step surfaces as
            // OperationCanceledException rather than being wrapped.
            cancellationToken.ThrowIfCancellationRequested();
            
            uint to = migratorType.FindAtrribute<MigrationAttribute>().TargetVersion;
            var migrator = CreateMigrator(migratorType);
            try
            {
                await migrator.Migrate(connection, schemaManager, currentVersion, to,
                    cancellationToken: cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Any exception from the step, cancellation included, is wrapped in a
                // MigrationException that carries the step's start and target versions and the
                // migrator's type name.
                throw new MigrationException(
                    $"Unable to partially migrate from schema version {currentVersion} to {to} because the migrator of type {migratorType.FullName} throw an exception",
                    e);
            }
            return (int) to;
        }

        protected virtual List<Type> DiscoverMigrators(int fromVersion, uint toVersion)
        {
            var from = (uint) fromVersion;
            TypeInfo migratorInterface = typeof(ISchemaMigrator).GetTypeInfo();
            // Keeps types that implement ISchemaMigrator and whose target passes IsInRange. When a
            // filter is given, the namespace must equal it exactly, so sub-namespaces don't match.
            var migrators = ReflectionMagic.GetTypesWith<MigrationAttribute>(_discoveryAssemblies, true,
                    type =>
                        migratorInterface.IsAssignableFrom(type) &&
                        IsInRange(type.GetCustomAttribute<MigrationAttribute>().TargetVersion, @from, toVersion) &&
                        (_namespaceFilter == null || type.Namespace == _namespaceFilter))
                .OrderBy(type => type.FindAtrribute<MigrationAttribute>().TargetVersion)
                .ToList();
            return migrators;
        }

        /// <summary>
        /// The lower bound is exclusive and the upper bound inclusive: going from 2 to 5 accepts
        /// targets 3, 4 and 5, but not 2 or 6.
        /// </summary>
        private bool IsInRange(uint current, uint lower, uint upper)
        {
            return current > lower && current <= upper;
        }

        /// <summary>
        /// Requires a public parameterless constructor on the migrator type; the method is
        /// overridable to build instances another way.
        /// </summary>
        protected virtual ISchemaMigrator CreateMigrator(Type migratorType)
        {
            return (ISchemaMigrator)Activator.CreateInstance(migratorType);
        }
    }
}
