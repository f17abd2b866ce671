namespace PeltaVex.Resources.Styles;

public partial class DataTemplates : ResourceDictionary
{
    /// <summary>
    /// Handle ListView ItemSelected to toggle expanded state on item tap
    /// </summary>
    private void OnMembersListViewItemSelected(object? sender, SelectedItemChangedEventArgs e)
    {
        // Only Staff rows are handled; any other selected object leaves expansion and selection
        // untouched.
        if (e.SelectedItem is not PeltaVex.Core.Models.DataBase.Staff staff)
            return;

        // Toggle expanded state on tap
        staff.IsExpanded = !staff.IsExpanded;

        // Collapse all other items
        if (sender is ListView listView && listView.ItemsSource is System.Collections.IEnumerable items)
        {
            foreach (var item in items)
            {
                // Reference comparison keeps the tapped item's new state while every other Staff
                // row is collapsed.
                if (item is PeltaVex.Core.Models.DataBase.Staff s && s != staff)
                {
                    s.IsExpanded = false;
                }
            }
        }

        // Clear the selection so user can tap again
        if (sender is ListView lv)
        {
            // Setting SelectedItem to null raises ItemSelected again with a null item, which the
            // type check above turns into an early return.
            lv.SelectedItem = null;
        }

        // If we expanded the item and there are unread messages, mark chat as read
        if (staff.IsExpanded && staff.HasNewMessages)
        {
            // Find the ViewModel and call MarkChatAsReadAsync
            var rootVm = (sender as Element)?.FindParentView()?.BindingContext as PeltaVex.ViewModels.Pages.ChatHostViewModel;
            // The task is discarded, so the handler does not wait for the read marking and does
            // not see its exceptions.
            _ = rootVm?.MarkChatAsReadAsync(staff);
        }
    }

}
