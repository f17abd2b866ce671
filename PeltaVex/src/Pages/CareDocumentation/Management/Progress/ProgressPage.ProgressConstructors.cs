using Microsoft.Maui.Controls;
using PeltaVex.Core.Base;
using PeltaVex.Core.Extensions;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.Resources.Languages;
using PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;
using PeltaVex.Handler;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management.Progress;

/// <summary>
/// Represents the page for managing and displaying progress.
/// </summary>
public partial class ProgressPage : TallevioContentPage
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressPage"/> class for creating new progress.
    /// </summary>
    public ProgressPage() : base()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressPage"/> class with the specified progress.
    /// </summary>
    /// <param name="progress">The progress to be edited or viewed.</param>
    /// <param name="isSigned">Indicates whether the progress has been signed.</param>
    public ProgressPage(Core.Models.DataBase.Progress? progress, bool? isSigned, bool isNewProgress, bool isEditProgress, bool bricksContainsPicture) : base()
    {
        // This must run before SetCurrentProgress, which reads BindingContext and does nothing if
        // it is still null.
        InitializeComponent();

        // A null isSigned throws InvalidOperationException here, so callers using this constructor
        // must always pass a value.
        SetCurrentProgress(progress, isSigned!.Value, isNewProgress, isEditProgress, bricksContainsPicture);
    }

    private void SetCurrentProgress(Core.Models.DataBase.Progress? progress, bool isSigned, bool isNewProgress,
        bool isEditProgress, bool bricksContainsPicture)
    {
        // A null progress leaves the view model's existing state unchanged, including the new,
        // edit and picture flags.
        if (progress == null)
            return;

        // The direct cast throws if BindingContext is set to anything other than a
        // ProgressViewModel.
        ProgressViewModel? vm = (ProgressViewModel?)BindingContext;

        if (vm == null)
            return;

        vm.CurrentProgress = progress;

        // An unsigned progress does not reset IsSigned or IsSignatureRequired; they keep whatever
        // values the view model already holds.
        if(isSigned)
        {
            vm.IsSigned = true;
            vm.IsSignatureRequired = true;
        }

        vm.IsNewProgress = isNewProgress;
        vm.IsEditProgress = isEditProgress;
        vm.ProgressBricksContainsPicture = bricksContainsPicture;
    }
}
