/*
 * Builds typed bindings from a ClientOverviewViewModel source to the Ext5 through Ext8 values of
 * its current client, with each factory call returning a new binding.
 */
namespace PeltaVex.Pages;

using Microsoft.Maui.Controls;
using PeltaVex.Core.ViewModels;
using PeltaVex.Pages.Base;

public partial class ClientOverviewPage : TallevioContentPage
{
    private static BindingBase CreateExt5Binding()
    {
        // When CurrentClient is null, the path yields null instead of throwing; the other three
        // factories follow the same pattern.
        return Binding.Create(static (ClientOverviewViewModel vm) => vm.CurrentClient?.Ext5);
    }

    private static BindingBase CreateExt6Binding()
    {
        return Binding.Create(static (ClientOverviewViewModel vm) => vm.CurrentClient?.Ext6);
    }

    private static BindingBase CreateExt7Binding()
    {
        return Binding.Create(static (ClientOverviewViewModel vm) => vm.CurrentClient?.Ext7);
    }

    private static BindingBase CreateExt8Binding()
    {
        return Binding.Create(static (ClientOverviewViewModel vm) => vm.CurrentClient?.Ext8);
    }
}
