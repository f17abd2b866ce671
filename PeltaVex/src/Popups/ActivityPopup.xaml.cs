/*
 * Popup page that always swallows hardware back-button presses.
 */
using Mopups.Pages;
using Mopups.Services;

namespace PeltaVex.Popups;

public partial class ActivityPopup : PopupPage
{
	public ActivityPopup()
	{
		InitializeComponent();
	}

	protected override bool OnBackButtonPressed()
	{
		// True reports the press handled, suppressing default back behavior.
		return true;
	}
}
