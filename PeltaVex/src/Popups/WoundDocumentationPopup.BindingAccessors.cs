/*
 * Provides static accessors that let the popup's bindings read and write values on a
 * ModalWoundDocumentationViewModel, on its nested CurrentWoundDocumentation and CurrentProgress
 * objects, and on single SpinnerModel items. Most bound values have a getter that returns a
 * (value, Has) tuple, a setter that writes only when every object on the path exists, and
 * accessors that return the objects along that path. When any link in the path is null, a getter
 * returns default, so the binding sees Has as false and can tell a missing source apart from a
 * real null value. None of these methods keeps state; each works only on the instance passed in.
 */
using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.Models.Parameters;
using PeltaVex.Core.ViewModels.CareDocumentation.Management.WoundDocumentationPages;
namespace PeltaVex.Popups;

public partial class WoundDocumentationPopup : Popup<WoundDocumentationPopupResult>
{
	/// <summary>
	/// Writes the bandage text onto the current document. When the view model or its
	/// CurrentWoundDocumentation is null, the value is dropped without error, so a write that
	/// arrives before a document is set changes nothing.
	/// </summary>
	private static void UpdateCurrentWoundDocumentationBandageFromViewModel(ModalWoundDocumentationViewModel? vm, string value)
	{
		if (vm?.CurrentWoundDocumentation is { } doc)
		{
			doc.Bandage = value;
		}
	}
	/// <summary>
	/// Returns the view model itself, typed as object, as the source for the bandage entry; a null
	/// view model passes through as null.
	/// </summary>
	private static object? BandageEntry_BindingContextAccessor(ModalWoundDocumentationViewModel? vm) => vm;
	/// <summary>
	/// Dereferences vm with the null-forgiving operator, so callers must pass a non-null view model
	/// or get a NullReferenceException. A null document is simply returned as null.
	/// </summary>
	private static object? BandageEntry_CurrentWoundDocumentationContextAccessor(ModalWoundDocumentationViewModel? vm) => vm!.CurrentWoundDocumentation;
	/// <summary>
	/// Has is true only when both the view model and its document exist. Otherwise default yields
	/// (null, false), which differs from (null, true) for a loaded document whose interval is
	/// unset.
	/// </summary>
	private static (string? BandageChangeInterval, bool Has) BandageAppBackgroundChangeIntervalPicker_CurrentWoundDocumentation_BandageChangeIntervalGetter(ModalWoundDocumentationViewModel? vm) => vm?.CurrentWoundDocumentation is { } doc ? (doc.BandageChangeInterval, true) : default;
	/// <summary>
	/// Uses the same document guard as the bandage writer, so a missing document silently ignores
	/// the picker's value.
	/// </summary>
	private static void UpdateCurrentWoundDocumentationBandageChangeIntervalFromViewModel(ModalWoundDocumentationViewModel? vm, string value)
	{
		if (vm?.CurrentWoundDocumentation is { } doc)
		{
			doc.BandageChangeInterval = value;
		}
	}
	private static object? BandageAppBackgroundChangeIntervalPicker_BindingContextAccessor(ModalWoundDocumentationViewModel? vm) => vm;
	private static object? BandageAppBackgroundChangeIntervalPicker_CurrentWoundDocumentationContextAccessor(ModalWoundDocumentationViewModel? vm) => vm!.CurrentWoundDocumentation;
	/// <summary>
	/// The list sits directly on the view model, so only vm is checked. A view model whose
	/// VacuumList is null still reports (null, true).
	/// </summary>
	private static (ObservableCollection<SpinnerModel>? VacuumList, bool Has) VacuumPicker_VacuumListGetter(ModalWoundDocumentationViewModel? vm) => vm != null ? (vm.VacuumList, true) : default;
	/// <summary>
	/// Replaces the VacuumList reference as a whole; a null view model makes the call a no-op.
	/// </summary>
	private static void VacuumPicker_SetVacuumList(ModalWoundDocumentationViewModel? vm, ObservableCollection<SpinnerModel>? value)
	{
		if (vm != null)
		{
			vm.VacuumList = value;
		}
	}
	private static object? VacuumPicker_BindingContextAccessor(ModalWoundDocumentationViewModel? vm) => vm;
	/// <summary>
	/// Reads the chosen vacuum text from the current document and returns (null, false) when either
	/// the view model or the document is missing.
	/// </summary>
	private static (string? Vacuum, bool Has) VacuumPicker_CurrentWoundDocumentation_VacuumGetter(ModalWoundDocumentationViewModel? vm) => vm?.CurrentWoundDocumentation is { } doc ? (doc.Vacuum, true) : default;
	private static void UpdateCurrentWoundDocumentationVacuumFromViewModel(ModalWoundDocumentationViewModel? vm, string value)
	{
		if (vm?.CurrentWoundDocumentation is { } doc)
		{
			doc.Vacuum = value;
		}
	}
	/// <summary>
	/// Returns the same object as VacuumPicker_BindingContextAccessor.
	/// </summary>
	private static object? VacuumPicker_BindingContextAccessor2(ModalWoundDocumentationViewModel? vm) => vm;
	private static object? VacuumPicker_CurrentWoundDocumentationContextAccessor(ModalWoundDocumentationViewModel? vm) => vm!.CurrentWoundDocumentation;
	/// <summary>
	/// Checks only vm, as for the vacuum list, so a null collection on a live view model comes back
	/// with Has set to true.
	/// </summary>
	private static (ObservableCollection<SpinnerModel>? NutritionalCounselingList, bool Has) WoundNutritionalPicker_Nutritional_Counseling_NutritionalCounselingListGetter(ModalWoundDocumentationViewModel? vm) => vm != null ? (vm.NutritionalCounselingList, true) : default;
	private static void WoundNutritionalPicker_Nutritional_Counseling_SetNutritionalCounselingList(ModalWoundDocumentationViewModel? vm, ObservableCollection<SpinnerModel>? value)
	{
		if (vm != null)
		{
			vm.NutritionalCounselingList = value;
		}
	}
	private static object? WoundNutritionalPicker_Nutritional_Counseling_BindingContextAccessor(ModalWoundDocumentationViewModel? vm) => vm;
	/// <summary>
	/// Reads the nutritional counselling text through the document path, with the same two-level
	/// null check as the other document getters.
	/// </summary>
	private static (string? NutritionalCounseling, bool Has) WoundNutritionalPicker_Nutritional_Counseling_CurrentWoundDocumentation_NutritionalCounselingGetter(ModalWoundDocumentationViewModel? vm) => vm?.CurrentWoundDocumentation is { } doc ? (doc.NutritionalCounseling, true) : default;
	private static void UpdateCurrentWoundDocumentationNutritionalCounselingFromViewModel(ModalWoundDocumentationViewModel? vm, string value)
	{
		if (vm?.CurrentWoundDocumentation is { } doc)
		{
			doc.NutritionalCounseling = value;
		}
	}
	private static object? WoundNutritionalPicker_Nutritional_Counseling_BindingContextAccessor2(ModalWoundDocumentationViewModel? vm) => vm;
	private static object? WoundNutritionalPicker_Nutritional_Counseling_CurrentWoundDocumentationContextAccessor(ModalWoundDocumentationViewModel? vm) => vm!.CurrentWoundDocumentation;
	/// <summary>
	/// Exposes the classification options held on the view model, with Has set to false only for a
	/// null view model.
	/// </summary>
	private static (ObservableCollection<SpinnerModel>? ClassificationList, bool Has) WoundClassificationPicker_Classification_ClassificationListGetter(ModalWoundDocumentationViewModel? vm) => vm != null ? (vm.ClassificationList, true) : default;
	private static void WoundClassificationPicker_Classification_SetClassificationList(ModalWoundDocumentationViewModel? vm, ObservableCollection<SpinnerModel>? value)
	{
		if (vm != null)
		{
			vm.ClassificationList = value;
		}
	}
	private static object? WoundClassificationPicker_Classification_BindingContextAccessor(ModalWoundDocumentationViewModel? vm) => vm;
	/// <summary>
	/// Two-level check: a missing view model or a missing document both give (null, false).
	/// </summary>
	private static (string? WoundClassification, bool Has) WoundClassificationPicker_Classification_CurrentWoundDocumentation_WoundClassificationGetter(ModalWoundDocumentationViewModel? vm) => vm?.CurrentWoundDocumentation is { } doc ? (doc.WoundClassification, true) : default;
	private static void UpdateCurrentWoundDocumentationWoundClassificationFromViewModel(ModalWoundDocumentationViewModel? vm, string value)
	{
		if (vm?.CurrentWoundDocumentation is { } doc)
		{
			doc.WoundClassification = value;
		}
	}
	private static object? WoundClassificationPicker_Classification_BindingContextAccessor2(ModalWoundDocumentationViewModel? vm) => vm;
	private static object? WoundClassificationPicker_Classification_CurrentWoundDocumentationContextAccessor(ModalWoundDocumentationViewModel? vm) => vm!.CurrentWoundDocumentation;
	/// <summary>
	/// Reads the free-text Others field of the current document, following the same pattern as the
	/// bandage entry.
	/// </summary>
	private static (string? Others, bool Has) OthersEntry_CurrentWoundDocumentation_OthersGetter(ModalWoundDocumentationViewModel? vm) => vm?.CurrentWoundDocumentation is { } doc ? (doc.Others, true) : default;
	private static void UpdateCurrentWoundDocumentationOthersFromViewModel(ModalWoundDocumentationViewModel? vm, string value)
	{
		if (vm?.CurrentWoundDocumentation is { } doc)
		{
			doc.Others = value;
		}
	}
	private static object? OthersEntry_BindingContextAccessor(ModalWoundDocumentationViewModel? vm) => vm;
	private static object? OthersEntry_CurrentWoundDocumentationContextAccessor(ModalWoundDocumentationViewModel? vm) => vm!.CurrentWoundDocumentation;
	/// <summary>
	/// Works on a single SpinnerModel list item rather than on the view model; a null item gives
	/// (null, false).
	/// </summary>
	private static (string? Designation, bool Has) PatientVAC_item_DesignationGetter(SpinnerModel? obj) => obj is { } item ? (item.Designation, true) : default;
	/// <summary>
	/// Writes the item's Designation in place and ignores a null item.
	/// </summary>
	private static void PatientVAC_SetItemDesignation(SpinnerModel? obj, string? value)
	{
		if (obj != null)
		{
			obj.Designation = value;
		}
	}
	private static object? PatientVAC_item_DataContextAccessor(SpinnerModel? obj) => obj;
	/// <summary>
	/// Exposes the healed-status option list, checking only the view model for null.
	/// </summary>
	private static (ObservableCollection<SpinnerModel>? HealedStatusList, bool Has) HealedStatusPicker_HealedStatusListGetter(ModalWoundDocumentationViewModel? vm) => vm != null ? (vm.HealedStatusList, true) : default;
	private static void HealedStatusPicker_SetHealedStatusList(ModalWoundDocumentationViewModel? vm, ObservableCollection<SpinnerModel>? value)
	{
		if (vm != null)
		{
			vm.HealedStatusList = value;
		}
	}
	private static object? HealedStatusPicker_BindingContextAccessor(ModalWoundDocumentationViewModel? vm) => vm;
	/// <summary>
	/// Reads the selected SpinnerModel object itself, not a position. Has is true whenever the view
	/// model exists, even when nothing is selected and the value is null.
	/// </summary>
	private static (SpinnerModel? SelectedHealedStatus, bool Has) HealedStatusPicker_SetSelectedIndex_SelectedHealedStatusGetter(ModalWoundDocumentationViewModel? vm) => vm != null ? (vm.SelectedHealedStatus, true) : default;
	/// <summary>
	/// Assigns the whole selected SpinnerModel reference, and null is accepted as a value when the
	/// view model exists.
	/// </summary>
	private static void HealedStatusPicker_SetSelectedIndex_SetSelectedHealedStatus(ModalWoundDocumentationViewModel? vm, SpinnerModel? value)
	{
		if (vm != null)
		{
			vm.SelectedHealedStatus = value;
		}
	}
	private static object? HealedStatusPicker_BindingContextAccessor2(ModalWoundDocumentationViewModel? vm) => vm;
	/// <summary>
	/// HealingDate is a nullable DateTime, so (null, true) means an existing view model with no
	/// date set, while (null, false) means no view model.
	/// </summary>
	private static (DateTime? HealingDate, bool Has) ModalHealingDatePicker_HealingDateGetter(ModalWoundDocumentationViewModel? vm) => vm != null ? (vm.HealingDate, true) : default;
	private static void ModalHealingDatePicker_SetHealingDate(ModalWoundDocumentationViewModel? vm, DateTime? value)
	{
		if (vm != null)
		{
			vm.HealingDate = value;
		}
	}
	private static object? ModalHealingDatePicker_BindingContextAccessor(ModalWoundDocumentationViewModel? vm) => vm;
	/// <summary>
	/// MaxHealedSelectedDate is a non-nullable DateTime, so for a missing view model default gives
	/// (DateTime.MinValue, false). Has must be checked, because MinValue alone looks like a real
	/// date.
	/// </summary>
	private static (DateTime MaxHealedSelectedDate, bool Has) ModalHealingDatePicker_MaxHealedSelectedDateGetter(ModalWoundDocumentationViewModel? vm) => vm != null ? (vm.MaxHealedSelectedDate, true) : default;
	private static void ModalHealingDatePicker_SetMaxHealedSelectedDate(ModalWoundDocumentationViewModel? vm, DateTime value)
	{
		if (vm != null)
		{
			vm.MaxHealedSelectedDate = value;
		}
	}
	private static object? ModalHealingDatePicker_BindingContextAccessor2(ModalWoundDocumentationViewModel? vm) => vm;
	/// <summary>
	/// Returns the nullable HealingTime and uses the same Has rule as the healing date.
	/// </summary>
	private static (TimeSpan? HealingTime, bool Has) WoundHealTimePicker_Healed_Time_HealingTimeGetter(ModalWoundDocumentationViewModel? vm) => vm != null ? (vm.HealingTime, true) : default;
	private static void WoundHealTimePicker_Healed_Time_HealingTimeSetter(ModalWoundDocumentationViewModel? vm, TimeSpan? value)
	{
		if (vm != null)
		{
			vm.HealingTime = value;
		}
	}
	private static object? WoundHealTimePicker_Healed_Time_BindingContextAccessor(ModalWoundDocumentationViewModel? vm) => vm;
	/// <summary>
	/// The command is only read here, because no writer for ShowAttachmentsCommand is defined next
	/// to this getter.
	/// </summary>
	private static (IAsyncRelayCommand? ShowAttachmentsCommand, bool Has) BindableStackImage_addImage_Command_ShowAttachmentsCommandGetter(ModalWoundDocumentationViewModel? vm) => vm != null ? (vm.ShowAttachmentsCommand, true) : default;
	private static object? BindableStackImage_addImage_Command_BindingContextAccessor(ModalWoundDocumentationViewModel? vm) => vm;
	/// <summary>
	/// ImageCount is an int on CurrentProgress. If the view model or CurrentProgress is null,
	/// default gives (0, false), so 0 with Has set to true means a real count of zero.
	/// </summary>
	private static (int ImageCount, bool Has) BindableStackImage_addImage_CurrentProgressGetter(ModalWoundDocumentationViewModel? vm) => vm?.CurrentProgress is { } progress ? (progress.ImageCount, true) : default;
	/// <summary>
	/// Writes the count only when CurrentProgress exists; otherwise the value is discarded.
	/// </summary>
	private static void BindableStackImage_addImage_SetImageCount(ModalWoundDocumentationViewModel? vm, int value)
	{
		if (vm?.CurrentProgress is { } progress)
		{
			progress.ImageCount = value;
		}
	}
	private static object? BindableStackImage_addImage_BindingContextAccessor(ModalWoundDocumentationViewModel? vm) => vm;
	/// <summary>
	/// Uses the null-forgiving operator like the document accessors, so a null view model throws
	/// here, while a null CurrentProgress is returned as null.
	/// </summary>
	private static object? BindableStackImage_addImage_CurrentProgressAccessor(ModalWoundDocumentationViewModel? vm) => vm!.CurrentProgress;
	/// <summary>
	/// Performs the same read as BindableStackImage_addImage_CurrentProgressGetter, through a
	/// separately named accessor.
	/// </summary>
	private static (int ImageCount, bool Has) BindableStackImage_addImage_Command_ShowAttachmentsCommand_CurrentProgressGetter(ModalWoundDocumentationViewModel? vm) => vm?.CurrentProgress is { } progress ? (progress.ImageCount, true) : default;
	/// <summary>
	/// Shares its logic with BindableStackImage_addImage_SetImageCount, so both paths update the
	/// same CurrentProgress.ImageCount.
	/// </summary>
	private static void BindableStackImage_addImage_Command_ShowAttachmentsCommand_SetImageCount(ModalWoundDocumentationViewModel? vm, int value)
	{
		if (vm?.CurrentProgress is { } progress)
		{
			progress.ImageCount = value;
		}
	}
	private static object? BindableStackImage_addImage_Command_ShowAttachmentsCommand_BindingContextAccessor(ModalWoundDocumentationViewModel? vm) => vm;
	/// <summary>
	/// Requires a non-null view model, as the other CurrentProgress accessor does.
	/// </summary>
	private static object? BindableStackImage_addImage_Command_ShowAttachmentsCommand_CurrentProgressAccessor(ModalWoundDocumentationViewModel? vm) => vm!.CurrentProgress;
}
