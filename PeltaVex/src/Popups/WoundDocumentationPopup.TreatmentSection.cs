/*
 * Builds the treatment part of the wound documentation popup in code: the constructor adds one
 * vertical stack of editors, pickers and entries to TreatmentLayout, each bound by path to
 * properties of the binding context it inherits.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;

using PeltaVex.Core.Models.Parameters;
using PeltaVex.Resources.Languages;

namespace PeltaVex.Popups;

public partial class WoundDocumentationPopup : Popup<WoundDocumentationPopupResult>
{
	public WoundDocumentationPopup()
    {
        // Must run first, since it creates TitleLabel and TreatmentLayout from the markup.
        InitializeComponent();

        TitleLabel.Text = AppResources.WoundDocumentation;
        TreatmentLayout.Children.Add(CreateTreatmentSection());
    }

    private static View CreateTreatmentSection()
    {
        // Controls appear in the order the calls below add them.
        var layout = new VerticalStackLayout();

        var originComment = new Editor();
        originComment.SetBinding(Editor.TextProperty, new Binding("CurrentWoundDocumentation.OriginComment", BindingMode.TwoWay));
        layout.Children.Add(originComment);

        // Each selection adds two rows, so the seven selections and two text calls put sixteen
        // controls under the editor.
        AddSelection(layout, "WoundCleaningList", "CurrentWoundDocumentation.WoundCleaning");
        AddText(layout, "CurrentWoundDocumentation.Ext3");
        AddText(layout, "CurrentWoundDocumentation.EdgeProtection");
        AddSelection(layout, "WoundMoisteningList", "CurrentWoundDocumentation.WoundMoistening");
        AddSelection(layout, "WoundFillerList", "CurrentWoundDocumentation.WoundFiller");
        AddSelection(layout, "WoundAreaList", "CurrentWoundDocumentation.WoundArea");
        AddSelection(layout, "WoundDressingList", "CurrentWoundDocumentation.WoundDressing");
        AddSelection(layout, "SkinProtectionList", "CurrentWoundDocumentation.SkinProtection");
        AddSelection(layout, "BandageList", "CurrentWoundDocumentation.Bandage");

        return layout;
    }

    /// <summary>
    /// Adds a picker filled from the list at listPath, then an entry bound to valuePath directly
    /// below it.
    /// </summary>
    private static void AddSelection(Layout layout, string listPath, string valuePath)
    {
        var picker = new Picker();
        picker.SetBinding(Picker.ItemsSourceProperty, new Binding(listPath, BindingMode.TwoWay));
        layout.Children.Add(picker);

        AddText(layout, valuePath);
    }

    private static void AddText(Layout layout, string valuePath)
    {
        var entry = new Entry();
        // Two-way, so typed text writes back to the property at valuePath.
        entry.SetBinding(Entry.TextProperty, new Binding(valuePath, BindingMode.TwoWay));
        layout.Children.Add(entry);
    }
}
