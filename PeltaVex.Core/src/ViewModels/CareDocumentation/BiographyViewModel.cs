using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Exceptions;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels.CareDocumentation;

/// <summary>
/// One client's biography, shown and edited on one screen: InitializeAsync loads the stored
/// record (the page binds its fields), and EditBiographyCommand sends the edited record to the
/// data service, which uploads it.
/// </summary>
public partial class BiographyViewModel : BaseDocumentationViewModel
{
    private readonly IBiographyDataProviderService _biographyDataProviderService;

    /// <summary>
    /// Read once here; the fields and the edit button follow it.
    /// </summary>
    [ObservableProperty]
    private bool _canEditBiography;

    /// <summary>
    /// A null record from the service means no biography exists for this client (and the user
    /// may not make one).
    /// </summary>
    [ObservableProperty]
    private bool _hasBiography;

    [ObservableProperty]
    private Biography _biography;

    public BiographyViewModel(
        IBiographyDataProviderService biographyDataProviderService,
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
        _biographyDataProviderService = biographyDataProviderService;
    }

    #region Date limits

    /// <summary>
    /// Can not set a date to future: the biography's date and every death date end today.
    /// </summary>
    public DateTime MaxBirthDate => DateTime.Today;

    public DateTime MaxFatherDeathDate => DateTime.Today;

    public DateTime MaxMotherDeathDate => DateTime.Today;

    public DateTime MaxSibling1DeathDate => DateTime.Today;

    public DateTime MaxSibling2DeathDate => DateTime.Today;

    public DateTime MaxSibling3DeathDate => DateTime.Today;

    public DateTime MaxChild1DeathDate => DateTime.Today;

    public DateTime MaxChild2DeathDate => DateTime.Today;

    public DateTime MaxChild3DeathDate => DateTime.Today;

    #endregion

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        CanEditBiography = await _biographyDataProviderService.CanEditBiography();

        await Update();
    }

    private async Task Update()
    {
        var biography = await _biographyDataProviderService.GetBiographyByClientId(CurrentPatientId);
        HasBiography = biography != null;
        Biography = biography;
    }

    /// <summary>
    /// Saves the edited biography. A date in the future is set back to now, truncated to the
    /// minute, with a toast; the saved record is shown again.
    /// </summary>
    [RelayCommand]
    private async Task EditBiography()
    {
        if (!CanEditBiography || Biography == null)
        {
            return;
        }

        try
        {
            var currentDate = DateTime.Now;
            if (Biography.Date > currentDate)
            {
                Biography.Date = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, currentDate.Hour, currentDate.Minute, 0);
                await DialogService.ShowToast(AppResources.toast_featureTime);
            }

            await ShowDataSavingPopup();
            var syncResult = await DataManager.UpdateBiography(Biography, await DataManager.GetCurrentStaff());
            await HideCurrentPopup();
            await HandleSyncResult(syncResult, () => _ = Update());
        }
        catch (UnauthorizedException)
        {
            await HandleUnauthorizedException();
        }
        finally
        {
            await HideCurrentPopup();
        }
    }
}
