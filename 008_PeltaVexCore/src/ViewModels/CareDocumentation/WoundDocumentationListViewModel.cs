using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using PeltaVex.Core.Enums;
using PeltaVex.Core.Extensions;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models;
using PeltaVex.Core.Models.Wrapper;
using PeltaVex.Core.Navigation;
using PeltaVex.Core.Navigation.Data;
using PeltaVex.Core.Services;
using Prinonor.MvvmCross.Plugins.Popup;

namespace PeltaVex.Core.ViewModels
{
	/// <summary>
	/// Lists one client's wound records in two groups, unread first, then read, with per-item
	/// actions behind a long tap.
	/// </summary>
	public class WoundDocumentationListViewModel : BaseViewModel
	{
		#region fields

		/// <summary>
		/// Static, so the single subscription is shared by every instance of this view model;
		/// SubscribeSingle is passed this field by ref.
		/// </summary>
		private static MvxSubscriptionToken _mvxSubscription;
		private readonly IProcessDataService _processDataService;
		private readonly IPopupCreator _popupCreator;
		private readonly IDialogService _dialogService;
		private bool _canAddItems;
		private List<Progress> _clientProgressList;
		private IEnumerable<IGrouping<string, WoundDocuWrapper>> _groupedWoundDocuList;


		#endregion

		#region properties

		public IEnumerable<IGrouping<string, WoundDocuWrapper>> GroupedWoundDocuList
		{
			get => _groupedWoundDocuList;
			set => SetProperty(ref _groupedWoundDocuList, value);
		}

		public List<WoundDocu> WoundDocuList { get; set; }

		public ICommand StopWoundDocuItemCommand { get; }
		public ICommand ShowWoundDocuDetailCommand { get; }
		public ICommand OpenAddWounddocuCommand { get; }

		public bool CanAddItems
		{
			get => _canAddItems;
			set => SetProperty(ref _canAddItems, value);
		}

		#endregion

		public WoundDocumentationListViewModel(
			IProcessDataService processDataService,
			IPopupCreator popupCreator,
			IDialogService dialogService,
			IProvideDataService provideDataService,
			ITallevioCrashlyticsService tallevioCrashlyticsService) : base(provideDataService, tallevioCrashlyticsService)
		{
			_processDataService = processDataService;
			_popupCreator = popupCreator;
			_dialogService = dialogService;

			// Long-tap actions are enabled only while CanAddItems is true, and UpdateList sets
			// that.
			StopWoundDocuItemCommand = new MvxCommand<WoundDocuWrapper>(ItemLongTap, item => CanAddItems);
			ShowWoundDocuDetailCommand = new MvxCommand<WoundDocuWrapper>(ShowWoundDocuDetail);
			OpenAddWounddocuCommand = new MvxCommand(async () => await DoOpenAddWounddocuView());
		}

		#region public methods

		public override async Task Initialize()
		{
			await base.Initialize();

			// A WoundDoculistChangedMessage, including the one UpdateAllValuesAsRead fires,
			// rebuilds the whole list.
			this.SubscribeSingle<WoundDoculistChangedMessage>(message => UpdateList(), ref _mvxSubscription);
			UpdateList();
		}

		public void ShowPhotosClicked(Progress progress)
		{
			var par = new AttachmentsInfo
			{
				ProgressId = progress.Id,
				Mode = ProgressPhotosViewMode.Preview
			};

			NavigationService.Navigate<ProgressPhotosViewModel, AttachmentsInfo>(par);
		}

		/// <summary>
		/// Marks every unread record as read, then fires list and care-planning change messages so
		/// both views refresh, with a load dialog shown meanwhile.
		/// </summary>
		public void UpdateAllValuesAsRead()
		{
			_popupCreator.ShowLoadDialog();
			foreach (var item in WoundDocuList.Where(item => !item.EntryHasBeenRead))
			{
				item.EntryHasBeenRead = true;
				// The second argument is passed as false for every item in the loop.
				_processDataService.UpdateWounddocu(item, false);
			}
			FireMessage(new WoundDoculistChangedMessage(this));
			FireMessage(new CarePlanningItemUpdatedMessage(this));
			_popupCreator.HideLoadDialog();
		}

		/// <summary>
		/// Picks the newest progress note for this wound that has at least one image; with no match
		/// it returns an empty Progress, never null.
		/// </summary>
		public Progress GetProgress(WoundDocu woundDocu)
		{
			return _clientProgressList
				.Where(p => p.Point == woundDocu.Id.ToString())
				.Where(p => p.ImageCount > 0)
				.OrderByDescending(p => p.Date)
				.FirstOrDefault() ?? new Progress();
		}

		#endregion

		#region private methods

		/// <summary>
		/// Rebuilds labels and groups from the data service, so it must run after any change to
		/// wound records.
		/// </summary>
		private void UpdateList()
		{
			var headerText = TextSource.GetText("wounddocu_catch_phrase");
			var progresses = ProvideDataServiceInstance.GetProgressListForCurrentClient();

			// Only progresses with a Point other than empty or "0" are kept, because GetProgress
			// matches Point against a wound Id as a string.
			_clientProgressList = progresses
				.Where(p => !string.IsNullOrEmpty(p.Point) && p.Point != "0")
				.ToList();

			WoundDocuList = ProvideDataServiceInstance.GetWounddocuListByClientId();
			// Sets the field directly, so no property-changed notification is raised for
			// CanAddItems here.
			_canAddItems = true;

			var localisationText = TextSource.GetText("wounddocu_localisation");
			var woundNumberText = TextSource.GetText("wounddocu_woundnumber");
			var woundtypeText = TextSource.GetText("wounddocu_woundtype");
			var woundartText = TextSource.GetText("wounddocu_woundart");

			var acuteText = TextSource.GetText("wounddocu_woundtype_acute");
			var chronicText = TextSource.GetText("wounddocu_woundtype_chronic");

			var woundOverviewText = TextSource.GetText("wounddocu_localisationlink");

			foreach (var i in WoundDocuList)
			{
				i.LocalisationText = localisationText;
				i.WoundNumberText = woundNumberText;
				i.WoundtypeText = woundtypeText;
				i.WoundartText = woundartText;

				// A WoundType of 0 shows the acute label; every other value shows the chronic
				// label.
				i.SelectedWoundType = i.WoundType == 0 ? acuteText : chronicText;
				i.Initials = ProvideDataServiceInstance.GetInitialsByStaffId(i.StaffId);

				var loc = ProvideDataServiceInstance.GetWounddocuLocalisationById(i.Localisation);
				// Localisations whose number is -1 or higher show only the designation; below -1
				// the id is prefixed, e.g. id 12 gives "12-Designation".
				var woundLoc = loc.GetLocalisationNumber() >= -1 ? loc.Designation : $"{i.Localisation}-{loc.Designation}";
				i.LocalisationDesignation = woundLoc;
				i.LocalisationOverviewText = woundOverviewText;
			}

			// Unread records form the "new items" group and read records the "old items" group;
			// each GroupBy uses a constant key, so each side yields at most one group.
			GroupedWoundDocuList = WoundDocuList
				.Where(item => !item.EntryHasBeenRead)
				.Select(item => new WoundDocuWrapper(item, GetProgress(item), this))
				.GroupBy(item => TextSource.GetText("careplanning_newitems"))
				.Union(WoundDocuList
					.Where(item => item.EntryHasBeenRead)
					.Select(item => new WoundDocuWrapper(item, GetProgress(item), this))
					.GroupBy(item => TextSource.GetText("careplanning_olditems"))
				)
				.ToList();
		}

		private void ShowWoundDocuDetail(WoundDocuWrapper woundDocuWrapper)
		{
			NavigationService.Navigate<WoundDocumentationDetailsViewModel, int>(woundDocuWrapper.WoundDocument.Id);
		}

		private async Task DoOpenAddWounddocuView()
		{
			var par = await NavigationService.Navigate<AddWounddocuViewModel, AddWounddocuResult>();
			if (par.AddedSuccessfully)
			{
				UpdateList();
			}
		}

		private void ItemLongTap(WoundDocuWrapper woundDocuWrapper)
		{
			var woundDocu = woundDocuWrapper.WoundDocument;

			// A heal date after the year 1900 means treatment has ended; such records offer no
			// actions, so unset dates must stay at or before 1900.
			if (woundDocu.WoundHealDate.Year > 1900)
				return;

			var options = new[]
			{
				TextSource.GetText("addwounddocu_make_document"),
				TextSource.GetText("addwounddocu_document"),
				TextSource.GetText("addwounddocu_healed_status_endoftreatment"),
				TextSource.GetText("addwounddocu_showprogresses")
			};

			// The switch cases must match the order of options: document, copy, end treatment,
			// show progresses.
			async void Callback(int i)
			{
				switch (i)
				{
					case 0:
						await MakeDocumentForWoundDocu(woundDocuWrapper);
						break;
					case 1:
						await TryCopyWoundDocu(woundDocuWrapper);
						break;
					case 2:
						await StopWoundDocu(woundDocuWrapper);
						break;
					case 3:
						ShowProgresses(woundDocu);
						break;
				}
			}

			_dialogService.ShowMultipleOptionsDialog(string.Empty, options, Callback);
		}

		public void ShowProgresses(WoundDocu woundDocu)
		{
			var par = new ProgresslistParameters
			{
				WoundDocuId = woundDocu.Id,
			};

			NavigationService.Navigate<ProgressListSimpleViewModel, ProgresslistParameters>(par);
		}

		private async Task MakeDocumentForWoundDocu(WoundDocuWrapper woundDocuWrapper)
		{
			var par = new AddProgressInfo
			{
				Mode = AddProgressMode.NewForWounddocu,
				WounddocuId = woundDocuWrapper.WoundDocument.WoundNr
			};

			var res = await NavigationService.Navigate<AddProgressBrickViewModel, AddProgressInfo, AddProgressResult>(par);
			if (res.AddedSuccessfully)
			{
				UpdateList();
			}
		}

		private async Task StopWoundDocu(WoundDocuWrapper woundDocuWrapper)
		{
			var options = new DialogOptions
			{
				Title = string.Empty,
				Message = TextSource.GetText("addwounddocu_stopitem"),
				OkText = TextSource.GetText("dialog_yes"),
				CancelText = TextSource.GetText("dialog_no")
			};

			if (await _dialogService.ShowSimpleDialogAsync(options))
			{
				// Ending treatment saves a copy carrying the heal date and healed status, then
				// opens that copy for editing; the shown wrapper's record is not changed here.
				var copiedWound = woundDocuWrapper.WoundDocument.Copy();

				//new values
				copiedWound.WoundHealDate = DateTime.Now;
				copiedWound.WoundHealing = TextSource.GetText("addwounddocu_healed_status_healed");
				copiedWound.IsChanged = true;

				var newCopiedWound = _processDataService.SaveWoundDocuCopy(copiedWound);

				var par = new EditWoundDocuParameter
				{
					EditMode = WoundDocuEditMode.Copied,
					Item = newCopiedWound,
					ProgressId = woundDocuWrapper.WoundDocuProgress.Id
				};
				await NavigationService.Navigate<EditWoundDocuViewModel, EditWoundDocuParameter>(par);
			}
		}

		private async Task TryCopyWoundDocu(WoundDocuWrapper woundDocuWrapper)
		{

			var options = new DialogOptions
			{
				Title = string.Empty,
				Message = TextSource.GetText("addwounddocu_copyitem"),
				OkText = TextSource.GetText("dialog_yes"),
				CancelText = TextSource.GetText("dialog_no")
			};

			if (await _dialogService.ShowSimpleDialogAsync(options))
			{
				await CopyWoundDocu(woundDocuWrapper);
			}
		}

		/// <summary>
		/// Reloads the record by Id before copying, so the copy is built from stored data rather
		/// than the displayed wrapper, and it is stamped with the current staff's Id and nickname.
		/// </summary>
		private async Task CopyWoundDocu(WoundDocuWrapper woundDocuWrapper)
		{
			var currenStaffId = ProvideDataServiceInstance.CurrentStaff.Id;
			var currentStaffInitials = ProvideDataServiceInstance.CurrentStaff.Nickname;
			var contentToCopy = ProvideDataServiceInstance.GetWoundDocuById(woundDocuWrapper.WoundDocument.Id);
			var newCopiedWound = _processDataService.CopyWoundDocu(contentToCopy, currenStaffId, currentStaffInitials);

			var par = new EditWoundDocuParameter
			{
				EditMode = WoundDocuEditMode.Copied,
				Item = newCopiedWound,
				ProgressId = woundDocuWrapper.WoundDocuProgress.Id
			};
			await NavigationService.Navigate<EditWoundDocuViewModel, EditWoundDocuParameter>(par);
		}

		#endregion
	}
}
