/*
 * Gives the partial page a parameterless constructor that only builds its markup-defined content
 * and assigns no view model or data.
 */
using CommunityToolkit.Maui.Views;

using Mopups.Extensions;
using Mopups.Pages;
using Mopups.Services;

using PeltaVex.Controls;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;
using PopupPage = Mopups.Pages.PopupPage;

namespace PeltaVex.Pages.CareDocumentation.Management.Progress;

public partial class ModalProgressPage : Base.TallevioContentPage
{
	public ModalProgressPage()
	{
		// This must run before any code touches controls named in the markup, because those fields
		// stay null until it runs.
		InitializeComponent();
	}
}
