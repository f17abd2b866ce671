/*
 * Declares an empty public parameterless constructor for the nested ClientOverviewScope class.
 */
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages;

public partial class ClientOverviewPage : TallevioContentPage
{
    private sealed partial class ClientOverviewScope
    {
        public ClientOverviewScope()
        {
        }
    }
}
