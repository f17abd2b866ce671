/*
 * Gives the page read-only access to its bound ClientOverviewViewModel, re-reading BindingContext
 * on every access instead of keeping a copy.
 */
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Platform;
using Plugin.Fingerprint;
using PeltaVex.Behaviors;
using PeltaVex.Core.Models;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.Services;
using PeltaVex.Pages.Base;
using PeltaVex.Views;
using PeltaVex.Core.Consts;
using PeltaVex.Core.ViewModels;
using PeltaVex.Infrastructure.Consts;
using PeltaVex.UserDialogs;

namespace PeltaVex.Pages;

public partial class ClientOverviewPage : TallevioContentPage
{
    #region Public Properties
    /// <summary>
    /// This is null whenever BindingContext is unset or holds another type, so callers must check
    /// it before use.
    /// </summary>
    public ClientOverviewViewModel? VM { get => BindingContext as ClientOverviewViewModel; }
    #endregion

    #region Bindable Properties
    bool IsBusy
    {
        // Falls back to false when no ClientOverviewViewModel is bound, so the page reports not
        // busy before binding.
        get => (BindingContext as ClientOverviewViewModel)?.IsBusy ?? false;
    }
    #endregion
}
