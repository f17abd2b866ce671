using PeltaVex.Pages.Base;
using CommunityToolkit.Maui.Core;
using InputKit.Shared.Controls;
using CommunityToolkit.Maui.Views;
using VaiBlank = PeltaVex.Resources.Languages.VaiBlank;

namespace PeltaVex.Pages;

// QUESTA PAGINA ORA EREDITA DA TallevioContentPage
public partial class ClientOverviewPage : TallevioContentPage
{
}
