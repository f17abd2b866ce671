using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using PeltaVex.Converters;
using PeltaVex.Core.Models.Parameters;

namespace PeltaVex.Popups;

public partial class WoundDocumentationPopup : Popup<WoundDocumentationPopupResult>
{
	/// <summary>
	/// Every binding here is a string path resolved at runtime against the inherited
	/// BindingContext, so a renamed view-model property fails silently and leaves the control
	/// empty.
	/// </summary>
	private View CreateDocumentationForm()
	{
		var clientNameLabel = new Label();
		clientNameLabel.SetBinding(Label.TextProperty, "CurrentClient.Fullname");

		var clientIdLabel = new Label();
		clientIdLabel.SetBinding(Label.TextProperty, "CurrentClient.IdString");

		var addDocumentButton = new Button();
		addDocumentButton.SetBinding(Button.CommandProperty, "AddDocumentCommand");

		var startDatePicker = new DatePicker();
		startDatePicker.SetBinding(DatePicker.DateProperty, "SelectedStartDate");
		// The date picker clamps its Date into the Minimum/Maximum range, and Date binds two-way
		// by default, so a clamped value is written back to SelectedStartDate.
		startDatePicker.SetBinding(DatePicker.MaximumDateProperty, "MaxSelectedDate");
		startDatePicker.SetBinding(DatePicker.MinimumDateProperty, "MinSelectedDate");

		var startTimePicker = new TimePicker();
		startTimePicker.SetBinding(TimePicker.TimeProperty, "SelectedStartTime");

		// Items must expose Designation. SelectedOrigin must be an instance from OriginList, or
		// nothing shows as selected.
		var originPicker = new Picker { ItemDisplayBinding = new Binding("Designation") };
		originPicker.SetBinding(Picker.ItemsSourceProperty, "OriginList");
		originPicker.SetBinding(Picker.SelectedItemProperty, "SelectedOrigin");

		var localisationPicker = new Picker { ItemDisplayBinding = new Binding("Designation") };
		localisationPicker.SetBinding(Picker.ItemsSourceProperty, "LocalisationList");
		localisationPicker.SetBinding(Picker.SelectedItemProperty, "SelectedLocalisation");

		var woundTypePicker = new Picker();
		// WoundType is stored as an index into WoundArtList, so its meaning depends on that list's
		// order, and -1 means no selection. The list is bound first: an index bound while the picker
		// has no items is clamped to -1, and the two-way binding would write that back.
		woundTypePicker.SetBinding(Picker.ItemsSourceProperty, "WoundArtList");
		woundTypePicker.SetBinding(Picker.SelectedIndexProperty, "CurrentWoundDocumentation.WoundType");

		var woundArtEntry = new Entry();
		woundArtEntry.SetBinding(Entry.TextProperty, "CurrentWoundDocumentation.WoundArt");

		var recurrenceEntry = new Entry();
		recurrenceEntry.SetBinding(Entry.TextProperty, "CurrentWoundDocumentation.Recurrence");

		var durationEntry = new Entry();
		durationEntry.SetBinding(Entry.TextProperty, "CurrentWoundDocumentation.Duration");

		// The stadium is stored by its designation, as on the wound documentation page.
		var stadiumPicker = new Picker();
		stadiumPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("StadiumList", converter: new SpinnerDesignationsConverter()));
		stadiumPicker.SetBinding(Picker.SelectedItemProperty, "CurrentWoundDocumentation.WoundStadium");

		var woundStadiumEntry = new Entry();
		woundStadiumEntry.SetBinding(Entry.TextProperty, "CurrentWoundDocumentation.WoundStadium");

		// The order of the children is the top-to-bottom order on screen.
		return new VerticalStackLayout
		{
			Children =
			{
				clientNameLabel,
				clientIdLabel,
				addDocumentButton,
				startDatePicker,
				startTimePicker,
				originPicker,
				localisationPicker,
				woundTypePicker,
				woundArtEntry,
				recurrenceEntry,
				durationEntry,
				stadiumPicker,
				woundStadiumEntry
			}
		};
	}
}
