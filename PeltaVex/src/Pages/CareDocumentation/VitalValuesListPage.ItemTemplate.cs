/*
 * Builds, in code, the visual tree for one entry in the page's vital-values list and returns it as
 * the item template's content. Each call creates a new titled border holding up to nine label
 * rows: pulse, temperature, blood pressure, weight, blood sugar, SO2, bowel movement, pain
 * intensity and comment. Every row binds its value, and usually its visibility, to a property of
 * the item's binding context, so rows without data are hidden. A touch behavior on the border runs
 * the page view model's details command with the tapped item as its parameter.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Converters;
using PeltaVex.Pages.Base;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Controls;
using PeltaVex.Converters;
using PeltaVex.Core.Localization;

namespace PeltaVex.Pages.CareDocumentation;

public partial class VitalValuesListPage : TallevioContentPage
{
    /// <summary>
    /// Every call creates new controls, because one view instance cannot sit in several list cells.
    /// The Resources lookups use the indexer, so the converter and style keys must be present in
    /// this page's resources when the method runs.
    /// </summary>
    private object LoadDataTemplate()
    {
        var pulseValueLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Start
        };
        // A binding with no source resolves against the row's binding context, which is the item
        // the list is showing.
        pulseValueLabel.SetBinding(Label.TextProperty, new Binding(nameof(VitalValues.Pulse)));
        // The same Pulse value drives both the text and the colour; the colour comes from the page
        // resource "pulseColorConverter".
        pulseValueLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(VitalValues.Pulse), converter: (IValueConverter)Resources["pulseColorConverter"]));

        // Each row uses the same pattern: a styled title with a trailing colon, the bound value,
        // then a fixed unit label, 5 units apart.
        var pulseLayout = new HorizontalStackLayout()
        {
            Children =
            {
                new Label
                {
                    Style = (Style)Resources["ItemTitleLabelStyle"],
                    Text = $"{AppResources.vitalvalues_pulse}:"
                },
                pulseValueLabel,
                new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = $"{AppResources.addvitalvalues_pulse_unit}",
                }
            },
            Spacing = 5
        };
        // Only the pulse row passes ExcludeValue "0" to VisibilityValueConverter; the other rows
        // use the converter's default settings.
        pulseLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(VitalValues.Pulse), converter: new VisibilityValueConverter { ExcludeValue = "0" }));

        var temperatureValueLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Start
        };
        temperatureValueLabel.SetBinding(Label.TextProperty, new Binding(nameof(VitalValues.Temperature)));
        // The colour converter is cast straight to IValueConverter, so a resource of any other
        // type throws InvalidCastException here.
        temperatureValueLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(VitalValues.Temperature), converter: (IValueConverter)Resources["temperatureColorConverter"]));

        var temperatureLayout = new HorizontalStackLayout()
        {
            Children =
            {
                new Label
                {
                    Style = (Style)Resources["ItemTitleLabelStyle"],
                    Text = $"{AppResources.vitalvalues_temperature}:"
                },
                temperatureValueLabel,
                new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = $"{AppResources.addvitalvalues_temperature_unit}"
                }
            },
            Spacing = 5
        };
        // A hidden child of a stack layout takes no space, so an empty row leaves no gap in the
        // card.
        temperatureLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(VitalValues.Temperature), converter: new VisibilityValueConverter()));

        var bloodPressureValueLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Start
        };
        // StringFormat joins both readings with a slash, for example systolic 120 and diastolic 80
        // give "120/80".
        bloodPressureValueLabel.SetBinding(Label.TextProperty, new MultiBinding
        {
            StringFormat = "{0}/{1}",
            Bindings =
            {
                new Binding(nameof(VitalValues.BloodpressureSys)),
                new Binding(nameof(VitalValues.BloodpressureDia)),
            }
        });
        // The multi-value converter gets an array in binding order, systolic first and diastolic
        // second; swapping the two bindings would swap what the converter reads.
        bloodPressureValueLabel.SetBinding(Label.TextColorProperty, new MultiBinding
        {
            Bindings =
            {
                new Binding(nameof(VitalValues.BloodpressureSys)),
                new Binding(nameof(VitalValues.BloodpressureDia))
            },
            Converter = (IMultiValueConverter)Resources["bloodPressureColorConverter"]
        });

        var bloodPressureLayout = new HorizontalStackLayout()
        {
            Children =
            {
                new Label
                {
                    Style = (Style)Resources["ItemTitleLabelStyle"],
                    Text = $"{AppResources.vitalvalues_bloodpressure}:",
                },
                bloodPressureValueLabel,
                new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = $"{AppResources.addvitalvalues_bloodpressure_unit}"
                }
            },
            Spacing = 5
        };
        // Visibility depends only on the systolic value, so a diastolic change alone does not show
        // or hide this row.
        bloodPressureLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(VitalValues.BloodpressureSys), converter: new BloodPressureToBoolConverter()));

        var weightValueLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Start
        };
        // Weight is bound for text only and keeps the label's default colour.
        weightValueLabel.SetBinding(Label.TextProperty, new Binding(nameof(VitalValues.Weight)));

        var weightLayout = new HorizontalStackLayout()
        {
            Children =
            {
                new Label
                {
                    Style = (Style)Resources["ItemTitleLabelStyle"],
                    Text = $"{AppResources.vitalvalues_weight}:"
                },
                weightValueLabel,
                new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = $"{AppResources.addvitalvalues_weight_unit}"
                }
            },
            Spacing = 5
        };
        weightLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(VitalValues.Weight), converter: new VisibilityValueConverter()));

        var bloodsugarValueLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Start
        };
        bloodsugarValueLabel.SetBinding(Label.TextProperty, new Binding(nameof(VitalValues.Bloodsugar)));
        // Blood sugar follows the pulse and temperature pattern, with its own colour converter
        // resource.
        bloodsugarValueLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(VitalValues.Bloodsugar), converter: (IValueConverter)Resources["bloodsugarColorConverter"]));

        var bloodsugarLayout = new HorizontalStackLayout()
        {
            Children =
            {
                new Label
                {
                    Style = (Style)Resources["ItemTitleLabelStyle"],
                    Text = $"{AppResources.vitalvalues_bloodsugar}:"
                },
                bloodsugarValueLabel,
                new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = $"{AppResources.addvitalvalues_bloodsugar_unit}",
                }
            },
            Spacing = 5
        };
        bloodsugarLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(VitalValues.Bloodsugar), converter: new VisibilityValueConverter()));

        var oxygenValueLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Start
        };
        // This uses `as` and not a cast: a resource of the wrong type gives a null converter and
        // the raw VitalReserve1 value is shown, but a missing key still throws from the indexer.
        oxygenValueLabel.SetBinding(Label.TextProperty, new Binding(nameof(VitalValues.VitalReserve1), converter: Resources["spinnerIdToValueConverter"] as IValueConverter));

        var oxygenLayout = new HorizontalStackLayout()
        {
            Children =
            {
                new Label
                {
                    // The title and unit for this row are literal text and do not come from
                    // AppResources.
                    Style = (Style)Resources["ItemTitleLabelStyle"],
                    Text = "SO2:",
                },
                oxygenValueLabel,
                new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = "%",
                }
            },
            Spacing = 5
        };
        // Visibility is tested on the raw VitalReserve1 value, not on the text the spinner
        // converter produces.
        oxygenLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(VitalValues.VitalReserve1), converter: new VisibilityValueConverter()));

        var bowelMovementValueLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Start
        };
        // Bowel movement and pain intensity show descriptive text, so they have no unit label.
        bowelMovementValueLabel.SetBinding(Label.TextProperty, new Binding(nameof(VitalValues.BowelMovementDesignation)));

        var bowelMovementLayout = new HorizontalStackLayout()
        {
            Children =
            {
                new Label
                {
                    Style = (Style)Resources["ItemTitleLabelStyle"],
                    Text = $"{AppResources.vitalvalues_bowelmovement_list}:",
                },
                bowelMovementValueLabel
            },
            Spacing = 5
        };
        // IsStringNotNullOrEmptyConverter from the toolkit yields true only for a non-empty
        // string, so a null or empty designation hides the row.
        bowelMovementLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(VitalValues.BowelMovementDesignation),
            converter: new IsStringNotNullOrEmptyConverter()));

        var painIntensityValueLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Start
        };
        painIntensityValueLabel.SetBinding(Label.TextProperty, new Binding(nameof(VitalValues.PainIntensityDescription)));

        var painIntensityLayout = new HorizontalStackLayout()
        {
            Children =
            {
                new Label
                {
                    Style = (Style)Resources["ItemTitleLabelStyle"],
                    Text = $"{AppResources.vitalvalues_pain_intensity}:",
                },
                painIntensityValueLabel
            },
            Spacing = 5
        };
        painIntensityLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(VitalValues.PainIntensityDescription),
            converter: new IsStringNotNullOrEmptyConverter()));

        var commentValueLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Start
        };
        commentValueLabel.SetBinding(Label.TextProperty, new Binding(nameof(VitalValues.VitalReserveBem)));

        // A vertical layout puts the free-text comment under its heading, giving it the full card
        // width to wrap.
        var commentLayout = new VerticalStackLayout()
        {
            Children =
            {
                new Label
                {
                    Style = (Style)Resources["ItemTitleLabelStyle"],
                    Text = $"{AppResources.addvitalvalues_comment_low}:",
                },
                commentValueLabel
            },
            Margin = new Thickness(0),
            Spacing = 5
        };
        // The comment row follows the same rule: it is shown only when VitalReserveBem is a
        // non-empty string.
        commentLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(VitalValues.VitalReserveBem),
            converter: new IsStringNotNullOrEmptyConverter()));

        // The order of Children is the order the rows appear in the card, top to bottom.
        var vitalValuesTitledBorder = new TitledBorder
        {
            StyleId = "VitalValuesTitledBorder",
            BorderContent = new VerticalStackLayout
            {
                Children =
                {
                    pulseLayout,
                    temperatureLayout,
                    bloodPressureLayout,
                    weightLayout,
                    bloodsugarLayout,
                    oxygenLayout,
                    bowelMovementLayout,
                    painIntensityLayout,
                    commentLayout
                }
            },
            Margin = new Thickness(0, 0, 0, 5),
            Style = (Style)Resources["CareDocumentsTitledBorderStyle"]
        };
        // Initials and DateToString are string paths, not nameof, so renaming them on the model is
        // not caught at compile time and the header is left empty at runtime.
        vitalValuesTitledBorder.SetBinding(TitledBorder.SubTitleProperty, new Binding("Initials"));
        vitalValuesTitledBorder.SetBinding(TitledBorder.TitleProperty, new Binding("DateToString"));

        // While pressed the card scales to 95% over 400 ms, then goes back to full size over 300
        // ms.
        var touchBehavior = new TouchBehavior
        {
            DefaultAnimationDuration = 300,
            DefaultScale = 1,
            PressedAnimationDuration = 400,
            PressedScale = 0.95
        };
        // A behavior does not inherit its attached element's binding context, so it is bound to
        // the border's context; the "." parameter binding depends on this.
        touchBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: vitalValuesTitledBorder));
        // The command comes from the collection view's binding context, the page view model, not
        // from the item, which has no such command.
        touchBehavior.SetBinding(TouchBehavior.CommandProperty, new Binding("BindingContext.ShowVitalValuesDetailsViewCommand", source: CurrentCollectionView));
        // "." resolves to the behavior's own binding context, so the tapped VitalValues item is
        // what the details command gets.
        touchBehavior.SetBinding(TouchBehavior.CommandParameterProperty, new Binding("."));
        vitalValuesTitledBorder.Behaviors.Add(touchBehavior);

        // The border is the template root; its bindings resolve once the list assigns an item as
        // its binding context.
        return vitalValuesTitledBorder;
    }
}
