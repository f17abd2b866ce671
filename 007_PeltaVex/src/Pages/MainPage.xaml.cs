using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Storage;
using PeltaVex.Core.ViewModels;
using PeltaVex.Infrastructure.Services;
using PeltaVex.Pages;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages;

public partial class MainPage : TallevioContentPage
{
}
