/*
 * Constructs the care planning page by loading its XAML-generated layout, then adding a back
 * button labelled "Zurück" with an outlined Material icon.
 */
using PeltaVex.Core.Extensions;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Pages.Base;
using UraniumUI.Icons.MaterialIcons;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class CarePlanningPage : TallevioContentPage
{
    public CarePlanningPage()
    {
        InitializeComponent();
        // Called after InitializeComponent, so the XAML-defined content is already loaded when the
        // button is added.
        AddBackButton("Zurück", svgPath: MaterialOutlinedIcons.DescriptionSolid);
    }
}
