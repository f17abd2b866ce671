/*
 * Drives the vital values screens of patient 101, opened by InitializeAsync before each test. The
 * form's entries carry no labels, so Type finds them by their order on screen. The tests expect
 * entry 1 to be the pulse, entry 10 the weight and entry 12 the height. Uploads are checked in the
 * server's "vitalwerte" rows. Colours and view-model values are read on the dispatcher.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PeltaVex.Backend;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.ViewModelParameters;
using PeltaVex.Pages.CareDocumentation;
using PeltaVex.Pages.CareDocumentation.Management;

namespace PeltaVex.Tests;

/// <summary>
/// The vital values of a client, opened by route as the client overview opens them: the
/// list, a new entry with its BMI and pick lists, uploaded, and the read-only details.
/// </summary>
public sealed class VitalValuesTests : IAsyncLifetime
{
    private SignedInHost _device;
    private HostConsole _host;

    public async Task InitializeAsync()
    {
        _device = await SignedInHost.StartLoggedInAsync();
        _host = _device.Host;
        await _device.Open<VitalValuesListViewModel>(101);
    }

    public async Task DisposeAsync() => await _device.DisposeAsync();

    private VitalValuesViewModel Editor => (VitalValuesViewModel)((VitalValuesPage)_host.CurrentPage).BindingContext;

    /// <summary>
    /// The occurrence number counts the unlabelled entries in screen order.
    /// </summary>
    private async Task Type(int entry, string text) => await _host.Execute($"type {_host.Find("entry \"\"", entry)} {text}");

    /// <summary>
    /// Returns null when the application resources lack the key.
    /// </summary>
    private static Color Resource(string key) => HostConsole.Dispatcher.Invoke(() =>
        Application.Current.Resources.TryGetValue(key, out var value) ? (Color)value : null);

    /// <summary>The colour of a value on the list's item <paramref name="item"/>.</summary>
    private Color ValueColor(int item, string text) => HostConsole.Dispatcher.Invoke(() =>
    {
        // Render is called for its effect before Targets is read; its text is not used.
        _host.Render();
        var view = _host.Targets.OfType<ItemTarget>().ElementAt(item).View;
        return view.GetVisualTreeDescendants().OfType<Label>().First(l => l.Text == text).TextColor;
    });

    [Fact]
    public async Task A_new_entry_gets_its_BMI_is_uploaded_listed_with_out_of_range_values_marked_and_shows_read_only_in_details()
    {
        Assert.Contains("Pulse: | 72 | bpm", _host.Render());
        await _host.Execute($"tap {_host.Find("image button")}");
        await _host.SettleAsync();

        // Pulse 120.
        await Type(1, "120");
        await Type(10, "70");
        await Type(12, "175");
        await _host.Execute($"pick {_host.Find("picker", 1)} 2");
        // BMI is weight divided by the square of the height in metres: 70 / 1.75² = 70 / 3.0625 ≈
        // 22.857, shown as 22.86.
        Assert.Contains("entry \"\": 22.86 (read-only)", _host.Render());
        // The second button on the form saves the entry.
        await _host.Execute($"tap {_host.Find("button:", 2)}");
        Assert.True(await _host.WaitForTextAsync("(VitalValuesListPage)"), _host.Render());

        var row = Assert.Single(_device.Server.Store().Rows("vitalwerte"), r => (int)r["patientnummer"] == 101 && (int?)r["puls"] == 120);
        Assert.Equal(70m, (decimal)row["gewicht"]);
        Assert.Equal(175m, (decimal)row["groesse"]);
        // The test expects picker position 2 to be uploaded as 1.
        Assert.Equal(1, (int)row["stuhlgang"]);
        Assert.True(await _host.WaitForTextAsync("Pulse: | 120 | bpm"), _host.Render());
        // Without this, equal colours would make the next two checks pass trivially.
        Assert.NotEqual(Resource("Red"), Resource("FontDark"));
        // Item 0 is the new entry, with pulse 120 marked red. Item 1 is the seeded entry, whose 72
        // keeps the normal font colour.
        Assert.Equal(Resource("Red"), ValueColor(0, "120"));
        Assert.Equal(Resource("FontDark"), ValueColor(1, "72"));

        await _host.Execute($"tap {_host.Find("item:")}");
        await _host.SettleAsync();
        Assert.False(Editor.CanEdit);
        Assert.Equal("22.86", Editor.Bmi);
        Assert.Contains("entry \"\": 120 (disabled)", _host.Render());
        // The details have no Done button, so the command is run directly.
        await HostConsole.Dispatcher.InvokeAsync(async () => { await Editor.DoneCommand.ExecuteAsync(null); return 0; });
        // Still two rows, the seeded one and the new one: Done on read-only details uploads
        // nothing.
        Assert.Equal(2, _device.Server.Store().Rows("vitalwerte").Count(r => (int)r["patientnummer"] == 101));
    }

    [Fact]
    public async Task The_pick_lists_come_from_the_server_a_future_time_is_set_to_now_and_an_emptied_height_keeps_the_BMI()
    {
        await _host.Execute($"tap {_host.Find("image button")}");
        await _host.SettleAsync();
        Assert.Contains("normal", _host.Render());
        // The list holds designations as the server sends them.
        Assert.Contains(Editor.VitalReserve1List, s => s.Designation == "Sauerstoffsättigung");

        HostConsole.Dispatcher.Invoke(() => Editor.SelectedStartDate = DateTime.Today.AddDays(1));
        // Date and time together must not be later than now after tomorrow was chosen.
        Assert.True(Editor.SelectedStartDate.Date.Add(Editor.SelectedStartTime) <= DateTime.Now);
        Assert.True(await TestDevice.Until(() => CommunityToolkit.Maui.Alerts.Toast.Last?.Text == Core.Localization.AppResources.toast_featureTime));

        await Type(12, "180");
        await Type(10, "80");
        // 80 / 1.8² = 80 / 3.24 ≈ 24.691, shown as 24.69.
        Assert.Equal("24.69", Editor.Bmi);
        // Emptying the height leaves the last computed BMI in place instead of clearing it.
        await Type(12, "");
        Assert.Equal("24.69", Editor.Bmi);
    }
}
