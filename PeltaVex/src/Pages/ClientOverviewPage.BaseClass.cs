using PeltaVex.Pages.Base;

namespace PeltaVex.Pages;

public partial class ClientOverviewPage : TallevioContentPage {
}
