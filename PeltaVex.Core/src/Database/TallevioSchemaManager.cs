/*
 * Brings an older SQLite database up to the target schema version. Migrate runs a chain of version
 * checks in rising order, and every block whose threshold is above the stored version runs, so an
 * old database passes through every later block. Most blocks read all rows of a model's table into
 * memory, drop and recreate the table from the current model, adjust some fields, and write the
 * rows back, either through the connection or through the resolved IProcessDataService. Before
 * most steps a localized text is raised through ReportProgress, and some steps reset LastSyncDate
 * and Initialized in Settings through SetNeedsCompleteSync.
 */
using Prinonor.Common.Debugging;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross;
using PeltaVex.Core.Services;
using PeltaVex.Core.Models;

namespace PeltaVex.Core.Database
{
	public class TallevioSchemaManager : SchemaManager
	{
		/// <summary>
		/// Looks up progress texts by key; each constructor builds its own instance with the same
		/// two arguments, so both construction paths report the same texts.
		/// </summary>
		private readonly Prinonor.MvvmCross.Plugins.Localisation.EventedLanguageBinder _textSource;

		/// <summary>
		/// Provide a callback to multi-step migrations, so the UI can display progress.
		/// </summary>
		public event Action<MigrationEvent> ReportProgress;

		/// <summary>
		/// Model-type list form; the schema version, default 0, is handed unchanged to the base
		/// constructor.
		/// </summary>
		public TallevioSchemaManager(SQLiteAsyncConnectionExt connection, IEnumerable<Type> modelTypes,
						uint targetSchemaVersion = 0) : base(connection, modelTypes, targetSchemaVersion)
		{
			_textSource = new Prinonor.MvvmCross.Plugins.Localisation.EventedLanguageBinder("Prinonor", "Translations");
		}

		/// <summary>
		/// Assembly form of the constructor; it differs from the other only in what it hands to the
		/// base class.
		/// </summary>
		public TallevioSchemaManager(SQLiteAsyncConnectionExt connection, Assembly referenceAssembly, uint targetSchemaVersion = 0) : base(connection, referenceAssembly, targetSchemaVersion)
		{
			_textSource = new Prinonor.MvvmCross.Plugins.Localisation.EventedLanguageBinder("Prinonor", "Translations");
		}

		/// <summary>
		/// Migrate the database for a given version.
		/// </summary>
		/// <param name="currentVersion">The version of the current database.</param>
		protected override async Task Migrate(int currentVersion)
		{
			// Raised before the version check, so subscribers get the start text even when no
			// migration is needed.
			ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_start")));
			// Resolved up front because several blocks below write rows back through this service
			// instead of through the connection.
			var processService = Mvx.IoCProvider.Resolve<IProcessDataService>();
			Logger.Log($"currentVersion={currentVersion}, TargetSchemaVersion={TargetSchemaVersion}");

			// Nothing to do when the database is already at or past the target; for example,
			// stored 56 with target 56 returns here.
			if (currentVersion >= TargetSchemaVersion)
				return;

			// Only a database reporting exactly version 1 gets Create, and it still runs every
			// block below afterwards, since every threshold is above 1.
			if (currentVersion == 1)
				await Create();

			ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_services")));
			// The Service step has no version guard, so it runs on every migration that gets past
			// the early return. The rows are read into memory first because dropping the table
			// deletes them.
			var services = await Connection.Table<Models.Service>().ToListAsync();

			foreach (var service in services)
			{
				// Derives the picker type from the boolean TimeUnit: true gives 0, and false gives
				// 11.
				service.TimePickerType = service.TimeUnit ? 0 : 11;
			}

			// Dropping and then creating gives a table shaped by the current Service model, and
			// the saved rows are then written back into it.
			await Connection.DropTableAsync<Models.Service>();
			await Connection.CreateTableAsync<Models.Service>();
			await Connection.InsertOrReplaceAllWithChildrenAsync(services, false);

			// Each threshold is checked on its own in rising order. A database at version 40 runs
			// this block, then the 42, 43 and 44 blocks and the later ones, and recreates Settings
			// five times along the way.
			if (currentVersion < 41)
			{
				var settings = await Connection.Table<Models.Settings>().ToListAsync();

				foreach (var service in settings)
				{
					// Every stored Settings row has ApiVersion reset to 0 before it is written
					// back.
					service.ApiVersion = 0;
				}

				await Connection.DropTableAsync<Models.Settings>();
				await Connection.CreateTableAsync<Models.Settings>();
				await Connection.InsertOrReplaceAllWithChildrenAsync(settings, false);
			}

			if (currentVersion < 42)
			{
				// Both code tables are only recreated and refilled; their rows go back unchanged.
				var raiCodes = await Connection.Table<Models.RaiCodeFunction>().ToListAsync();
				await Connection.DropTableAsync<RaiCodeFunction>();
				await Connection.CreateTableAsync<RaiCodeFunction>();
				await Connection.InsertOrReplaceAllWithChildrenAsync(raiCodes, false);

				var raiSpitexCodes = await Connection.Table<Models.RaiSpitexServiceCode>().ToListAsync();
				await Connection.DropTableAsync<RaiSpitexServiceCode>();
				await Connection.CreateTableAsync<RaiSpitexServiceCode>();
				await Connection.InsertOrReplaceAllWithChildrenAsync(raiSpitexCodes, false);
			}

			if (currentVersion < 43)
			{
				// Same read, drop, create and write cycle with no field changes, so Settings takes
				// on the current model's columns.
				ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_settings")));
				var settings = await Connection.Table<Models.Settings>().ToListAsync();
				await Connection.DropTableAsync<Models.Settings>();
				await Connection.CreateTableAsync<Models.Settings>();
				await Connection.InsertOrReplaceAllWithChildrenAsync(settings, false);
			}

			if (currentVersion < 44)
			{
                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_progress")));
                // From here on, rows go back through processService.WriteItemsToDb rather than the
                // connection. Each table in this block is handled the same way, and every row is
                // marked as read.
                var progress = await Connection.Table<Models.Progress>().ToListAsync();

                await Connection.DropTableAsync<Models.Progress>();
                await Connection.CreateTableAsync<Models.Progress>();
                // Setting the flag after the table is recreated still works because the rows are
                // held in memory, not in the dropped table.
                foreach (var entry in progress)
				{
                    entry.EntryHasBeenRead = true;
                }

                processService.WriteItemsToDb(progress, false);

                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_vitalvalues")));
                var vitalValues = await Connection.Table<Models.Vitalvalues>().ToListAsync();

                await Connection.DropTableAsync<Models.Vitalvalues>();
                await Connection.CreateTableAsync<Models.Vitalvalues>();
                foreach (var entry in vitalValues)
                {
                    entry.EntryHasBeenRead = true;
                }

                processService.WriteItemsToDb(vitalValues, false);

                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_medication")));
                var medication = await Connection.Table<Models.Medication>().ToListAsync();

                await Connection.DropTableAsync<Models.Medication>();
                await Connection.CreateTableAsync<Models.Medication>();
                foreach (var entry in medication)
                {
                    entry.EntryHasBeenRead = true;
                }

                processService.WriteItemsToDb(medication, false);

                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_careplanning")));
                var careplannings = await Connection.Table<Models.CarePlanning>().ToListAsync();

                await Connection.DropTableAsync<Models.CarePlanning>();
                await Connection.CreateTableAsync<Models.CarePlanning>();
                foreach (var entry in careplannings)
                {
                    entry.EntryHasBeenRead = true;
                }

                processService.WriteItemsToDb(careplannings, false);

                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_wounddocu")));
                var wounddocus = await Connection.Table<Models.WoundDocu>().ToListAsync();

                await Connection.DropTableAsync<Models.WoundDocu>();
                await Connection.CreateTableAsync<Models.WoundDocu>();
                foreach (var entry in wounddocus)
                {
                    entry.EntryHasBeenRead = true;
                }

                processService.WriteItemsToDb(wounddocus, false);

                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_fallprotocoll")));
                var fallprotocolls = await Connection.Table<Models.FallProtocol>().ToListAsync();

                await Connection.DropTableAsync<Models.FallProtocol>();
                await Connection.CreateTableAsync<Models.FallProtocol>();
                foreach (var entry in fallprotocolls)
                {
                    entry.EntryHasBeenRead = true;
                }

                processService.WriteItemsToDb(fallprotocolls, false);

                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_painprotocoll")));
                var painprotocolls = await Connection.Table<Models.PainProtocol>().ToListAsync();

                await Connection.DropTableAsync<Models.PainProtocol>();
                await Connection.CreateTableAsync<Models.PainProtocol>();
                foreach (var entry in painprotocolls)
                {
                    entry.EntryHasBeenRead = true;
                }

                processService.WriteItemsToDb(painprotocolls, false);

                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_urinetest")));
                var urinetests = await Connection.Table<Models.Urinetest>().ToListAsync();

                await Connection.DropTableAsync<Models.Urinetest>();
                await Connection.CreateTableAsync<Models.Urinetest>();
                foreach (var entry in urinetests)
                {
                    entry.EntryHasBeenRead = true;
                }

                processService.WriteItemsToDb(urinetests, false);

                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_importexport")));
                var importExports = await Connection.Table<Models.ImportExport>().ToListAsync();

                await Connection.DropTableAsync<Models.ImportExport>();
                await Connection.CreateTableAsync<Models.ImportExport>();
                foreach (var entry in importExports)
                {
                    entry.EntryHasBeenRead = true;
                }

                processService.WriteItemsToDb(importExports, false);

                // Settings is recreated last in this block, without changing any field.
                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_settings")));
				var settings = await Connection.Table<Models.Settings>().ToListAsync();
                await Connection.DropTableAsync<Models.Settings>();
                await Connection.CreateTableAsync<Models.Settings>();
				await processService.WriteItemsToDb(settings, false);
            }

			if (currentVersion < 46)
			{
				// Any exception in this step is caught and discarded, and the migration goes on
				// with the later blocks.
				try
				{
                    ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_settings")));
                    var settings = await Connection.Table<Models.Settings>().ToListAsync();
                    await Connection.DropTableAsync<Models.Settings>();
                    await Connection.CreateTableAsync<Models.Settings>();
                    await processService.WriteItemsToDb(settings, false);
                }
                catch(Exception) { }
            }

            if (currentVersion < 48)
            {
                // Progress is rebuilt again with no field changes; rows that passed through the 44
                // block keep the read flag set there.
                var progress = await Connection.Table<Models.Progress>().ToListAsync();
                await Connection.DropTableAsync<Models.Progress>();
                await Connection.CreateTableAsync<Models.Progress>();
                processService.WriteItemsToDb(progress, false);
            }

			if (currentVersion < 50)
			{
                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_settings")));
                var settings = await Connection.Table<Models.Settings>().ToListAsync();
                await Connection.DropTableAsync<Models.Settings>();
                await Connection.CreateTableAsync<Models.Settings>();
                processService.WriteItemsToDb(settings, false);
                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_services")));
                // ServiceStaffMapping is created without a drop first, so an existing table keeps
                // its rows.
                await Connection.CreateTableAsync<Models.ServiceStaffMapping>();
				// Runs after Settings has been recreated above, so the update works on the new
				// table.
				await SetNeedsCompleteSync();
            }

			if (currentVersion < 51)
			{
				ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_wounddocu")));
				// SpinnerModel rows are not read first, so dropping the table discards all of them
				// and the table comes back empty.
				await Connection.DropTableAsync<Models.SpinnerModel>();
				await Connection.CreateTableAsync<Models.SpinnerModel>();
				await SetNeedsCompleteSync();
			}

			if (currentVersion < 52)
			{
                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_settings")));
                // Images are rebuilt under the settings progress text, and no field is changed.
                var images = await Connection.Table<Models.Image>().ToListAsync();
                await Connection.DropTableAsync<Models.Image>();
                await Connection.CreateTableAsync<Models.Image>();
                processService.WriteItemsToDb(images, false);
            }

			if (currentVersion < 53)
			{
                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_biography")));
                // Biography is only created, not rebuilt from saved rows.
                await Connection.CreateTableAsync<Models.Biography>();

                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_careplanning")));
                var careplannings = await Connection.Table<Models.CarePlanning>().ToListAsync();

                await Connection.DropTableAsync<Models.CarePlanning>();
                await Connection.CreateTableAsync<Models.CarePlanning>();
                // Besides setting the read flag, the new, changed and stopped flags are cleared,
                // so each kept care planning comes back with the read flag on and the other three
                // off.
                foreach (var entry in careplannings)
                {
                    entry.EntryHasBeenRead = true;
					entry.IsNew = false;
					entry.IsChanged = false;
					entry.IsStopped = false;
                }

                processService.WriteItemsToDb(careplannings, false);

                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_medication")));
                var medication = await Connection.Table<Models.Medication>().ToListAsync();

                await Connection.DropTableAsync<Models.Medication>();
                await Connection.CreateTableAsync<Models.Medication>();
                // Medication gets the same reset except IsStopped, which stays as stored.
                foreach (var entry in medication)
                {
                    entry.EntryHasBeenRead = true;
                    entry.IsNew = false;
                    entry.IsChanged = false;
                }

                processService.WriteItemsToDb(medication, false);
            }

			if (currentVersion < 55)
			{
                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_progress")));
                // Another Progress rebuild; a database at version 47 passes both the 48 block and
                // this one, so Progress is rebuilt twice.
                var progress = await Connection.Table<Models.Progress>().ToListAsync();
                await Connection.DropTableAsync<Models.Progress>();
                await Connection.CreateTableAsync<Models.Progress>();
                processService.WriteItemsToDb(progress, false);
            }

			if (currentVersion < 56)
			{
                ReportProgress?.Invoke(new MigrationEvent(_textSource.GetText("migration_wounddocu")));
                var wounddocus = await Connection.Table<Models.WoundDocu>().ToListAsync();

                await Connection.DropTableAsync<Models.WoundDocu>();
                await Connection.CreateTableAsync<Models.WoundDocu>();
                // WoundDocu rows get the read flag set and the new and changed flags cleared, as
                // Medication did in the 53 block.
                foreach (var entry in wounddocus)
                {
                    entry.EntryHasBeenRead = true;
                    entry.IsNew = false;
                    entry.IsChanged = false;
                }
				
				processService.WriteItemsToDb(wounddocus, false);
            }
        }

		/// <summary>
		/// Nulls LastSyncDate and sets Initialized to 0; the UPDATE has no WHERE clause, so it hits
		/// every Settings row.
		/// </summary>
		private async Task SetNeedsCompleteSync()
		{
			try
			{
				// syncdate mapping kann sich beim automigrate geändert haben. Da hier wurst ob lastsyncdate sieht einfach löschen.
				var mapping = Connection.GetMapping<Models.Settings>();
				// Column names come from the current mapping by property name, so the statement
				// matches the table even when a column name differs from its property.
				string strsql = "Update " + mapping.TableName + " set " + mapping.FindColumnWithPropertyName("LastSyncDate").Name + " = null, " + mapping.FindColumnWithPropertyName("Initialized").Name + " = 0";
				await Connection.ExecuteAsync(strsql);
			}
			catch (Exception ex)
			{
				// Any failure, including a property lookup that finds no column, is logged as a
				// warning and swallowed, so the migration carries on.
				Logger.Warning(ex.ToString());
			}
		}

		/// <summary>
		/// Payload of ReportProgress; despite its property name, Migrate fills it with the
		/// localized step text from the text source.
		/// </summary>
		public class MigrationEvent : EventArgs
		{
			public string MigrationClassName { get; }

			public MigrationEvent(string classname)
			{
				MigrationClassName = classname;
			}
		}
	}
}
