/*
 * Wires the reason-for-fall controls of the fall protocol page to properties of the page's binding
 * context, using string paths that are resolved at runtime. The fall cause, injury type, footwear
 * and precautions sections follow the same three-step pattern. A spinner receives the option list,
 * a second spinner shows and writes back the chosen item, and an entry edits the matching comment
 * on CurrentFallProtocol. Most of these controls also take their enabled state from CanEdit, so
 * the context decides whether the section is editable.
 */
using PeltaVex.Core.Database;
using PeltaVex.Core.Models.Base;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.Models.UiModels;
using PeltaVex.Core.Services;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class FallProtocolPage
{
   /// <summary>
   /// Only creates bindings and reads no data itself, so the values appear only once the page's
   /// binding context exposes the named properties. Each control is null-checked and skipped on its
   /// own, so a layout that lacks one of them still binds the rest.
   /// </summary>
   private void SetControlValue(CareDocumentationGroup careDocumentationGroup)
   {
      #region Reasonforfall
      
      // Reused for every section, but each assignment builds a new Binding, so no two controls
      // share one binding instance.
      Binding binding;
      
      //----------------------------------------------------------------------------------------
      #region FallcauseList

      //----------------------------------------------------------------------------------------
      
      if(this.FallcauseList != null)
      {
         // Supplies the options through ModelsProperty only; the selection is bound separately on
         // SelectedFallcause.
         this.FallcauseList.SetBinding(SpinnerView.ModelsProperty, "FallcauseList");
      }

      #endregion FallcauseList
      
      
      //----------------------------------------------------------------------------------------
      #region SelectedFallcause
      //----------------------------------------------------------------------------------------
      if(this.SelectedFallcause != null)
      {
         // Each option is shown by its Designation property, so the items in FallcauseList are
         // expected to have one.
         this.SelectedFallcause.ItemDisplayBinding = new Binding("Designation");
         // TwoWay so a choice made in the spinner is written back to SelectedFallcause on the
         // context, not only read from it.
         binding = new Binding("SelectedFallcause", mode: BindingMode.TwoWay);
         this.SelectedFallcause.SetBinding(SpinnerView.SelectedItemProperty, binding);
         // Selection is locked whenever CanEdit on the context is false.
         this.SelectedFallcause.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
      }

      #endregion SelectedFallcause
      
      
      //----------------------------------------------------------------------------------------
      #region FallcauseComment
      //----------------------------------------------------------------------------------------
      if(this.FallcauseComment != null)
      {
         // The dotted path follows CurrentFallProtocol to its FallcauseComment, so the text edits
         // the current protocol object directly rather than a copy held by the page.
         binding = new Binding("CurrentFallProtocol.FallcauseComment", mode: BindingMode.TwoWay);
         this.FallcauseComment.SetBinding(Entry.TextProperty, binding);
         this.FallcauseComment.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
      }

      #endregion FallcauseComment
      
      
      //----------------------------------------------------------------------------------------
      #region InjurytypeList
      //----------------------------------------------------------------------------------------
      
      if(this.InjurytypeList != null)
      {
         // Same list pattern as the fall cause section, fed from InjurytypeList.
         this.InjurytypeList.SetBinding(SpinnerView.ModelsProperty, "InjurytypeList");
      }

      #endregion InjurytypeList
      
      
      //----------------------------------------------------------------------------------------
      #region SelectedInjurytype
      //----------------------------------------------------------------------------------------
      if(this.SelectedInjurytype != null)
      {
         // Items are displayed by Designation, as in the other selection spinners of this method.
         this.SelectedInjurytype.ItemDisplayBinding = new Binding("Designation");
         binding = new Binding("SelectedInjurytype", mode: BindingMode.TwoWay);
         this.SelectedInjurytype.SetBinding(SpinnerView.SelectedItemProperty, binding);
         this.SelectedInjurytype.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
      }

      #endregion SelectedInjurytype
      
      
      //----------------------------------------------------------------------------------------
      #region InjurytypeComment
      //----------------------------------------------------------------------------------------
      if(this.InjurytypeComment != null)
      {
         // Writes the typed text into the InjurytypeComment of whatever object CurrentFallProtocol
         // holds when the edit happens.
         binding = new Binding("CurrentFallProtocol.InjurytypeComment", mode: BindingMode.TwoWay);
         this.InjurytypeComment.SetBinding(Entry.TextProperty, binding);
         this.InjurytypeComment.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
      }

      #endregion InjurytypeComment
      
      
      //----------------------------------------------------------------------------------------
      #region FootwearList
      //----------------------------------------------------------------------------------------
      
      if(this.FootwearList != null)
      {
         // Options for the footwear spinner come from FootwearList on the context.
         this.FootwearList.SetBinding(SpinnerView.ModelsProperty, "FootwearList");
      }

      #endregion FootwearList
      
      
      //----------------------------------------------------------------------------------------
      #region SelectedFootwear
      //----------------------------------------------------------------------------------------
      if(this.SelectedFootwear != null)
      {
         // Same display and TwoWay selection pattern as the fall cause spinner, backed by
         // SelectedFootwear, and enabled by CanEdit.
         this.SelectedFootwear.ItemDisplayBinding = new Binding("Designation");
         binding = new Binding("SelectedFootwear", mode: BindingMode.TwoWay);
         this.SelectedFootwear.SetBinding(SpinnerView.SelectedItemProperty, binding);
         this.SelectedFootwear.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
      }

      #endregion SelectedFootwear
      
      
      //----------------------------------------------------------------------------------------
      #region FootwearComment
      //----------------------------------------------------------------------------------------
      if(this.FootwearComment != null)
      {
         // Edits FootwearComment on CurrentFallProtocol in both directions.
         binding = new Binding("CurrentFallProtocol.FootwearComment", mode: BindingMode.TwoWay);
         this.FootwearComment.SetBinding(Entry.TextProperty, binding);
         this.FootwearComment.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
      }

      #endregion FootwearComment
      
      
      //----------------------------------------------------------------------------------------
      #region PrecautionsList
      //----------------------------------------------------------------------------------------
      
      if(this.PrecautionsList != null)
      {
         // Options for the precautions spinner come from PrecautionsList on the context.
         this.PrecautionsList.SetBinding(SpinnerView.ModelsProperty, "PrecautionsList");
      }

      #endregion PrecautionsList
      
      
      //----------------------------------------------------------------------------------------
      #region SelectedPrecautions
      //----------------------------------------------------------------------------------------
      if(this.SelectedPrecautions != null)
      {
         // Follows the selection pattern of the other spinners, storing the choice in
         // SelectedPrecautions and enabling the control through CanEdit.
         this.SelectedPrecautions.ItemDisplayBinding = new Binding("Designation");
         binding = new Binding("SelectedPrecautions", mode: BindingMode.TwoWay);
         this.SelectedPrecautions.SetBinding(SpinnerView.SelectedItemProperty, binding);
         this.SelectedPrecautions.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
      }

      #endregion SelectedPrecautions
      
      
      //----------------------------------------------------------------------------------------
      #region PrecautionsComment
      //----------------------------------------------------------------------------------------
      if(this.PrecautionsComment != null)
      {
         // Binds only the text in both directions; unlike the other comment entries, this entry
         // gets no IsEnabled binding here.
         binding = new Binding("CurrentFallProtocol.PrecautionsComment", mode: BindingMode.TwoWay);
         this.PrecautionsComment.SetBinding(Entry.TextProperty, binding);
      }

      #endregion PrecautionsComment

      #endregion Reasonforfall
   }
}
