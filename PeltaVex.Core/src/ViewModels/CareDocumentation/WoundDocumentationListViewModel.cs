using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Extensions;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.Models.Parameters;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Parameters;
using PeltaVex.Infrastructure.Models.Popup;
using PeltaVex.Infrastructure.Services;
using PeltaVex.Infrastructure.ViewModelParameters;

namespace PeltaVex.Core.ViewModels.CareDocumentation;

/// <summary>
/// Lists one client's wounds, the newest entry of each, unread first, then read, with per-item
/// actions behind a long tap; selecting a wound shows its history, the entries of that wound.
/// </summary>
public partial class WoundDocumentationListViewModel : BaseDocumentationViewModel
{
	#region fields

	private readonly IWoundDocuDataProviderService _woundDocuDataProviderService;
	private readonly IProgressDataProviderService _progressDataProviderService;
	private readonly ISpinnerDataProviderService _spinnerDataProviderService;
	private readonly IStaffDataProviderService _staffDataProviderService;
	private List<Progress> _clientProgressList;

	#endregion

	#region properties

	/// <summary>
	/// The wounds (newest entry of each), or in the history view the entries of SelectedWoundNr.
	/// </summary>
	[ObservableProperty]
	private ObservableCollection<WoundDocu> _displayedList = [];

	[ObservableProperty]
	private WoundDocu _selectedWoundDocumentation;

	[ObservableProperty]
	private bool _isHistoryView;

	[ObservableProperty]
	private int _selectedWoundNr;

	public List<WoundDocu> WoundDocuList { get; set; } = [];

	#endregion

	public WoundDocumentationListViewModel(
		IWoundDocuDataProviderService woundDocuDataProviderService,
		IProgressDataProviderService progressDataProviderService,
		ISpinnerDataProviderService spinnerDataProviderService,
		IStaffDataProviderService staffDataProviderService,
		IDataManagerService dataManagerService,
		IClientDataProviderService clientDataProviderService,
		ITallevioDialogService dialogService,
		ITallevioNavigationService navigationService)
		: base(dataManagerService, clientDataProviderService, dialogService, navigationService)
	{
		_woundDocuDataProviderService = woundDocuDataProviderService;
		_progressDataProviderService = progressDataProviderService;
		_spinnerDataProviderService = spinnerDataProviderService;
		_staffDataProviderService = staffDataProviderService;
	}

	#region public methods

	protected override async Task InitializeAsync()
	{
		await base.InitializeAsync();

		// A WoundDoculistChangedMessage, including the one UpdateAllValuesAsRead fires,
		// rebuilds the whole list.
		TallevioMessagingService.Register<WoundDoculistChangedMessage>(this, async message => await UpdateList());
		await UpdateList();
	}

	/// <summary>
	/// In the history view back returns to the list of wounds; otherwise it leaves the page.
	/// </summary>
	public override async Task OnBackAction(Action closeCanceledAction = null)
	{
		if (IsHistoryView)
		{
			IsHistoryView = false;
			UpdateDisplayedList();
			return;
		}

		await base.OnBackAction(closeCanceledAction);
	}

	[RelayCommand]
	private async Task ShowPhotos(WoundDocu woundDocu)
	{
		var progress = GetProgress(woundDocu);
		var par = new AttachmentsGalleryPopupOptions
		{
			Mode = ProgressPhotosViewMode.Preview,
			AttachmentUrls = progress.Images?.Select(i => i.Path).ToList() ?? [],
			PatientId = CurrentPatientId
		};

		await DialogService.DisplayAttachmentsGalleryPopup(par);
	}

	/// <summary>
	/// Marks every unread record as read, then fires the list change message so the view
	/// refreshes, with a load dialog shown meanwhile.
	/// </summary>
	public async Task UpdateAllValuesAsRead()
	{
		await ShowDataSavingPopup();
		foreach (var item in WoundDocuList.Where(item => !item.EntryHasBeenRead))
		{
			item.EntryHasBeenRead = true;
			// The second argument is passed as false for every item in the loop.
			await DataManager.UpdateWounddocu(item, false);
		}
		TallevioMessagingService.Send(new WoundDoculistChangedMessage(this));
		await HideCurrentPopup();
	}

	/// <summary>
	/// Picks the newest progress note for this wound that has at least one image; with no match
	/// it returns an empty Progress, never null.
	/// </summary>
	public Progress GetProgress(WoundDocu woundDocu)
	{
		// A progress note names its wound by the wound number (DataManagerService sets Point
		// to WoundNr), so that is what is matched here.
		return _clientProgressList
			.Where(p => p.Point == woundDocu.WoundNr.ToString())
			.Where(p => p.ImageCount > 0)
			.OrderByDescending(p => p.Date)
			.FirstOrDefault() ?? new Progress();
	}

	#endregion

	#region private methods

	/// <summary>
	/// Rebuilds labels and the shown list from the data providers, so it must run after any
	/// change to wound records.
	/// </summary>
	private async Task UpdateList()
	{
		var progresses = await _progressDataProviderService.GetProgressListForCurrentClient(CurrentPatientId);

		// Only progresses with a Point other than empty or "0" are kept, because GetProgress
		// matches Point against a wound number as a string.
		_clientProgressList = progresses
			.Where(p => !string.IsNullOrEmpty(p.Point) && p.Point != "0")
			.ToList();

		WoundDocuList = await _woundDocuDataProviderService.GetWounddocuListByClientId(CurrentPatientId);
		CanAddItems = true;

		var acuteText = AppResources.wounddocu_woundtype_acute;
		var chronicText = AppResources.wounddocu_woundtype_chronic;

		foreach (var i in WoundDocuList)
		{
			// A WoundType of 0 shows the acute label; every other value shows the chronic
			// label.
			i.SelectedWoundType = i.WoundType == 0 ? acuteText : chronicText;
			i.Initials = await _staffDataProviderService.GetInitialsByStaffId(i.StaffId) ?? i.Initials;

			var loc = await _spinnerDataProviderService.GetWounddocuLocalisationById(i.Localisation);
			// Localisations whose number is -1 or higher show only the designation; below -1
			// the id is prefixed, e.g. id 12 gives "12-Designation".
			var woundLoc = loc.GetLocalisationNumber() >= -1 ? loc.Designation : $"{i.Localisation}-{loc.Designation}";
			i.LocalisationDesignation = woundLoc;
			i.ImageCount = GetProgress(i).ImageCount;
			i.HasHistory = WoundDocuList.Count(w => w.WoundNr == i.WoundNr) > 1;
		}

		UpdateDisplayedList();
	}

	/// <summary>
	/// The history view shows the entries of one wound, newest first. The list of wounds shows
	/// the newest entry of each wound: unread ones form the first group and read ones the second.
	/// </summary>
	private void UpdateDisplayedList()
	{
		var items = IsHistoryView
			? WoundDocuList.Where(item => item.WoundNr == SelectedWoundNr).OrderByDescending(item => item.Date)
			: WoundDocuList.GroupBy(item => item.WoundNr)
				.Select(wound => wound.OrderByDescending(item => item.Date).First())
				.Where(item => !item.EntryHasBeenRead)
				.Union(WoundDocuList.GroupBy(item => item.WoundNr)
					.Select(wound => wound.OrderByDescending(item => item.Date).First())
					.Where(item => item.EntryHasBeenRead));

		DisplayedList = new ObservableCollection<WoundDocu>(items);
	}

	/// <summary>
	/// A wound of the list opens its history; an entry of the history opens in the details mode.
	/// </summary>
	[RelayCommand]
	private async Task SelectItem(WoundDocu woundDocu)
	{
		SelectedWoundDocumentation = null;
		if (!IsHistoryView)
		{
			SelectedWoundNr = woundDocu.WoundNr;
			IsHistoryView = true;
			UpdateDisplayedList();
			return;
		}

		await ShowWoundDocuDetail(woundDocu);
	}

	private async Task ShowWoundDocuDetail(WoundDocu woundDocu)
	{
		await NavigationService.NavigateToAsync<WoundDocumentationViewModel, WoundDocumentationParameter>(new WoundDocumentationParameter
		{
			Mode = CareDocumentsViewMode.Details,
			Item = woundDocu,
			ProgressId = GetProgress(woundDocu).Id
		});
	}

	[RelayCommand]
	private async Task OpenAddWoundDocumentationView()
	{
		await NavigationService.NavigateToAsync<WoundDocumentationViewModel, WoundDocumentationParameter>(
			new WoundDocumentationParameter { Mode = CareDocumentsViewMode.Add });
	}

	/// <summary>
	/// Long-tap actions are offered only while CanAddItems is true, and UpdateList sets that.
	/// </summary>
	protected override async Task OnItemLongTap(object item)
	{
		if (!CanAddItems || item is not WoundDocu woundDocu)
			return;

		// A heal date after the year 1900 means treatment has ended; such records offer no
		// actions, so unset dates must stay at or before 1900.
		if (woundDocu.WoundHealDate.Year > 1900)
			return;

		var options = new[]
		{
			AppResources.addwounddocu_make_document,
			AppResources.addwounddocu_document,
			AppResources.addwounddocu_healed_status_endoftreatment,
			AppResources.addwounddocu_showprogresses
		};

		var choice = await DialogService.DisplayActionSheet(null, AppResources.dialog_cancel, null, options);

		// The switch cases must match the order of options: document, copy, end treatment,
		// show progresses.
		switch (Array.IndexOf(options, choice))
		{
			case 0:
				await MakeDocumentForWoundDocu(woundDocu);
				break;
			case 1:
				await TryCopyWoundDocu(woundDocu);
				break;
			case 2:
				await StopWoundDocu(woundDocu);
				break;
			case 3:
				await ShowProgresses(woundDocu);
				break;
		}
	}

	public async Task ShowProgresses(WoundDocu woundDocu)
	{
		await NavigationService.NavigateToAsync<ProgressListViewModel, PatientViewModelParameter>(
			new PatientViewModelParameter { PatientId = woundDocu.PatientId });
	}

	private async Task MakeDocumentForWoundDocu(WoundDocu woundDocu)
	{
		var par = new AddProgressInfo
		{
			Mode = AddProgressMode.Wounddocu,
			WounddocuNumber = woundDocu.WoundNr
		};

		await NavigationService.NavigateToAsync<ProgressViewModel, AddProgressInfo>(par);
	}

	private async Task StopWoundDocu(WoundDocu woundDocu)
	{
		if (await DialogService.DisplayConfirm(string.Empty, AppResources.addwounddocu_stopitem, AppResources.dialog_yes, AppResources.dialog_no))
		{
			// Ending treatment saves a copy carrying the heal date and healed status, then
			// opens that copy for editing; the shown record is not changed here.
			var staff = await _staffDataProviderService.GetCurrentStaff();
			var copiedWound = await _woundDocuDataProviderService.CopyWoundDocu(woundDocu, staff.Id, staff.Nickname);

			//new values
			copiedWound.WoundHealDate = DateTime.Now;
			copiedWound.WoundHealing = AppResources.addwounddocu_healed_status_healed;
			copiedWound.IsChanged = true;

			var newCopiedWound = await _woundDocuDataProviderService.SaveWoundDocuCopy(copiedWound);

			var par = new WoundDocumentationParameter
			{
				Mode = CareDocumentsViewMode.Edit,
				EditMode = WoundDocuEditMode.Copied,
				Item = newCopiedWound,
				ProgressId = GetProgress(woundDocu).Id
			};
			await NavigationService.NavigateToAsync<WoundDocumentationViewModel, WoundDocumentationParameter>(par);
		}
	}

	private async Task TryCopyWoundDocu(WoundDocu woundDocu)
	{
		if (await DialogService.DisplayConfirm(string.Empty, AppResources.addwounddocu_copyitem, AppResources.dialog_yes, AppResources.dialog_no))
		{
			await CopyWoundDocu(woundDocu);
		}
	}

	/// <summary>
	/// Reloads the record by Id before copying, so the copy is built from stored data rather
	/// than the displayed item, and it is stamped with the current staff's Id and nickname.
	/// </summary>
	private async Task CopyWoundDocu(WoundDocu woundDocu)
	{
		var currentStaff = await _staffDataProviderService.GetCurrentStaff();
		var contentToCopy = await _woundDocuDataProviderService.GetWoundDocuById(woundDocu.Id);
		var copiedWound = await _woundDocuDataProviderService.CopyWoundDocu(contentToCopy, currentStaff.Id, currentStaff.Nickname);
		var newCopiedWound = await _woundDocuDataProviderService.SaveWoundDocuCopy(copiedWound);

		var par = new WoundDocumentationParameter
		{
			Mode = CareDocumentsViewMode.Edit,
			EditMode = WoundDocuEditMode.Copied,
			Item = newCopiedWound,
			ProgressId = GetProgress(woundDocu).Id
		};
		await NavigationService.NavigateToAsync<WoundDocumentationViewModel, WoundDocumentationParameter>(par);
	}

	#endregion
}
