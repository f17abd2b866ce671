/*
 * Drives the client medication list, care planning and biography screens of a signed-in host
 * through its console's text commands. Each test then checks both what the screen renders and the
 * rows the server store holds. Every test gets a fresh signed-in device from InitializeAsync, and
 * DisposeAsync disposes it, so no state carries from one test to the next. Open navigates to a
 * view model for a patient id, and Run sends one console command and waits for the host to settle,
 * so the next Find sees the updated screen. Permissions builds the rights string given to the
 * settings service, with three chosen positions set.
 */
using PeltaVex.Backend;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using CommunityToolkit.Maui.Alerts;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.Parameters.Navigation;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.ViewModels;
using PeltaVex.Infrastructure.ViewModelParameters;
using PeltaVex.Pages.CareDocumentation;
using PeltaVex.Pages.CareDocumentation.Management;
using PeltaVex.Services;

namespace PeltaVex.Tests;

/// <summary>
/// The medication, care planning and biography of a client, opened from the
/// client overview's way (the list's route with the client's PatientViewModelParameter), as 4711
/// against the server stand-in.
/// </summary>
public sealed class MedicationCarePlanningBiographyTests : IAsyncLifetime
{
    /// <summary>
    /// Owns the host and the server store. It is set in InitializeAsync and disposed in
    /// DisposeAsync, so every test relies on InitializeAsync having run first.
    /// </summary>
    private SignedInHost _device;
    private HostConsole _host;

    public async Task InitializeAsync()
    {
        _device = await SignedInHost.StartLoggedInAsync();
        // Kept as a field because every command and render goes through this console.
        _host = _device.Host;
    }

    public async Task DisposeAsync() => await _device.DisposeAsync();

    /// <summary>
    /// Navigation goes through the device, which hands the patient id to the view model.
    /// </summary>
    private Task Open<TViewModel>(int patientId) where TViewModel : BaseViewModel => _device.Open<TViewModel>(patientId);

    /// <summary>
    /// Every console step in these tests goes through here, so none of them reads the screen before
    /// the command has taken effect.
    /// </summary>
    private async Task Run(string command)
    {
        await _host.Execute(command);
        // Without settling, the next Find or Render could run against the screen as it was before
        // the command.
        await _host.SettleAsync();
    }

    private static string Permissions(char medication, char carePlanning, char biography)
    {
        // Starts from 70 copies of '3', so only the three positions under test differ. For
        // example, Permissions('1', '1', '1') gives '3' everywhere except '1' at indexes 19, 21
        // and 65.
        var permissions = new string('3', 70).ToCharArray();
        permissions[19] = medication;
        permissions[21] = carePlanning;
        permissions[65] = biography;
        return new string(permissions);
    }

    [Fact]
    public async Task A_medication_added_for_the_day_shows_in_its_list_and_an_edit_reaches_the_server()
    {
        // Patient 101's seed holds Metformin 500 mg, so waiting for that text confirms the list
        // has loaded before anything is tapped.
        await Open<MedicationListViewModel>(101);
        Assert.IsType<MedicationListPage>(_host.CurrentPage);
        Assert.True(await _host.WaitForTextAsync("Metformin 500 mg"), _host.Render());

        // Find gives the number of the matching control, and the console's tap command takes that
        // number.
        await Run($"tap {_host.Find("image button")}");
        Assert.IsType<MedicationPage>(_host.CurrentPage);
        await Run($"type {_host.Find("entry \"Drug\"")} Ibuprofen 400 mg");
        await Run($"type {_host.Find("entry \"Morning\"")} 1");
        await Run($"tap {_host.Find("button: Done")}");

        Assert.True(await _host.WaitForTextAsync("Ibuprofen 400 mg"), _host.Render());
        Assert.IsType<MedicationListPage>(_host.CurrentPage);
        // Assert.Single with a predicate fails on zero or on several matching rows, so a
        // duplicated upload would fail here. Column names are the server's.
        var stored = Assert.Single(_device.Server.Store().Rows("medikation"), r => (string)r["medikament"] == "Ibuprofen 400 mg");
        Assert.Equal("1", (string)stored["morgen"]);

        // A long press opens a dialog, and "answer" picks one of its entries by its text.
        await Run($"long {_host.Find("Ibuprofen 400 mg")}");
        await Run("answer Edit");
        Assert.IsType<MedicationPage>(_host.CurrentPage);
        await Run($"type {_host.Find("entry \"Drug\"")} Ibuprofen 600 mg");
        await Run($"tap {_host.Find("button: Done")}");

        Assert.True(await _host.WaitForTextAsync("Ibuprofen 600 mg"), _host.Render());
        // Polled with Until because the upload of the edit can finish after the list already shows
        // it.
        Assert.True(await TestDevice.Until(() => _device.Server.Store().Rows("medikation").Any(r => (string)r["medikament"] == "Ibuprofen 600 mg")));
        // Edited before the device has its server id, it changes the row it was uploaded as.
        Assert.Single(_device.Server.Store().Rows("medikation"), r => ((string)r["medikament"]).StartsWith("Ibuprofen"));
    }

    [Fact]
    public async Task Copy_and_stop_stops_the_medication_and_opens_its_copy()
    {
        await Open<MedicationListViewModel>(101);
        Assert.True(await _host.WaitForTextAsync("Metformin 500 mg"), _host.Render());

        // Copy and stop asks for confirmation, which is answered with Yes on the next line.
        await Run($"long {_host.Find("Metformin 500 mg")}");
        await Run("answer Copy and stop");
        await Run("answer Yes");

        // After the confirmation the current page is the medication form bound to the copy. The
        // copy must carry the drug but not the "DELETE" value in Ext1.
        var copy = Assert.IsType<MedicationViewModel>(_host.CurrentPage.BindingContext).CurrentMedication;
        Assert.Equal("Metformin 500 mg", copy.Drug);
        Assert.NotEqual("DELETE", copy.Ext1);
        // Used both before and after the copy is saved. It expects exactly two server rows with
        // the drug, where the row with id 301 has a non-empty stop_datum.
        void OriginalStoppedBesideItsCopy()
        {
            var rows = _device.Server.Store().Rows("medikation").Where(r => (string)r["medikament"] == "Metformin 500 mg").ToList();
            Assert.Equal(2, rows.Count);
            Assert.Single(rows, r => (int)r["id"] == 301 && !string.IsNullOrEmpty((string)r["stop_datum"]));
        }
        OriginalStoppedBesideItsCopy();

        // The saved copy is a row of its own: the original stays stopped.
        await Run($"tap {_host.Find("button: Done")}");
        // Render shows the page type in parentheses, so this waits until the list page is back on
        // screen.
        Assert.True(await _host.WaitForTextAsync("(MedicationListPage)"), _host.Render());
        OriginalStoppedBesideItsCopy();
    }

    [Fact]
    public async Task The_medication_list_holds_what_is_not_stopped_before_the_chosen_day()
    {
        var settings = _device.Get<ISettingsService>();
        // The chosen date is 31 days ahead; patient 102's only medication is expected to be
        // missing from the list at that date.
        await settings.SetChoosenDate(DateTime.Today.AddDays(31));
        await Open<MedicationListViewModel>(102);
        Assert.Empty(((MedicationListViewModel)_host.CurrentPage.BindingContext).MedicationList);

        await settings.SetChoosenDate(DateTime.Today.AddDays(30));
        // The list is popped before it is opened again, so the reopened list is built under the
        // new date.
        await Run("back");
        await Open<MedicationListViewModel>(102);
        // One day earlier the same entry is listed, which pins the cut-off between day 30 and day
        // 31.
        Assert.Equal("Marcoumar 3 mg", Assert.Single(((MedicationListViewModel)_host.CurrentPage.BindingContext).MedicationList).Drug);
    }

    [Fact]
    public async Task An_unread_medication_stopped_before_the_chosen_day_stays_listed_and_counted()
    {
        // Raw SQL marks patient 102's medication unread. At day 31, where the entry was hidden in
        // the test before, it is now counted as new and still listed.
        await _device.Get<IDatabaseService>().ExecuteNonQueryAsync("UPDATE Medication SET EntryHasBeenRead = 0 WHERE PatientId = ?", 102);
        await _device.Get<ISettingsService>().SetChoosenDate(DateTime.Today.AddDays(31));

        Assert.Equal(1, await _device.Get<IMedicationDataProviderService>().NewMedicationCount(102));
        await Open<MedicationListViewModel>(102);
        Assert.Equal("Marcoumar 3 mg", Assert.Single(((MedicationListViewModel)_host.CurrentPage.BindingContext).MedicationList).Drug);
    }

    [Fact]
    public async Task The_medication_popup_lists_the_medication_of_the_client_opened_last()
    {
        await Open<MedicationListViewModel>(102);
        // Cast to the concrete dialog service because ShowMedicationListDialog is called on that
        // type.
        var dialogs = (TallevioDialogService)_device.Get<ITallevioDialogService>();

        // The popup task is discarded and the lambda returns a finished task, so InvokeAsync
        // completes once the popup has started. The parameter names no patient, so the popup is
        // expected to use patient 102, the client opened last.
        await HostConsole.Dispatcher.InvokeAsync(() => { _ = dialogs.ShowMedicationListDialog(new MedicationListParameter()); return Task.FromResult(0); });

        Assert.True(await _host.WaitForTextAsync("Marcoumar 3 mg"), _host.Render());
        // The render has to begin with the modal popup container, which shows the popup is
        // topmost.
        Assert.StartsWith("==  (PopupContainerPage, modal)", _host.Render());
    }

    [Fact]
    public async Task Without_the_write_right_of_their_positions_the_screens_offer_no_add_no_long_tap_menu_and_no_save()
    {
        // Sets '1' at the medication, care planning and biography positions.
        await _device.Get<ISettingsService>().SetPermissions(Permissions('1', '1', '1'));
        await Open<MedicationListViewModel>(101);
        Assert.True(await _host.WaitForTextAsync("Metformin 500 mg"), _host.Render());
        // With no image button on the screen, the add button is absent.
        Assert.DoesNotContain("image button", _host.Render());
        await Run($"long {_host.Find("Metformin 500 mg")}");
        // The long press must open no dialog at all.
        Assert.Empty(_host.Dialogs);

        await Open<CarePlanningListViewModel>(101);
        Assert.True(await _host.WaitForTextAsync("Rollator bereitstellen"), _host.Render());
        Assert.DoesNotContain("image button", _host.Render());

        await Open<BiographyViewModel>(101);
        Assert.True(await _host.WaitForTextAsync("Karl Meier"), _host.Render());
        // Render marks disabled controls with "(disabled)", so this checks that Save is present
        // but cannot be used.
        Assert.Contains("button: Save (disabled)", _host.Render());
    }

    [Fact]
    public async Task A_care_planning_added_shows_in_its_list_and_is_edited_from_its_details()
    {
        await Open<CarePlanningListViewModel>(101);
        // Waits for both texts, because the seeded entry and the add button are checked
        // separately.
        Assert.True(await _host.WaitForTextAsync("Rollator bereitstellen") && await _host.WaitForTextAsync("image button"), _host.Render());
        // The planned service is shown by its designation (code 110 of the seed).
        Assert.Contains("Bedarfsabklärung", _host.Render());

        // On the list the image button adds a new entry; on the form the same kind of button
        // saves.
        await Run($"tap {_host.Find("image button")}");
        Assert.IsType<CarePlanningPage>(_host.CurrentPage);
        await Run($"type {_host.Find("editor \"Core problem\"")} Schmerzen");
        await Run($"type {_host.Find("editor \"Planned interventions\"")} Schmerzmittel nach Verordnung");
        await Run($"tap {_host.Find("image button")}");

        Assert.True(await _host.WaitForTextAsync("Schmerzmittel nach Verordnung"), _host.Render());
        Assert.IsType<CarePlanningListPage>(_host.CurrentPage);
        var stored = Assert.Single(_device.Server.Store().Rows("pflegeplanung"), r => (string)r["kernproblem1"] == "Schmerzen");
        // The uploaded row is expected to carry the initials AM.
        Assert.Equal("AM", (string)stored["initialen"]);

        // Tapping an entry opens the form in Details mode. Its image button switches to
        // EditFromDetails, and saving returns to Details instead of the list.
        await Run($"tap {_host.Find("Schmerzmittel nach Verordnung")}");
        var details = (CarePlanningViewModel)_host.CurrentPage.BindingContext;
        Assert.Equal(CareDocumentsViewMode.Details, details.Mode);
        await Run($"tap {_host.Find("image button")}");
        Assert.Equal(CareDocumentsViewMode.EditFromDetails, details.Mode);
        await Run($"type {_host.Find("editor \"Final evaluation\"")} Ziel erreicht");
        await Run($"tap {_host.Find("image button")}");

        // Polled because the switch back to Details happens after the save completes.
        Assert.True(await TestDevice.Until(() => details.Mode == CareDocumentsViewMode.Details), _host.Render());
        Assert.Contains("Ziel erreicht", _host.Render());
        Assert.True(await TestDevice.Until(() => _device.Server.Store().Rows("pflegeplanung").Any(r => (string)r["schlussevaluation"] == "Ziel erreicht" && (string)r["kernproblem1"] == "Schmerzen")));
        // After the edit arrives, Single checks that the edit updated the existing row rather than
        // adding one.
        Assert.Single(_device.Server.Store().Rows("pflegeplanung"), r => (string)r["kernproblem1"] == "Schmerzen");
    }

    [Fact]
    public async Task A_care_planning_time_in_the_future_is_set_back_to_now()
    {
        await Open<CarePlanningListViewModel>(101);
        Assert.True(await _host.WaitForTextAsync("image button"), _host.Render());
        await Run($"tap {_host.Find("image button")}");
        var page = (CarePlanningViewModel)_host.CurrentPage.BindingContext;

        // Sets the start time one hour ahead directly on the view model. The combined date and
        // time must then be no later than now, and the future-time toast is shown.
        page.SelectedStartTime = DateTime.Now.TimeOfDay.Add(TimeSpan.FromHours(1));

        Assert.True(page.SelectedStartDate.Date + page.SelectedStartTime <= DateTime.Now);
        Assert.True(await TestDevice.Until(() => Toast.Last?.Text == AppResources.toast_featureTime));
    }

    [Fact]
    public async Task The_biography_is_edited_and_saved_with_its_death_dates_ending_today()
    {
        await Open<BiographyViewModel>(101);
        Assert.IsType<BiographyPage>(_host.CurrentPage);
        Assert.True(await _host.WaitForTextAsync("Karl Meier"), _host.Render());

        // Replaces the text of the control that shows the seeded father's name, then moves the
        // 1975-04-12 date picker far into the future.
        await Run($"type {_host.Find("Karl Meier")} Karl Meier-Huber");
        await Run($"date {_host.Find("date: 1975-04-12")} 2999-01-01");
        await Run($"tap {_host.Find("button: Save")}");

        // Polled because the saved biography reaches the server some time after Save is tapped.
        Assert.True(await TestDevice.Until(() => _device.Server.Store().Rows("biografie").Any(r => (string)r["vater"] == "Karl Meier-Huber")), _host.Render());
        var biography = ((BiographyViewModel)_host.CurrentPage.BindingContext).Biography;
        Assert.Equal("Karl Meier-Huber", biography.Father);
        // The far-future date comes back as today, so saving keeps the father's death date from
        // lying in the future.
        Assert.Equal(DateTime.Today, biography.FatherDeathDate);
    }
}
