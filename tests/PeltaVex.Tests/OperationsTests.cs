using Microsoft.Maui.Controls;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Pages;

namespace PeltaVex.Tests;

/// <summary>
/// Jobs 5–9 in the running app, logged in as 4711 against the server stand-in: the operations
/// plan of the day (tick done with its times, open the client, add an admin service), the admin
/// services, the done services (delete), the RAI sub-codes of a planned service and a client's
/// additional services with their codes.
/// </summary>
public sealed class OperationsTests : IAsyncLifetime
{
    private SignedInHost _device;
    private HostConsole Host => _device.Host;

    public async Task InitializeAsync() => _device = await SignedInHost.StartLoggedInAsync();

    public async Task DisposeAsync() => await _device.DisposeAsync();

    [Fact]
    public async Task Operations_plan_lists_the_services_of_the_day_and_opens_the_client_of_one()
    {
        var plan = await Open<OperationsPlanViewModel>();
        Assert.Equal(new[] { "Grundpflege", "Medikamente richten", "Verbandwechsel", "Abklärung und Beratung", null },
            plan.OperationalPlanList.Select(s => s.Name));
        Assert.Contains("Meier, Hedwig", Host.Render());

        await Run(() => plan.OpenOverviewCommand.ExecuteAsync(plan.OperationalPlanList[2]));
        Assert.IsType<ClientOverviewPage>(Host.CurrentPage);
        Assert.Equal(102, ((ClientOverviewViewModel)Host.CurrentPage.BindingContext).CurrentPatientId);
    }

    [Fact]
    public async Task Ticking_a_service_with_codes_opens_its_codes_with_the_stored_ones_checked()
    {
        var plan = await Open<OperationsPlanViewModel>();
        await Run(() => plan.CheckBoxClickedCommand.ExecuteAsync(plan.OperationalPlanList[0]));

        Assert.IsType<EditOperationChildrenPage>(Host.CurrentPage);
        var codes = (EditOperationChildrenViewModel)Host.CurrentPage.BindingContext;
        Assert.Equal("Meier, Hedwig", codes.CurrentClient.FullnameWithComma);
        Assert.Equal(new[] { ("Körperpflege", true), ("An- und Auskleiden", false) }, codes.RaiServiceCodeList.Select(c => (c.Designation, c.Selected)));
    }

    [Fact]
    public async Task Admin_services_are_filtered_by_category_and_text()
    {
        var admin = await Open<AdminServicesViewModel>();
        Assert.Equal(new[] { "Teamsitzung / Administration" }, admin.AdminServiceList.Select(s => s.Name));

        admin.SelectedCategoryItem = admin.CategoryItems[1];
        Assert.True(await TestDevice.Until(() => admin.AdminServiceList.Count == 0));
        admin.SelectedCategoryItem = admin.CategoryItems[2];
        Assert.True(await TestDevice.Until(() => admin.AdminServiceList.Count == 1));
        admin.Filter = "xyz";
        Assert.True(await TestDevice.Until(() => admin.AdminServiceList.Count == 0));
        admin.Filter = "team";
        Assert.True(await TestDevice.Until(() => admin.AdminServiceList.Count == 1));
    }

    [Fact]
    public async Task A_done_service_is_deleted_by_long_press_after_the_confirmation()
    {
        var catalogue = await _device.Get<IServiceDataProviderService>().GetServiceByKkPos(6);
        var now = DateTime.Now;
        Assert.True(await _device.Get<IDataManagerService>().AddNewService(catalogue, 0, now.Date, now.AddMinutes(-30), now, "", "", false, true, null, 3));

        var done = await Open<DoneServicesViewModel>();
        var service = Assert.Single(done.ServicesWithChildren);
        Assert.Equal("Teamsitzung / Administration", service.Service.Fullname);

        await Run(() => done.ItemLongTapCommand.ExecuteAsync(service));
        Assert.True(await TestDevice.Until(() => Host.Dialogs.Count == 1), Host.Render());
        await Host.Execute("answer OK");
        Assert.True(await TestDevice.Until(() => done.ServicesWithChildren.Count == 0));
        var rows = await _device.Get<IDataManagerService>().GetTableAsync<AddedService>();
        Assert.DoesNotContain(rows, r => r.KkPosNr == 6 && r.ServerId == null);
    }

    private async Task<T> Open<T>() where T : PeltaVex.Infrastructure.ViewModels.BaseViewModel
    {
        var navigation = _device.Get<ITallevioNavigationService>();
        await HostConsole.Dispatcher.InvokeAsync(async () => { await navigation.NavigateToAsync<T>(); return 0; });
        await Host.SettleAsync();
        return (T)Host.CurrentPage.BindingContext;
    }

    private async Task Run(Func<Task> action)
    {
        _ = HostConsole.Dispatcher.InvokeAsync(async () => { await action(); return 0; });
        await Host.SettleAsync();
    }
}
