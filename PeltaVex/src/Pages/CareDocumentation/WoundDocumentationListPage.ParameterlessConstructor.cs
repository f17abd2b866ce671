/*
 * Lets the page be created with no arguments, setting up only its markup-declared UI.
 */
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Services.Navigation;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation;

public partial class WoundDocumentationListPage : TallevioContentPage
{
    public WoundDocumentationListPage()
    {
        // Builds the controls declared in the page's markup.
        InitializeComponent();
    }
}
