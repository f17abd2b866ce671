/*
 * Builds the page's XAML-defined layout and binds it to the supplied FallProtocolViewModel, so the
 * page's bindings read from that view model.
 */
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class FallProtocolPage : TallevioContentPage
{
    public FallProtocolPage(FallProtocolViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
