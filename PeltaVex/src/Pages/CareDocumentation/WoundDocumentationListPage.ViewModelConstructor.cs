/*
 * Builds the wound documentation list page around a view model passed in by the caller.
 */
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation;

public partial class WoundDocumentationListPage : TallevioContentPage
{
    public WoundDocumentationListPage(WoundDocumentationListViewModel viewModel)
    {
        InitializeComponent();
        // Page bindings without their own source read from this view model.
        BindingContext = viewModel;
    }
}
