/*
 * Drives the medication list page's expand and edit behaviour. Tapping a medication expands only
 * that item, toggles the action buttons' visual state when needed, and clears the entry fields and
 * validation. The edit button locks editing and unlocks it only after device authentication
 * succeeds. Both handlers work through the view model taken from the page's binding context.
 */
namespace PeltaVex.Pages.CareDocumentation;

using InputKit.Shared.Validations;
using PeltaVex.Core.Enums;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Interfaces.Biometric;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Infrastructure.Services;
using PeltaVex.Pages.Base;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MedicationListPage : TallevioContentPage
{
    private readonly IBiometricService biometricService;
    private readonly IDeviceIdService deviceIdService;
    private readonly ISettingsHelperService settingsHelperService;
    private BaseMedicationListViewModel baseMedicationListViewModel;

    public MedicationListPage()
    {
        this.InitializeComponent();
        // The binding context is read after InitializeComponent, so a context assigned in XAML is
        // already in place; a context of another type makes the cast throw.
        this.baseMedicationListViewModel = (MedicationListViewModel)this.BindingContext;
        this.deviceIdService = AppServices.GetRequiredService<IDeviceIdService>();
        this.settingsHelperService = AppServices.GetRequiredService<ISettingsHelperService>();
        this.biometricService = AppServices.GetRequiredService<IBiometricService>();
    }

    private void OnResetValue(object? sender, EventArgs? e)
    {
        this.AdministrationDate.Date = null;
        this.AdministrationTime.Time = null;
        this.AdministeringEmployeeEntry.Text = string.Empty;

        // Marking every validatable object valid clears error states left from the previously
        // expanded item.
        foreach (var validatableObject in this.CurrentPage.ValidatableObjects)
        {
            validatableObject.IsValid = true;
        }
    }

    private async void OnMedicationItemTapped(object sender, Medication e)
    {
        // Each tap locks editing again, so a new selection needs fresh authentication.
        this.baseMedicationListViewModel.CanEditMedication = false;
        // Only items whose id matches the tapped one end up expanded, so at most one id is open at
        // a time.
        this.baseMedicationListViewModel.MedicationList.ToList().ForEach(c => c.IsExpanded = e.Medicationid == c.Medicationid);

        var vs = VisualStateManager.GetVisualStateGroups(ButtonsMedication);
        var group = vs
            .SelectMany(v => v.States)
            .FirstOrDefault(v => v.Name == nameof(BaseMedication.VisualStates.Invisible));

        // The state changes only on a mismatch: expanded while the buttons are Invisible, or
        // collapsed while they are not.
        if (group != null && e.IsExpanded == vs.Any(v => v.CurrentState == group))
        {
            VisualStateManager.GoToState(ButtonsMedication, e.IsExpanded ? nameof(BaseMedication.VisualStates.Visible) : nameof(BaseMedication.VisualStates.Invisible));
            this.OnResetValue(this, null);

            this.WaterRefusalSwitch.IsToggled = false;

            ValidationService.StopValidation(this.Scroll);

            if (e.IsExpanded)
            {
                ValidationService.RestartValidation();
            }
        }
    }

    private async void OnEditCommandClicked(object sender, EventArgs e)
    {
        if (this.baseMedicationListViewModel != null)
        {
            // Editing is locked before authenticating, so a failed or cancelled check leaves it
            // locked.
            this.baseMedicationListViewModel.CanEditMedication = false;

            if (await this.deviceIdService.AuthenticateAsync(nameof(MedicationListViewModel)))
            {
                this.baseMedicationListViewModel.CanEditMedication = true;
            }
        }
    }
}
