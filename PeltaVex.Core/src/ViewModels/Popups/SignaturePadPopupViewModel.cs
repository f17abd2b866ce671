using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Views;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Popup;
using System.Collections.ObjectModel;

namespace PeltaVex.Core.ViewModels.Popups;

public partial class SignaturePadPopupViewModel : BaseNavigationViewModel
{
	[ObservableProperty]
	ObservableCollection<IDrawingLine> _lines = [];
	[ObservableProperty]
	ImageSource _existingSignature;

	SignaturePadPopupResult _signaturePadPopupResult = new();
	Action<SignaturePadPopupResult> _onClosedPopup;

	public SignaturePadPopupViewModel(ITallevioDialogService tallevioDialogService, ITallevioNavigationService navigationService) : base(tallevioDialogService, navigationService)
	{
		// The commands here do not toggle the busy state.
		TrackBusyState = false;
	}

	public void Init(SignaturePadPopupOptions options, Action<SignaturePadPopupResult> onClosedPopup)
	{
		ExistingSignature = options.CurrentSignature;
		_onClosedPopup = onClosedPopup;
	}

	[RelayCommand]
	async Task Cancel()
	{
		// Hide popup
		await DialogService.HideCurrentPopup(true);
		// Cancel always returns a fresh empty result, dropping any change made by Clear.
		_onClosedPopup?.Invoke(new SignaturePadPopupResult());
	}

	[RelayCommand]
	async Task Done()
	{
		// Hide popup
		await DialogService.HideCurrentPopup(true);
		// Apply and return result
		await ApplyResult();
	}

	[RelayCommand]
	async Task Clear()
	{
		// The confirm dialog appears only when there is something to remove: drawn lines or a
		// signature passed in through Init.
		if ((Lines != null && Lines.Any()) || ExistingSignature != null)
		{
			bool remove = await DialogService.DisplayConfirm(AppResources.dialog_deletesignature_title, AppResources.dialog_deletesignature_message, AppResources.dialog_yes, AppResources.dialog_no);
			if (remove)
			{
				Lines?.Clear();
				if (ExistingSignature != null)
				{
					ExistingSignature = null;
					// Removing a signature passed in must still reach the caller, so the result is
					// marked to apply even though it has no image.
					_signaturePadPopupResult.ShouldApply = true;
				}
			}
		}
	}


	async Task ApplyResult()
	{
		// When a signature passed in is still shown, new strokes are not rendered, and the result
		// keeps whatever Clear set.
		if (ExistingSignature == null) // When there's no exitsing signature then the user is trying to add a new one
		{
			if (Lines != null && Lines.Any()) // Only apply image when there is something to apply
			{
				var minX = Lines.Min(l => l.Points.Min(p => p.X));
				var minY = Lines.Min(l => l.Points.Min(p => p.Y));
				var maxX = Lines.Max(l => l.Points.Max(p => p.X));
				var maxY = Lines.Max(l => l.Points.Max(p => p.Y));
				var margin = 0f;

				// Bounds are the min and max over every point of every line, so the crop is the
				// tight box around all strokes. With x from 40 to 240 and y from 10 to 90 and no
				// margin, the image is 600 by 240. A line with no points makes Min/Max throw.
				var imgSize = new Microsoft.Maui.Graphics.Size((maxX - minX + margin) * 3, (maxY - minY + margin) * 3); // I'm not sure why but the exported bitmap is always 1/3 of the original size => using x3 multiplier to export with a reasonable resolution.

				//Create image strem
				var stream = await DrawingView.GetImageStream(ImageLineOptions.JustLines(Lines, imgSize, Color.FromRgba("#E5F7FD").AsPaint()));

				//Convert to image source
				var imageSource = ImageSource.FromStream(() => stream);

				//Save to result
				_signaturePadPopupResult.SignatureImage = imageSource;
				_signaturePadPopupResult.ShouldApply = true;
			}
		}

		//Fire event
		_onClosedPopup?.Invoke(_signaturePadPopupResult);

		//Hide popup
		await DialogService.HideCurrentPopup(true);
	}
}
