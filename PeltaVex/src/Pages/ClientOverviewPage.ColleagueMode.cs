/*
 * Extends the client overview page with a computed flag that reports whether
 * Session.MaConnectedCols currently holds any entries.
 */
using CommunityToolkit.Maui.Behaviors;
using System.Diagnostics;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using PeltaVex.Core.Database;
using PeltaVex.Core.Services;
using PeltaVex.Pages.Base;
using PeltaVex.Pages.Popups;
using PeltaVex.PopUps;
using PeltaVex.PopUps.ClientPopUp;
using Debug = System.Diagnostics.Debug;

namespace PeltaVex.Pages;

[Microsoft.Maui.Controls.Xaml.XamlFilePath("Pages/ClientOverviewPage.xaml")]
public partial class ClientOverviewPage : TallevioContentPage
{
    /// <summary>
    /// The property pattern returns false when MaConnectedCols is null or empty. The value is read
    /// fresh from Session on every access and is never cached.
    /// </summary>
    private bool IsColleagueMode => Session.MaConnectedCols is { Count: > 0 };
}
