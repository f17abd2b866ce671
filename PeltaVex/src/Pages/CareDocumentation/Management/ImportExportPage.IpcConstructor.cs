/*
 * Binds the page to an ImportExportViewModel. Once the page has loaded on Android, it hands the
 * view model's back, done and client values to the page's override members.
 */
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class ImportExportPage : TallevioContentPage
{
	public ImportExportPage()
	{
		InitializeComponent();
		BindingContext = IPC.Get<ImportExportViewModel>();
		CheckBackButtonWorkBehaviorOverride = true;

		// The values are copied once at load. If CurrentClient is null, both box texts are set to
		// null.
		Loaded += delegate {
			if(Device.RuntimePlatform == Device.Android) {
				CheckBackButtonWorkBehaviorOverride = false;
				GoBackCommand = ((ImportExportViewModel)BindingContext).BackPressedCommand;
				ClientFullnameOverrideBox.Text = ((ImportExportViewModel)BindingContext).CurrentClient?.Fullname;
				ClientIDOverrideBox.Text = ((ImportExportViewModel)BindingContext).CurrentClient?.IdString;
				DoneOverrideCommand = ((ImportExportViewModel)BindingContext).DoneCommand;
			}
		};
	}
}
