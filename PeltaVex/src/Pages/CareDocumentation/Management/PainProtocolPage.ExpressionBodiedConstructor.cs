/*
 * Gives the pain protocol page a parameterless constructor that does nothing but call
 * InitializeComponent to build the page's declared layout.
 */
using PeltaVex.Core.UserControls;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Core.ViewModels.General;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management;
public partial class PainProtocolPage : TallevioContentPage
{    
    public PainProtocolPage() => InitializeComponent();
}
