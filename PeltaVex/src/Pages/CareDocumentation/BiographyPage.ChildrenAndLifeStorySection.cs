/*
 * Builds a section of biography input controls: each child's death date and notes, then free-text
 * life-story fields. Small factory methods each create one control and bind one property by path,
 * two-way, so edits flow back to the object the controls inherit as their binding context. The
 * controls are added in a fixed order, which is the order they appear from top to bottom.
 */
using Microsoft.Maui.Controls;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Pages.Base;
using PeltaVex.Services;

namespace PeltaVex.Pages.CareDocumentation;

[XamlFilePath("Pages/CareDocumentation/BiographyPage.xaml")]
public partial class BiographyPage : TallevioContentPage
{
    public BiographyPage()
    {
        // Loads the page's markup, which the XamlFilePath attribute ties to this class.
        InitializeComponent();
    }

    /// <summary>
    /// Returns a new layout on each call. No binding sets a source, so the bindings resolve only
    /// after the layout is placed under an element that has a binding context.
    /// </summary>
    private static View CreateChildrenAndLifeStorySection()
    {
        var layout = new VerticalStackLayout();

        layout.Add(CreateDeathDatePicker(nameof(BiographyViewModel.MaxChild1DeathDate), "Biography.Child1DeathDate"));
        layout.Add(CreateEditor("Biography.Child1Notes"));

        layout.Add(CreateEntry("Biography.Child2"));
        layout.Add(CreateDeathDatePicker(nameof(BiographyViewModel.MaxChild2DeathDate), "Biography.Child2DeathDate"));
        layout.Add(CreateEditor("Biography.Child2Notes"));

        layout.Add(CreateEntry("Biography.Child3"));
        layout.Add(CreateDeathDatePicker(nameof(BiographyViewModel.MaxChild3DeathDate), "Biography.Child3DeathDate"));
        layout.Add(CreateEditor("Biography.Child3Notes"));

        layout.Add(CreateEditor("Biography.Childhood"));
        layout.Add(CreateEditor("Biography.SchoolEducation"));
        layout.Add(CreateEditor("Biography.FormativeContemporaryEvents"));
        layout.Add(CreateEditor("Biography.Marriage"));
        layout.Add(CreateEditor("Biography.HouseMovings"));
        layout.Add(CreateEditor("Biography.SpecialEvents"));
        layout.Add(CreateEditor("Biography.LivingConditions"));
        layout.Add(CreateEditor("Biography.RelatedPeople"));
        layout.Add(CreateEditor("Biography.Hobby"));
        layout.Add(CreateEditor("Biography.Diets"));
        layout.Add(CreateEditor("Biography.Miscellaneous"));
        layout.Add(CreateEditor("Biography.Notes"));

        return layout;
    }

    /// <summary>
    /// Both paths are resolved on the same context, for example "MaxChild2DeathDate" alongside
    /// "Biography.Child2DeathDate".
    /// </summary>
    private static DatePicker CreateDeathDatePicker(string maximumDatePath, string datePath)
    {
        var picker = new DatePicker();
        // The upper limit is bound before the date, so it is already in place when the date value
        // arrives.
        picker.SetBinding(DatePicker.MaximumDateProperty, new Binding(maximumDatePath, BindingMode.TwoWay));
        picker.SetBinding(DatePicker.DateProperty, new Binding(datePath, BindingMode.TwoWay));
        return picker;
    }

    private static Entry CreateEntry(string textPath)
    {
        var entry = new Entry();
        entry.SetBinding(Entry.TextProperty, new Binding(textPath, BindingMode.TwoWay));
        return entry;
    }

    private static Editor CreateEditor(string textPath)
    {
        // The editor grows taller as text is typed instead of keeping a fixed height.
        var editor = new Editor { AutoSize = EditorAutoSizeOption.TextChanges };
        editor.SetBinding(Editor.TextProperty, new Binding(textPath, BindingMode.TwoWay));
        return editor;
    }
}
