/*
 * Loads the page markup, then attaches a newly created view model.
 */
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation;

public partial class VitalValuesListPage : TallevioContentPage
{
	public VitalValuesListPage()
	{
		InitializeComponent();
		// Each page instance gets its own view model, never a shared one.
		ControlBinding = new VitalValuesListViewModel();
	}
}
