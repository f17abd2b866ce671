/*
 * Tests DatabaseService directly on a temporary SQLite file with two small entity types, a Visit
 * and its VisitPhoto children, linked one-to-many through SQLite-Net Extensions attributes. Each
 * test class instance initialises the database at a fresh path and validates both tables before
 * the test runs. Afterwards it disposes the service and deletes the file.
 */
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Models.Base;
using PeltaVex.Infrastructure.Services;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace PeltaVex.Tests;

public class Visit : BaseItem
{
    public string Note { get; set; }

    public DateTime Date { get; set; }

    /// <summary>
    /// CascadeOperation.All lets the WithChildren calls insert, read and update the photos together
    /// with their visit.
    /// </summary>
    [OneToMany(CascadeOperations = CascadeOperation.All)]
    public List<VisitPhoto> Photos { get; set; } = new();
}

public class VisitPhoto : BaseItem
{
    /// <summary>
    /// Links each photo to its visit's key. The extension fills Photos through this column.
    /// </summary>
    [ForeignKey(typeof(Visit))]
    public int VisitId { get; set; }

    public string Name { get; set; }
}

public class DatabaseServiceTests : IAsyncLifetime
{
    private readonly string _path = Path.Combine(Path.GetTempPath(), $"peltavex-{Guid.NewGuid():N}.db");
    private readonly DatabaseService _database = new();

    public async Task InitializeAsync()
    {
        // Initialised before validation, which must leave both tables in place, as the first test
        // checks.
        _database.InitializeDatabase(_path, BaseConstants.SQLITE_FLAGS);
        await _database.ValidateDataBase(new List<Type> { typeof(Visit), typeof(VisitPhoto) });
    }

    public async Task DisposeAsync()
    {
        await _database.DisposeAsync();
        File.Delete(_path);
    }

    [Fact]
    public async Task Items_are_added_read_updated_and_deleted()
    {
        Assert.True(_database.TableAlreadyExists(typeof(Visit)));
        var visit = new Visit { Note = "morning round", Date = new DateTime(2026, 12, 1, 8, 30, 0) };
        Assert.True(await _database.AddItemAsync(visit));
        // AddItemAsync writes the generated key back into visit.Id.
        Assert.NotEqual(0, visit.Id);

        visit.Note = "evening round";
        Assert.True(await _database.UpdateItemAsync(visit));
        var read = await _database.GetItemByKeyAsync<Visit>(visit.Id);
        Assert.Equal("evening round", read.Note);
        Assert.Equal(visit.Date, read.Date);

        Assert.True(await _database.DeleteItemByKeyAsync<Visit>(visit.Id));
        Assert.Equal(0, _database.GetCount<Visit>());
    }

    [Fact]
    public async Task A_one_to_many_relation_is_written_and_read_back()
    {
        var visit = new Visit { Note = "wound care", Photos = { new VisitPhoto { Name = "a.jpg" }, new VisitPhoto { Name = "b.jpg" } } };
        // The recursive insert also stores both photos and sets their VisitId.
        await _database.InsertWithChildrenAsync(visit, recursive: true);

        var read = await _database.GetWithChildrenAsync<Visit>(visit.Id);
        // Sorted before comparing, because the read order of the children is not asserted.
        Assert.Equal(new[] { "a.jpg", "b.jpg" }, read.Photos.Select(p => p.Name).OrderBy(n => n));

        read.Photos.Add(new VisitPhoto { Name = "c.jpg" });
        // The new photo has no key yet and is inserted by the update, so the visit then has three
        // photos.
        await _database.UpdateWithChildrenAsync(read);
        Assert.Equal(3, (await _database.GetAllAsync<VisitPhoto>()).Count(p => p.VisitId == visit.Id));

        // Deletes two photos by id, and c.jpg is expected to be the one left.
        await _database.DeleteAllIdsAsync<VisitPhoto>(read.Photos.Take(2).Select(p => p.Id));
        Assert.Equal(new[] { "c.jpg" }, (await _database.GetAllWithChildrenAsync<Visit>()).Single().Photos.Select(p => p.Name));
    }
}
