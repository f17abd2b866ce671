using Microsoft.Maui.Controls;
using PeltaVex.Core.Enums;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Interface;
using PeltaVex.Interface.AppLog;
using PeltaVex.Pages.Base;
using System;

namespace PeltaVex.Pages.CareDocumentation.Management;

/// <summary>
/// Page for managing urine test data.
/// </summary>
public partial class UrineTestPage : TallevioContentPage
{
    #region Constructor

    /// <summary>
    /// Dependencies arrive through the constructor; the loading, keyboard-overlap and log services
    /// go only to the base page options, while the view model becomes this page's binding context.
    /// </summary>
    public UrineTestPage(
        UrineTestViewModel viewModel,
        IMeasuringLoadingService loadingService,
        IKeyboardOverlapService keyboardService,
        IAppLogMessageService appLogMessageService) : base(new TallevioContentPageOptions(loadingService, keyboardService, appLogMessageService))
    {
        // Must run before anything below, since SetNotesControlsRelation works against controls
        // that InitializeComponent creates.
        InitializeComponent();
        // The same instance is the XAML binding source and the base page's CurrentViewModel, so
        // both see one state.
        BindingContext = CurrentViewModel = viewModel;
        // Links each notes control to its dropdown after the view model is bound, so later
        // selection changes have a target.
        SetNotesControlsRelation();
    }

    #endregion
    
    #region UI Event Handlers
    
    /// <summary>
    /// Protein dropdown selection changed event handler
    /// </summary>
    private void ProteinDdl_OnSelectedIndexChanged(object? sender, EventArgs e)
    {
        // The sender dropdown and the protein notes key are passed together; each handler below
        // differs only in its key, which must match its own dropdown.
        NotesFilled(sender, TextControllerEnums.Urine_ProteinNotes);
    }
    
    /// <summary>
    /// Glucose dropdown selection changed event handler
    /// </summary>
    private void GlucoseDdl_OnSelectedIndexChanged(object? sender, EventArgs e)
    {
        NotesFilled(sender, TextControllerEnums.Urine_GlucoseNotes);
    }
    
    /// <summary>
    /// Ketone dropdown selection changed event handler
    /// </summary>
    private void KetoneDdl_OnSelectedIndexChanged(object? sender, EventArgs e)
    {
        NotesFilled(sender, TextControllerEnums.Urine_KetoneNotes);
    }
    
    /// <summary>
    /// Urobilinogen dropdown selection changed event handler
    /// </summary>
    private void UrobilinogenDdl_OnSelectedIndexChanged(object? sender, EventArgs e)
    {
        NotesFilled(sender, TextControllerEnums.Urine_UrobilinogenNotes);
    }
    
    /// <summary>
    /// Bilirubin dropdown selection changed event handler
    /// </summary>
    private void BilirubinDdl_OnSelectedIndexChanged(object? sender, EventArgs e)
    {
        NotesFilled(sender, TextControllerEnums.Urine_BilirubinNotes);
    }
    
    /// <summary>
    /// Blood dropdown selection changed event handler
    /// </summary>
    private void BloodDdl_OnSelectedIndexChanged(object? sender, EventArgs e)
    {
        NotesFilled(sender, TextControllerEnums.Urine_BloodNotes);
    }
    
    /// <summary>
    /// Hemoglobin dropdown selection changed event handler
    /// </summary>
    private void HemoglobinDdl_OnSelectedIndexChanged(object? sender, EventArgs e)
    {
        NotesFilled(sender, TextControllerEnums.Urine_HemoglobinNotes);
    }
    
    #endregion
}
