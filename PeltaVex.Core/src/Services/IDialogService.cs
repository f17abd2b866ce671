/*
 * Contract for the app's dialogs: a loading indicator, a progress dialog, yes/no and OK prompts,
 * pickers for service units, timespans, dates and categories, and a generic list popup. Results
 * come back through the callbacks passed in, except in ShowSimpleDialogAsync, which returns the
 * choice as a Task<bool>. The unit and timespan pickers hand back an untyped List<object>, so each
 * caller decides how to read its elements.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using PeltaVex.Core.Models;

using Prinonor.MvvmCross.Plugins.Popup;

namespace PeltaVex.Core.Services
{
    public interface IDialogService
    {
        void ShowLoadingDialog(DialogOptions options);

        void HideLoadingDialog();

        void ShowSimpleDialog(DialogOptions options, Action accepted, Action declined, bool cancelable = true);

        Task<bool> ShowSimpleDialogAsync(DialogOptions options);

        void ShowSimpleOkDialog(DialogOptions options, Action okAction);

        void ShowServiceUnitDialog(DialogOptions options, Action<List<object>> resultAction);

        void ShowServiceTimespanDialog(DialogOptions options, Action<List<object>> resultAction, bool shouldDateSetToNow = true);

        void ShowPlannedServiceTimespanDialog(DialogOptions options, Action<List<object>> resultAction, bool shouldDateSetToNow = true);

        void ShowDeleteServiceDialog(DialogOptions options, AddedService deleteService, Action<AddedService> delete);

        void ShowFirstStartConfigurationDialog(DialogOptions options, Action<List<string>> resultAction);

        void ShowWoundProgressCategoryListDialog(DialogOptions options, string[] categoryList, Action<string> resultAction);

        void ShowProgressDialog(DialogOptions options);

        void UpdateProgressDialog(int currentProgress, int maxProgress = 0, string message = "");

        void ShowDatePickerDialog(DialogOptions options, Action<DateTime> resultAction);

        void ShowTimespanDialog(DialogOptions options, Action<List<object>> resultAction);

        void ShowMultipleOptionsDialog(string title, string[] categoryList, Action<int> resultAction);

        /// <summary>
        /// T must implement IAlertListItem and have a parameterless constructor; getCustomView is
        /// optional and defaults to null.
        /// </summary>
        void ShowListPopup<T>(List<T> items, ReceiveAddressDelegate<T> callback, Func<T, object> getCustomView = null) where T : IAlertListItem, new();
    }
}
