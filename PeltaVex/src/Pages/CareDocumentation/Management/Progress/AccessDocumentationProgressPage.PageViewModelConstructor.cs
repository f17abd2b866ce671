/*
 * Builds the progress page from an injected view model and makes it the page's binding context.
 */
using PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management.Progress;

public partial class AccessDocumentationProgressPage : TallevioContentPage
{
	public AccessDocumentationProgressPage(AccessDocumentationProgressPageViewModel viewModel)
	{
		InitializeComponent();
		// Set after InitializeComponent, so the page's components exist when bound.
		BindingContext = viewModel;
	}
}
