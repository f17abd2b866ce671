/*
 * Code-behind for a wound documentation popup that returns a WoundDocumentationPopupResult to
 * whoever opened it. Assigning the view model as BindingContext triggers a one-time list load.
 * OnOpened then creates the camera service, completes OpenedTask and hides the edit controls in
 * read-only mode. Tab and text handlers copy control selections into the view model's
 * CurrentWoundDocumentation. The floating sub-popup handlers each rebuild a fresh child popup
 * bound to the same documentation. Closing either returns the edited record, returns Failed, or
 * returns nothing.
 */
using CommunityToolkit.Maui.Views;
using PeltaVex.Core.Models.Parameters;
using PeltaVex.Core.ViewModels.CareDocumentation.Management.WoundDocumentationPages;
using CommunityToolkit.Maui.Alerts;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.Models.DataBase.ExtendedProperties;
using PeltaVex.Core.Models.ViewModel;
using PeltaVex.Core.Services;
using PeltaVex.Core.ViewModels.Process;
using PeltaVex.Infrastructure.Services.Candy;
using PeltaVex.Popups;
using Microsoft.Maui.Layouts;

namespace PeltaVex.Popups;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WoundDocumentationPopup : Popup<WoundDocumentationPopupResult>
{
	public WoundDocumentationPopup()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Setting BindingContext here raises OnBindingContextChanged, so the lists load before the
	/// popup is shown. ClearCommand is pointed at this view's handler so the view model can reset
	/// the granulation picker.
	/// </summary>
	public WoundDocumentationPopup(ModalWoundDocumentationViewModel model) : this()
	{
		BindingContext = model;
		model.ClearCommand = new Command(OnClickClearButton);


	}

	/// <summary>
	/// The view model gets its OnClosed call before the base popup finishes closing.
	/// </summary>
	protected override void OnClosed()
	{
		(BindingContext as ModalWoundDocumentationViewModel)?.OnClosed();
		base.OnClosed();
	}

	/// <summary>
	/// Clear button to reset current granulation value
	/// </summary>
	void OnClickClearButton() => Picker_GranulationSt.SelectedIndex = -1;

	/// <summary>
	/// Guards LoadLists so it runs at most once, even if BindingContext is reassigned later.
	/// </summary>
	private bool _triedToLoad = false;
	protected override void OnBindingContextChanged()
	{
		if (!_triedToLoad)
		{
			(BindingContext as ModalWoundDocumentationViewModel)?.LoadLists(ModalWoundDocumentationViewModel.WaterWhite);
			// The flag is set even when BindingContext is not the expected view model, so a later
			// correct context will not trigger a load.
			_triedToLoad = true;
		}

		base.OnBindingContextChanged();
	}

	CameraService cameraService;

	protected override async void OnOpened()
	{
		base.OnOpened();

		// cameraService is only created here, so the photo handler depends on OnOpened having run
		// first.
		cameraService = new CameraService();
		// Code awaiting OpenedTask resumes here. A TaskCompletionSource can be completed only
		// once, so a second SetResult call would throw.
		_openedTaskSource.SetResult(true);
		// A direct cast, so any other BindingContext type throws at this point.
		var context = (ModalWoundDocumentationViewModel)BindingContext;
		if (context.ReadOnly) // If ReadOnly, user cannot edit anything and only can take image w/o save that
		{
			WoundDocumentationEditBtn.IsVisible = false;
			TakePictureBtn.IsVisible = true;
			WoundDocumentationSaveBtn.IsVisible = false;
			OpenLinkedImageBtn.IsVisible = false;
		}
	}

	public Task OpenedTask => _openedTaskSource.Task;
	TaskCompletionSource<bool> _openedTaskSource = new();

	#region Click Events

	/// <summary>
	/// Dismiss closes with no result, while Cancel explicitly returns Failed.
	/// </summary>
	void Dismiss(object? sender, TappedEventArgs? e) => _ = CloseAsync();
	void OnCancelClicked(object? sender, TappedEventArgs? e) => 
		_ = CloseAsync(WoundDocumentationPopupResult.Failed);

	/// <summary>
	/// Any existing floating popup is detached. A new one is built against the current
	/// documentation and registered as a logical child, then OnAppear initializes it.
	/// </summary>
	async void ShowWoundLocationFloatingPopup(object? sender, EventArgs? e)
	{
		var popup = WoundLocationFloatingPopup;
		if (popup is not null)
			this.RemoveLogicalChild(popup);

		popup = new();
		popup.ViewModel = (BindingContext as ModalWoundDocumentationViewModel)?.CurrentWoundDocumentation;
		this.RemoveLogicalChild(popup);
		this.AddLogicalChild(popup);
		await popup.OnAppear(); // init properties
	}

	async void ShowMeasureWoundFloatingPopup(object? sender, EventArgs? e)
	{
		var popup = MeasureWoundFloatingPopup;
		if (popup is not null)
			this.RemoveLogicalChild(popup);

		popup = new();
		popup.DataContext = (BindingContext as ModalWoundDocumentationViewModel)?.CurrentWoundDocumentation;
		// The measurement popup is initialized with the current time rather than a stored one.
		InitFloatingMeasureWoundPopup(popup, DateTime.Now);
		this.RemoveLogicalChild(popup);
		this.AddLogicalChild(popup);
	}

	/// <summary>
	/// Photo capture runs in two stages: first capture and process the image, then insert the
	/// record. Each stage has its own alert so the user can tell a capture failure from a save
	/// failure.
	/// </summary>
	async void OnTakePictureClicked(object? sender, EventArgs? e)
	{

		WoundDocuImage? image;
		try
		{


			var result = await cameraService.TakePhotoAsync();
			// A null photo is turned into TaskCanceledException so it shares the "cancelled" alert
			// with real cancellations.
			if (result is null)
				throw new TaskCanceledException();

			var path = await cameraService.ImageProcessAsync(result);

			// Insert image to database
			image = new()
			{
				Path = path,
				TimeStamp = DateTime.Now,
				PatientId = ((ModalWoundDocumentationViewModel)BindingContext).Future_Parameter.PatientId,
				FacilityId = Preferences.Get(PreferencesKeys.Facility, null),
				WoundId = ((ModalWoundDocumentationViewModel)BindingContext).CurrentWoundDocumentation?.WoundIdx ?? -1
			};
		}
		catch (TaskCanceledException ex)
		{
			await Shell.Current.DisplayAlert("알림", "사진 촬영이 취소되었습니다.", "확인");

			return;
		}
		catch (Exception ex)
		{
			await Shell.Current.DisplayAlert("알림", $"사진 촬영에 실패했습니다. 문제가 계속되면 예시솔루션으로 문의하세요.\n사유: {ex.Message}", "확인");
			return;
		}


		try
		{
			// If there is no current documentation, the record is stored with WoundId -1.
			await App.CurrentSession.InsertWoundDocuImage(image);
		}
		catch (Exception ex)
		{
			await Shell.Current.DisplayAlert("알림", $"촬영 이미지 저장에 실패했습니다. 문제가 계속되면 예시솔루션으로 문의하세요.\n사유: {ex.Message}", "확인");
			await Toast.Make("촬영 이미지 저장 실패").Show();
			return;
		}
	}

	async void OnViewWoundDocuImageClicked(object? sender, EventArgs? e)
	{
		var popup = WoundDocuImageFloatingPopup;
		if (popup is not null)
			this.RemoveLogicalChild(popup);

		popup = new();
		popup.ViewModel = (BindingContext as ModalWoundDocumentationViewModel)?.CurrentWoundDocumentation;
		this.RemoveLogicalChild(popup);
		this.AddLogicalChild(popup);
		await popup.OnAppear(); // init properties
	}

	/// <summary>
	/// The edited record is stamped with LastUpdateTime and returned alongside the previous body
	/// location value.
	/// </summary>
	void OnCompleteClicked(object? sender, TappedEventArgs? e)
	{
		var context = (ModalWoundDocumentationViewModel)BindingContext;

		context.CurrentWoundDocumentation.LastUpdateTime = DateTime.Now;
		var result = new WoundDocumentationPopupResult()
		{
			Current = context.CurrentWoundDocumentation,
			OldWoundLocationBodyPos = context.OldWoundLocationBody,
		};
		_ = CloseAsync(result);
	}

	void PoketFistulaInputValued(object? sender, TabItemSelectedEventArgs e)
	{
		var current = (BindingContext as ModalWoundDocumentationViewModel)?.CurrentWoundDocumentation;
		if (current != null && e != null)
		{
			// The value is read from the control, not from the event arguments; e is only
			// null-checked.
			current.PocketFistula = Pocket_Fistula.GetSelectedText();
		}
	}

	void PeriwoundInputValued(object? sender, TabItemSelectedEventArgs e)
	{
		// Safety check for required parameters
		var context = BindingContext as ModalWoundDocumentationViewModel;
		if (context == null || context.CurrentWoundDocumentation == null || e == null)
			return;
		
		// Get the selected text from checkbox
		var selectedText = Periwound.GetSelectedText();
		
		// Update the Periwound property of the current wound documentation model
		context.CurrentWoundDocumentation.Periwound = selectedText;
	}

	void WoundEdgeInputValued(object? sender, TabItemSelectedEventArgs e)
	{
		var context = BindingContext as ModalWoundDocumentationViewModel;
		if (context?.CurrentWoundDocumentation == null || e == null) return;

		// Worked cases: "(N/S2)" trims to "N/S2", the regex matches "N/S2", and "(N/S2)" is
		// stored. "N/S" has no digits, so there is no match and "(N/S)" is stored.
		var raw = WoundEdge.GetSelectedText(); // "N/S" or "(N/S2)"
		if (string.IsNullOrWhiteSpace(raw)) return;

		// 괄호 제거 + 공백 제거
		var trimmed = raw.Trim().Replace("(", "").Replace(")", "");

		// 숫자 있으면 N/S 포함으로, 없으면 기본 키만
		var token = System.Text.RegularExpressions.Regex.Match(
						trimmed, @"N/S\d+", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
					.Value;
		// The match is case-insensitive and keeps the original casing, so "n/s3" is stored as
		// "(n/s3)". If the regex finds nothing, the whole trimmed text becomes the key.
		var key = string.IsNullOrEmpty(token) ? trimmed : token;

		// 최종 저장: (N/S2)
		context.CurrentWoundDocumentation.WoundEdge = $"({key})";
	}

	void GranulationSTInputValued(object? sender, TabItemSelectedEventArgs e)
	{
		var current = (BindingContext as ModalWoundDocumentationViewModel)?.CurrentWoundDocumentation;
		if (current != null && e != null)
		{
			current.GranulationSt = GranulationST.GetSelectedText();
		}
	}

	async void ViewHistoryButton_Clicked(object? sender, TappedEventArgs e)
	{
		// History is shown as a separate popup on the Shell, fed the current documentation.
		await Shell.Current.ShowPopupAsync(new ViewHistoryPopup(((ModalWoundDocumentationViewModel)BindingContext).CurrentWoundDocumentation));
	}

	/// <summary>
	/// OriginComment is updated only when both old and new text are non-null and their lengths
	/// differ. An edit of equal length, such as replacing one character, leaves it unchanged.
	/// </summary>
	void TagView_TextChanged(object? sender, TextChangedEventArgs? e)
	{
		if (e != null && e.NewTextValue != null && e.OldTextValue != null &&
			e.NewTextValue.Length == e.OldTextValue.Length)
		{
		} 
		else
		{
			if (e != null && e.NewTextValue != null && e.OldTextValue != null &&
			(e.NewTextValue.Length > e.OldTextValue.Length || e.NewTextValue.Length < e.OldTextValue.Length))
			{
				if (this.BindingContext != null)
				{
					(this.BindingContext as ModalWoundDocumentationViewModel).CurrentWoundDocumentation.OriginComment = e.NewTextValue;
				}
			}
		}
	}

	/// <summary>
	/// The selected radio item's text is forwarded as the command parameter.
	/// </summary>
	void ToggleOrigin_Clicked(object? sender, TabItemSelectedEventArgs e)
	{
		(BindingContext as ModalWoundDocumentationViewModel)?.ToggleOriginComands.Execute(e.RadioModel.Text);
	}

	#endregion
}
