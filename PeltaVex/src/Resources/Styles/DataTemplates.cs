using Maui.Tabs;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Animations;
using CommunityToolkit.Maui.Views;
using Mopups.Pages;
using Mopups.Services;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Core.Models.Runtime;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Microsoft.Maui.Storage;
using UraniumUI.Controls;

namespace PeltaVex.Resources.Styles;

public partial class DataTemplates:ResourceDictionary
{

}
