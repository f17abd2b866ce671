/*
 * Gives the client overview page a parameterless constructor that only builds its XAML-defined
 * interface.
 */
using Microsoft.Maui.Controls;
using PeltaVex.Core.Configuration;
using PeltaVex.Core.Models;
using PeltaVex.Infrastructure.Http.DataManager;
using PeltaVex.Pages.Base;
using PeltaVex.Resources.Strings;

namespace PeltaVex.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ClientOverviewPage : TallevioContentPage
{
    public ClientOverviewPage()
    {
        // Loads the page's XAML; named elements stay null until this runs.
        InitializeComponent();
    }
}
