/*
 * Runs the operations screens in a signed-in host: the day's plan, admin services, done services,
 * RAI codes of a planned service and a client's additional services. Tests mostly call view model
 * commands through Run, which queues them on the host dispatcher and waits for the host to settle.
 * Console taps are used where the popup or check box itself is under test. Local rows are read
 * through IDataManagerService, and Upload pushes added data so the server store can be checked
 * afterwards. Many flows end in the times popup, which ConfirmTimesNow closes.
 */
using Microsoft.Maui.Controls;
using PeltaVex.Backend;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.ViewModelParameters;
using PeltaVex.Pages;

namespace PeltaVex.Tests;

/// <summary>
/// In the running app, logged in as 4711 against the server stand-in: the operations
/// plan of the day (tick done with its times, open the client, add an admin service), the admin
/// services, the done services (delete), the RAI sub-codes of a planned service and a client's
/// additional services with their codes; each reaches the server with the next upload.
/// </summary>
public sealed class OperationsTests : IAsyncLifetime
{
    /// <summary>
    /// A fresh signed-in device per test, created in InitializeAsync and disposed in DisposeAsync.
    /// </summary>
    private SignedInHost _device;
    /// <summary>
    /// A property, so it always reads the host of the current device.
    /// </summary>
    private HostConsole Host => _device.Host;

    public async Task InitializeAsync() => _device = await SignedInHost.StartLoggedInAsync();

    public async Task DisposeAsync() => await _device.DisposeAsync();

    [Fact]
    public async Task Operations_plan_lists_the_services_of_the_day_and_opens_the_client_of_one()
    {
        // Open returns the view model bound to the page it navigated to.
        var plan = await Open<OperationsPlanViewModel>();
        // Compares the names in list order; the fifth plan entry has no name.
        Assert.Equal(new[] { "Grundpflege", "Medikamente richten", "Verbandwechsel", "Abklärung und Beratung", null },
            plan.OperationalPlanList.Select(s => s.Name));
        Assert.Contains("Meier, Hedwig", Host.Render());

        // Index 2 is Verbandwechsel, and opening its client must land on the overview of patient
        // 102.
        await Run(() => plan.OpenOverviewCommand.ExecuteAsync(plan.OperationalPlanList[2]));
        Assert.IsType<ClientOverviewPage>(Host.CurrentPage);
        Assert.Equal(102, ((ClientOverviewViewModel)Host.CurrentPage.BindingContext).CurrentPatientId);
    }

    [Fact]
    public async Task A_ticked_service_gets_its_times_through_the_popup_and_is_uploaded()
    {
        var plan = await Open<OperationsPlanViewModel>();
        // Index 1 is the planning with id 5002. Ticking it leads straight to the times popup,
        // which ConfirmTimesNow answers.
        await Run(() => plan.CheckBoxClickedCommand.ExecuteAsync(plan.OperationalPlanList[1]));
        await ConfirmTimesNow();

        // Planning re-reads the local row on each poll, so Until sees Done as soon as it is
        // stored.
        Assert.True(await TestDevice.Until(() => Planning(5002).Done), Host.Render());
        // Both times come from the two Now presses, so start and end are equal.
        Assert.Equal(Planning(5002).StartTime, Planning(5002).EndTime);
        Assert.True(Assert.Single(plan.OperationalPlanList, s => s.Id == 5002).Done);

        await Upload();
        // After the upload, the performed row keeps the planning id 5002 and service id 3, and the
        // server's planning row has durchgef set to 1.
        var prest = Assert.Single(Store.Performed(), p => (int)p["id"] == 5002);
        Assert.Equal(3, (int)prest["leistungsid"]);
        Assert.Equal(1, (int)Assert.Single(Store.Rows("planung"), r => (int)r["id"] == 5002)["durchgef"]);
    }

    [Fact]
    public async Task Tapping_the_check_box_of_a_service_opens_its_times_popup()
    {
        // The check box takes no input: the tap goes to the command of the view under it.
        await Open<OperationsPlanViewModel>();
        // Taps the second check box on screen through the console instead of calling the command.
        await Host.Execute($"tap {Host.Find("checkbox", 2)}");
        await Host.SettleAsync();

        // Find returns a positive number only when the control exists, so this shows the popup is
        // open.
        Assert.True(Host.Find("button: Now") > 0, Host.Render());
    }

    [Fact]
    public async Task The_times_of_a_service_not_done_are_set_through_the_operations_popup()
    {
        var plan = await Open<OperationsPlanViewModel>();
        // Index 0 is planning 5001. Its popup shows start and end pickers at 08:00 and 08:30,
        // which are moved to 07:30 and 08:10 before OK.
        await Run(() => plan.OpenTimeDialogCommand.ExecuteAsync(plan.OperationalPlanList[0]));
        await Host.Execute($"time {Host.Find("time: 08:00")} 07:30");
        await Host.Execute($"time {Host.Find("time: 08:30")} 08:10");
        await Host.Execute($"tap {Host.Find("button: OK")}");

        // The stored times are compared after ToLocalTime. Setting times alone must leave the
        // service not done.
        Assert.True(await TestDevice.Until(() => Planning(5001).StartTime.ToLocalTime().TimeOfDay == new TimeSpan(7, 30, 0)), Host.Render());
        Assert.Equal(new TimeSpan(8, 10, 0), Planning(5001).EndTime.ToLocalTime().TimeOfDay);
        Assert.False(Planning(5001).Done);
    }

    [Fact]
    public async Task An_admin_service_is_recorded_shown_as_done_and_uploaded()
    {
        var plan = await Open<OperationsPlanViewModel>();
        // Opens the admin services list from the plan.
        await Run(() => plan.AddAdminServiceCommand.ExecuteAsync(null));
        var admin = (AdminServicesViewModel)Host.CurrentPage.BindingContext;
        // Choosing Teamsitzung opens the times popup; after confirming, the host returns to the
        // plan.
        await Host.Execute($"tap {Host.Find("item: 6 | Teamsitzung")}");
        await Host.SettleAsync();
        await ConfirmTimesNow();
        Assert.True(await TestDevice.Until(() => Host.CurrentPage is OperationsPlanPage), Host.Render());

        var done = await Open<DoneServicesViewModel>();
        // The recorded admin service is the only done service and shows with its full name.
        Assert.Equal("Teamsitzung / Administration", Assert.Single(done.ServicesWithChildren).Service.Fullname);

        await Upload();
        // The _kind field marks performed services as "prest", apart from "prestrai" code rows.
        Assert.Single(Store.Performed(), p => (int)p["leistungsid"] == 6 && (string)p["_kind"] == "prest");
    }

    [Fact]
    public async Task Rai_codes_added_to_a_planned_service_are_stored_with_it_and_uploaded()
    {
        var plan = await Open<OperationsPlanViewModel>();
        // The first plan entry has RAI codes, so ticking it opens the code page instead of the
        // popup.
        await Run(() => plan.CheckBoxClickedCommand.ExecuteAsync(plan.OperationalPlanList[0]));
        var codes = (EditOperationChildrenViewModel)Host.CurrentPage.BindingContext;
        var dressing = codes.RaiServiceCodeList.Single(c => c.Designation == "An- und Auskleiden");
        // Selected is set before the select command so the chosen code is marked as added.
        dressing.Selected = true;
        await Run(() => codes.DoSelectItemCommand.ExecuteAsync(dressing));
        await Run(() => codes.AddRaiServiceCommand.ExecuteAsync(null));
        await ConfirmTimesNow();

        Assert.True(await TestDevice.Until(() => Planning(5001).Done), Host.Render());
        var children = await _device.Get<IRaiServiceCodeDataProviderService>().GetPlanningChildrenListByPlanningId(5001);
        // Expects code 310 together with 320 from the newly selected dressing code. Order() makes
        // the comparison independent of storage order.
        Assert.Equal(new[] { 310, 320 }, children.Select(c => c.Id).Order());

        await Upload();
        // Each code is uploaded as its own "prestrai" row, with the code in rid.
        Assert.Equal(new[] { 310, 320 }, Store.Performed().Where(p => (string)p["_kind"] == "prestrai").Select(p => (int)p["rid"]).Order());
    }

    [Fact]
    public async Task An_additional_service_with_its_codes_is_added_for_a_client_and_uploaded()
    {
        var navigation = _device.Get<ITallevioNavigationService>();
        // Navigates straight to the additional services of patient 101, passing the id in
        // PatientViewModelParameter.
        await Run(() => navigation.NavigateToAsync<AddAdditionalServicesViewModel, PatientViewModelParameter>(new PatientViewModelParameter { PatientId = 101 }));
        var additional = (AddAdditionalServicesViewModel)Host.CurrentPage.BindingContext;
        // The list is expected in alphabetical order, so index 1 below is Grundpflege.
        Assert.Equal(new[] { "Abklärung und Beratung", "Grundpflege", "Medikamente richten", "Verbandwechsel" }, additional.AdditionalServiceList.Select(s => s.Name));

        await Run(() => additional.ServiceSelectedCommand.ExecuteAsync(additional.AdditionalServiceList[1]));
        var children = (AddAdditionalServicesChildrenViewModel)Host.CurrentPage.BindingContext;
        Assert.IsType<AddAdditionalServicesChildrenPage>(Host.CurrentPage);
        var care = children.RaiServiceCodeList.Single(c => c.Designation == "Körperpflege");
        care.Selected = true;
        await Run(() => children.DoSelectItemCommand.ExecuteAsync(care));
        await Run(() => children.AddRaiServiceCommand.ExecuteAsync(null));
        await ConfirmTimesNow();

        // Saving an additional service returns to MainPage, not to the list it came from.
        Assert.True(await TestDevice.Until(() => Host.CurrentPage is MainPage), Host.Render());
        var added = Assert.Single(await _device.Get<IServiceDataProviderService>().GetAdditionalServiceListByClientId(101));
        Assert.Equal("Grundpflege", added.Name);

        await Upload();
        var prest = Assert.Single(Store.Performed(), p => (string)p["_kind"] == "prest");
        // The single performed row must belong to patient 101 with service id 2, compared as one
        // tuple.
        Assert.Equal((101, 2), ((int)prest["patientnummer"], (int)prest["leistungsid"]));
        Assert.Equal(310, (int)Assert.Single(Store.Performed(), p => (string)p["_kind"] == "prestrai")["rid"]);
    }

    [Fact]
    public async Task An_additional_service_counted_in_units_is_added_with_its_count()
    {
        var navigation = _device.Get<ITallevioNavigationService>();
        await Run(() => navigation.NavigateToAsync<AddAdditionalServicesViewModel, PatientViewModelParameter>(new PatientViewModelParameter { PatientId = 102 }));
        var additional = (AddAdditionalServicesViewModel)Host.CurrentPage.BindingContext;
        // Verbandwechsel is picked by name. Adding it with no code selected asks for a count
        // instead of times.
        await Run(() => additional.ServiceSelectedCommand.ExecuteAsync(additional.AdditionalServiceList.Single(s => s.Name == "Verbandwechsel")));
        var children = (AddAdditionalServicesChildrenViewModel)Host.CurrentPage.BindingContext;
        await Run(() => children.AddRaiServiceCommand.ExecuteAsync(null));

        // Count is typed through the console and confirmed with OK.
        await Host.Execute($"type {Host.Find("entry \"Count\"")} 2");
        await Host.Execute($"tap {Host.Find("button: OK")}");
        Assert.True(await TestDevice.Until(() => Host.CurrentPage is MainPage), Host.Render());
        var rows = await _device.Get<IDataManagerService>().GetTableAsync<AddedService>();
        // ServerId null picks the row that was added locally and not yet uploaded.
        var added = Assert.Single(rows, r => r.PatientId == 102 && r.KkPosNr == 4 && r.ServerId == null);
        // The count is stored as the string "2", and the service is stored as done.
        Assert.Equal(("2", true), (added.Count, added.Done));
    }

    [Fact]
    public async Task Ticking_a_service_with_codes_opens_its_codes_with_the_stored_ones_checked()
    {
        var plan = await Open<OperationsPlanViewModel>();
        await Run(() => plan.CheckBoxClickedCommand.ExecuteAsync(plan.OperationalPlanList[0]));

        Assert.IsType<EditOperationChildrenPage>(Host.CurrentPage);
        var codes = (EditOperationChildrenViewModel)Host.CurrentPage.BindingContext;
        Assert.Equal("Meier, Hedwig", codes.CurrentClient.FullnameWithComma);
        // The code page lists both codes of the planning, with only the stored one checked.
        Assert.Equal(new[] { ("Körperpflege", true), ("An- und Auskleiden", false) }, codes.RaiServiceCodeList.Select(c => (c.Designation, c.Selected)));
    }

    [Fact]
    public async Task Admin_services_are_filtered_by_category_and_text()
    {
        var admin = await Open<AdminServicesViewModel>();
        // Without a category or filter, only the Teamsitzung service is listed.
        Assert.Equal(new[] { "Teamsitzung / Administration" }, admin.AdminServiceList.Select(s => s.Name));

        // Category 1 is expected to hold no admin service and category 2 one. Each change
        // refilters asynchronously, so the counts are polled.
        admin.SelectedCategoryItem = admin.CategoryItems[1];
        Assert.True(await TestDevice.Until(() => admin.AdminServiceList.Count == 0));
        admin.SelectedCategoryItem = admin.CategoryItems[2];
        Assert.True(await TestDevice.Until(() => admin.AdminServiceList.Count == 1));
        admin.Filter = "xyz";
        Assert.True(await TestDevice.Until(() => admin.AdminServiceList.Count == 0));
        // "team" still matches "Teamsitzung / Administration", so the text filter ignores case.
        admin.Filter = "team";
        Assert.True(await TestDevice.Until(() => admin.AdminServiceList.Count == 1));
    }

    [Fact]
    public async Task A_done_service_is_deleted_by_long_press_after_the_confirmation()
    {
        // Adds a done service of catalogue position 6 directly through IDataManagerService,
        // running from 30 minutes ago to now; AddNewService must return true.
        var catalogue = await _device.Get<IServiceDataProviderService>().GetServiceByKkPos(6);
        var now = DateTime.Now;
        Assert.True(await _device.Get<IDataManagerService>().AddNewService(catalogue, 0, now.Date, now.AddMinutes(-30), now, "", "", false, true, null, 3));

        var done = await Open<DoneServicesViewModel>();
        var service = Assert.Single(done.ServicesWithChildren);
        Assert.Equal("Teamsitzung / Administration", service.Service.Fullname);

        // The long tap opens exactly one confirmation dialog, and answering OK deletes the
        // service.
        await Run(() => done.ItemLongTapCommand.ExecuteAsync(service));
        Assert.True(await TestDevice.Until(() => Host.Dialogs.Count == 1), Host.Render());
        await Host.Execute("answer OK");
        Assert.True(await TestDevice.Until(() => done.ServicesWithChildren.Count == 0));
        var rows = await _device.Get<IDataManagerService>().GetTableAsync<AddedService>();
        // After deletion, no local row with position 6 and no server id may remain.
        Assert.DoesNotContain(rows, r => r.KkPosNr == 6 && r.ServerId == null);
    }

    private BackendStore Store => _device.Server.Store();

    /// <summary>
    /// Blocks on .Result to read the local rows and picks the one whose ServerId equals the
    /// planning id. Single throws when none or several match. Called inside Until lambdas, it reads
    /// fresh rows on each poll.
    /// </summary>
    private AddedService Planning(int planningId) =>
        _device.Get<IDataManagerService>().GetTableAsync<AddedService>().Result.Single(r => r.ServerId == planningId);

    /// <summary>
    /// Pushes locally added data to the server store so the tests can read the uploaded rows.
    /// </summary>
    private Task Upload() => _device.Get<IExportDataService>().UploadAddedData();

    /// <summary>
    /// The open timespan popup: start and end set to now (never in the future), then OK.
    /// </summary>
    private async Task ConfirmTimesNow()
    {
        // The popup has two Now buttons, for start and end, followed by OK. Every button must be
        // found before it is tapped, and the host settles after each tap.
        foreach (var button in new[] { Host.Find("button: Now", 1), Host.Find("button: Now", 2), Host.Find("button: OK") })
        {
            Assert.True(button > 0, Host.Render());
            await Host.Execute($"tap {button}");
            await Host.SettleAsync();
        }
    }

    private async Task<T> Open<T>() where T : PeltaVex.Infrastructure.ViewModels.BaseViewModel
    {
        var navigation = _device.Get<ITallevioNavigationService>();
        // Navigation runs on the host dispatcher and is awaited there, then the host settles. The
        // page's BindingContext is returned, cast to the requested view model.
        await HostConsole.Dispatcher.InvokeAsync(async () => { await navigation.NavigateToAsync<T>(); return 0; });
        await Host.SettleAsync();
        return (T)Host.CurrentPage.BindingContext;
    }

    private async Task Run(Func<Task> action)
    {
        // The command's task is discarded, because a command may still be waiting on a popup that
        // the test answers next. The test waits only for the host to settle.
        _ = HostConsole.Dispatcher.InvokeAsync(async () => { await action(); return 0; });
        await Host.SettleAsync();
    }
}
