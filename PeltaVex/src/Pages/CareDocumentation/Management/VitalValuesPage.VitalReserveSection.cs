/*
 * Builds the vital reserve part of the vital values page in code: four pickers and a remark
 * editor, stacked vertically and bound by property name to the page's view model. The bindings
 * have no source of their own, so they resolve against the inherited binding context.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using PeltaVex.Pages.Base;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Core.Models.DataBase;
using Microsoft.Maui.Controls.Shapes;

namespace PeltaVex.Pages.CareDocumentation.Management;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class VitalValuesPage : TallevioContentPage
{
	/// <summary>
	/// Returns a new layout on each call, so each caller gets its own set of controls and bindings.
	/// </summary>
	private View CreateVitalReserveSection()
	{
		// Each list item is shown by its Designation text rather than by its ToString result.
		var bowelMovementPicker = new Picker
		{
			ItemDisplayBinding = new Binding(nameof(SpinnerModel.Designation))
		};
		// Only this picker and the next one are switched off when CanEdit is false.
		bowelMovementPicker.SetBinding(VisualElement.IsEnabledProperty, nameof(VitalValuesViewModel.CanEdit));
		bowelMovementPicker.SetBinding(Picker.ItemsSourceProperty, nameof(VitalValuesViewModel.BowelMovementList));
		// Two-way mode writes the user's choice back to SelectedBowelMovement, and it also shows
		// the view model's value.
		bowelMovementPicker.SetBinding(Picker.SelectedItemProperty, nameof(VitalValuesViewModel.SelectedBowelMovement), BindingMode.TwoWay);

		var vitalReserve1Picker = new Picker
		{
			ItemDisplayBinding = new Binding(nameof(SpinnerModel.Designation))
		};
		vitalReserve1Picker.SetBinding(VisualElement.IsEnabledProperty, nameof(VitalValuesViewModel.CanEdit));
		vitalReserve1Picker.SetBinding(Picker.ItemsSourceProperty, nameof(VitalValuesViewModel.VitalReserve1List));
		vitalReserve1Picker.SetBinding(Picker.SelectedItemProperty, nameof(VitalValuesViewModel.SelectedVitalReserve1), BindingMode.TwoWay);

		var vitalReserve2Picker = new Picker
		{
			ItemDisplayBinding = new Binding(nameof(SpinnerModel.Designation))
		};
		vitalReserve2Picker.SetBinding(Picker.ItemsSourceProperty, nameof(VitalValuesViewModel.VitalReserve2List));
		vitalReserve2Picker.SetBinding(Picker.SelectedItemProperty, nameof(VitalValuesViewModel.SelectedVitalReserve2), BindingMode.TwoWay);

		var vitalReserve3Picker = new Picker
		{
			ItemDisplayBinding = new Binding(nameof(SpinnerModel.Designation))
		};
		vitalReserve3Picker.SetBinding(Picker.ItemsSourceProperty, nameof(VitalValuesViewModel.VitalReserve3List));
		vitalReserve3Picker.SetBinding(Picker.SelectedItemProperty, nameof(VitalValuesViewModel.SelectedVitalReserve3), BindingMode.TwoWay);

		var vitalReserveRemarkEditor = new Editor();
		// The dotted path goes through CurrentVitalValues to reach the remark text, and edits are
		// written into that nested object.
		vitalReserveRemarkEditor.SetBinding(Editor.TextProperty, $"{nameof(VitalValuesViewModel.CurrentVitalValues)}.{nameof(VitalValues.VitalReserveBem)}", BindingMode.TwoWay);

		// The children are shown top to bottom in the order they are listed here.
		return new VerticalStackLayout
		{
			Children =
			{
				bowelMovementPicker,
				vitalReserve1Picker,
				vitalReserve2Picker,
				vitalReserve3Picker,
				vitalReserveRemarkEditor
			}
		};
	}
}
