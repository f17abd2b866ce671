using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class WoundDocumentationPage : TallevioContentPage
{
}
