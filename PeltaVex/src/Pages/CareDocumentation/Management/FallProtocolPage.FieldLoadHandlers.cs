/*
 * Handlers for this partial page that move fall protocol values between the FallProtocolViewModel
 * and the page's controls. Each load handler enables its control only when the view model's
 * CanEdit is true, then fills it from the view model. Each completed or selection-changed handler
 * writes the control's value back. Every handler does nothing unless BindingContext is a
 * FallProtocolViewModel and the member it needs is not null.
 */
using PeltaVex.Core.Enums;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using System;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;
using PeltaVex.Pages.Base;
using PeltaVex.Pages.General;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class FallProtocolPage : TallevioContentPage
{
  #region reasonFall Conditionals
  
  private void CuschPrecautions_Completed(object sender, EventArgs e)
  {
    // Runs when editing of the precautions text finishes and copies the text into
    // PrecautionsComment, the field that ReasonFall_Loaded reads back into the same control.
    if(BindingContext is FallProtocolViewModel { CurrentFallProtocol: not null } viewModel)
    {
      viewModel.CurrentFallProtocol.PrecautionsComment = PrecausionsComment.Text;
    }
  }

  /// <summary>
  /// Although it is named for the fall reason, this handler fills the PrecausionsComment control.
  /// </summary>
  private void ReasonFall_Loaded(object sender, EventArgs e)
  {
    if(BindingContext is FallProtocolViewModel { CurrentFallProtocol: not null } viewModel)
    {
      PrecausionsComment.IsEnabled = viewModel.CanEdit;
      PrecausionsComment.Text = viewModel.CurrentFallProtocol.PrecautionsComment;
    }
  }
  #endregion
  
  #region AidList Conditionals

  private void AidList_OnLoaded(object? sender, EventArgs e)
  {
    if (BindingContext is FallProtocolViewModel { AidList: not null } viewModel)
    {
      // ItemsSource is set before SelectedItem so that the selection can match an entry in the
      // list just assigned.
      AidList.IsEnabled = viewModel.CanEdit;
      AidList.ItemsSource = viewModel.AidList;
      AidList.SelectedItem = viewModel.SelectedAid;
      // Each entry is shown by its Designation text.
      AidList.ItemDisplayBinding = new Binding(nameof(SpinnerModel.Designation));
    }
  }

  private void AidList_OnSelectedIndexChanged(object? sender, EventArgs e)
  {
    // If the picker is cleared, SelectedItem is null and the guard returns, so SelectedAid keeps
    // its previous value instead of becoming null.
    if (BindingContext is not FallProtocolViewModel viewModel ||
        sender is not Picker picker ||
        picker.SelectedItem is not SpinnerModel spinner) return;

    viewModel.SelectedAid = spinner;
  }
  #endregion

  #region Injurysite Conditionals
  private void CuschDescriptionInjury_Loaded(object? sender, EventArgs e)
  {
    // The guard checks CurrentFallProtocol rather than InjurysiteList, because this one handler
    // fills both the injury site picker and the injury comment field.
    if(BindingContext is FallProtocolViewModel { CurrentFallProtocol: not null } viewModel)
    {
      // Verletzungsstelle
      InjurysiteList.IsEnabled = viewModel.CanEdit;
      InjurysiteList.ItemsSource = viewModel.InjurysiteList;
      InjurysiteList.SelectedItem = viewModel.SelectedInjurysite;
      InjurysiteList.ItemDisplayBinding = new Binding(nameof(SpinnerModel.Designation));
      
      // Kommentar zur Verletzung
      CuschDescriptionInjury.IsEnabled = viewModel.CanEdit;
      CuschDescriptionInjury.Text = viewModel.CurrentFallProtocol.InjurysiteComment;
    }
  }

  private void CuschDescriptionInjury_OnCompleted(object? sender, EventArgs e)
  {
    if(BindingContext is FallProtocolViewModel { CurrentFallProtocol: not null } viewModel)
    {
      // The comment is written back only when editing completes, not on each keystroke.
      viewModel.CurrentFallProtocol.InjurysiteComment = CuschDescriptionInjury.Text;
    }
  }

  private void InjurysiteList_OnSelectedIndexChanged(object? sender, EventArgs e)
  {
    if (BindingContext is not FallProtocolViewModel viewModel ||
        sender is not Picker picker ||
        picker.SelectedItem is not SpinnerModel spinner) return;

    // Follows the same guard as the aid picker, so clearing the selection leaves
    // SelectedInjurysite unchanged.
    viewModel.SelectedInjurysite = spinner;
  }
  #endregion

  #region SituationAfterFall Conditionals
  private void SituationAfterFallList_OnLoaded(object? sender, EventArgs e)
  {
    if (BindingContext is FallProtocolViewModel { SituationAfterFallList: not null } viewModel)
    {
      SituationAfterFallList.IsEnabled = viewModel.CanEdit;
      SituationAfterFallList.ItemsSource = viewModel.SituationAfterFallList;
      SituationAfterFallList.SelectedItem = viewModel.SelectedSituationAfterFall;
      SituationAfterFallList.ItemDisplayBinding = new Binding(nameof(SpinnerModel.Designation));
    }
  }

  private void SituationAfterFallList_OnSelectedIndexChanged(object? sender, EventArgs e)
  {
    if (BindingContext is not FallProtocolViewModel viewModel ||
        sender is not Picker picker ||
        picker.SelectedItem is not SpinnerModel spinner) return;

    // Follows the same guard as the aid picker, so clearing the selection leaves
    // SelectedSituationAfterFall unchanged.
    viewModel.SelectedSituationAfterFall = spinner;
  }

  #endregion

  #region physischePrecaution
  private void PhysischePrecaution_Completed(object? sender, EventArgs e)
  {
    if(BindingContext is FallProtocolViewModel { CurrentFallProtocol: not null } viewModel)
    {
      // The text is stored in the protocol's Roll field, which PhysischePrecaution_Loaded reads
      // back into this control.
      viewModel.CurrentFallProtocol.Roll = PhysischePrecaution.Text;
    }
  }

  private void PhysischePrecaution_Loaded(object? sender, EventArgs e)
  {
    if(BindingContext is FallProtocolViewModel { CurrentFallProtocol: not null } viewModel)
    {
      PhysischePrecaution.IsEnabled = viewModel.CanEdit;
      PhysischePrecaution.Text = viewModel.CurrentFallProtocol.Roll;
    }
  }
  #endregion
  
  #region relativesinform conditionals
  private void RelativesInform_Loaded(object sender, EventArgs e)
  {
    if(BindingContext is FallProtocolViewModel { CurrentFallProtocol: not null } viewModel)
    {
      RelativesInform.IsEnabled = viewModel.CanEdit;
      // RelativesInform is stored as a number, and only the value 1 checks the box. For example, 0
      // or 2 both leave it unchecked.
      RelativesInform.IsChecked = viewModel.CurrentFallProtocol.RelativesInform == 1;
    }
  }
  
  #endregion
}
