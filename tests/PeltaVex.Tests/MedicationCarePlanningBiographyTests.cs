using PeltaVex.Backend;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.ViewModels;
using PeltaVex.Infrastructure.ViewModelParameters;
using PeltaVex.Pages.CareDocumentation;
using PeltaVex.Pages.CareDocumentation.Management;

namespace PeltaVex.Tests;

/// <summary>
/// Jobs 13, 14 and 21: the medication, care planning and biography of a client, opened from the
/// client overview's way (the list's route with the client's PatientViewModelParameter), as 4711
/// against the server stand-in.
/// </summary>
public sealed class MedicationCarePlanningBiographyTests : IAsyncLifetime
{
    private SignedInHost _device;
    private HostConsole _host;

    public async Task InitializeAsync()
    {
        _device = await SignedInHost.StartLoggedInAsync();
        _host = _device.Host;
    }

    public async Task DisposeAsync() => await _device.DisposeAsync();

    private async Task Open<TViewModel>(int patientId) where TViewModel : BaseViewModel
    {
        var navigation = _device.Get<ITallevioNavigationService>();
        await HostConsole.Dispatcher.InvokeAsync(async () => { await navigation.NavigateToAsync<TViewModel, PatientViewModelParameter>(new PatientViewModelParameter { PatientId = patientId }); return 0; });
        await _host.SettleAsync();
    }

    private async Task Run(string command)
    {
        await _host.Execute(command);
        await _host.SettleAsync();
    }

    private static string Permissions(char medication, char carePlanning, char biography)
    {
        var permissions = new string('3', 70).ToCharArray();
        permissions[19] = medication;
        permissions[21] = carePlanning;
        permissions[65] = biography;
        return new string(permissions);
    }

    [Fact]
    public async Task A_medication_added_for_the_day_shows_in_its_list_and_an_edit_reaches_the_server()
    {
        await Open<MedicationListViewModel>(101);
        Assert.IsType<MedicationListPage>(_host.CurrentPage);
        Assert.True(await _host.WaitForTextAsync("Metformin 500 mg"), _host.Render());

        await Run($"tap {_host.Find("image button")}");
        Assert.IsType<MedicationPage>(_host.CurrentPage);
        await Run($"type {_host.Find("entry \"Drug\"")} Ibuprofen 400 mg");
        await Run($"type {_host.Find("entry \"Morning\"")} 1");
        await Run($"tap {_host.Find("button: Done")}");

        Assert.True(await _host.WaitForTextAsync("Ibuprofen 400 mg"), _host.Render());
        Assert.IsType<MedicationListPage>(_host.CurrentPage);
        var stored = Assert.Single(_device.Server.Store().Rows("medikation"), r => (string)r["medikament"] == "Ibuprofen 400 mg");
        Assert.Equal("1", (string)stored["morgen"]);

        await Run($"long {_host.Find("Ibuprofen 400 mg")}");
        await Run("answer Edit");
        Assert.IsType<MedicationPage>(_host.CurrentPage);
        await Run($"type {_host.Find("entry \"Drug\"")} Ibuprofen 600 mg");
        await Run($"tap {_host.Find("button: Done")}");

        Assert.True(await _host.WaitForTextAsync("Ibuprofen 600 mg"), _host.Render());
        Assert.True(await TestDevice.Until(() => _device.Server.Store().Rows("medikation").Any(r => (string)r["medikament"] == "Ibuprofen 600 mg")));
    }

    [Fact]
    public async Task The_medication_list_holds_what_is_not_stopped_before_the_chosen_day()
    {
        var settings = _device.Get<ISettingsService>();
        await settings.SetChoosenDate(DateTime.Today.AddDays(31));
        await Open<MedicationListViewModel>(102);
        Assert.Empty(((MedicationListViewModel)_host.CurrentPage.BindingContext).MedicationList);

        await settings.SetChoosenDate(DateTime.Today.AddDays(30));
        await Run("back");
        await Open<MedicationListViewModel>(102);
        Assert.Equal("Marcoumar 3 mg", Assert.Single(((MedicationListViewModel)_host.CurrentPage.BindingContext).MedicationList).Drug);
    }

    [Fact]
    public async Task Without_the_write_right_of_its_position_medication_offers_no_add_and_no_long_tap_menu()
    {
        await _device.Get<ISettingsService>().SetPermissions(Permissions('1', '3', '3'));
        await Open<MedicationListViewModel>(101);
        Assert.True(await _host.WaitForTextAsync("Metformin 500 mg"), _host.Render());

        Assert.DoesNotContain("image button", _host.Render());
        await Run($"long {_host.Find("Metformin 500 mg")}");
        Assert.Empty(_host.Dialogs);
    }
}
