/*
 * Builds the page in code. The title binds to the current client's name, a toolbar item runs the
 * view model's add command, and a list shows each RAI code with a two-way check box. Each check
 * box change also runs the view model's DoSelectItemCommand with that row's code. The view model
 * is assigned after every binding is set up.
 */
using CommunityToolkit.Maui.Behaviors;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages;

/// <summary>
/// The children (RAI codes) of an additional service: the client in the title, the codes with a
/// check box each, and the add button that records the service with the checked codes (as
/// EditOperationChildrenPage does for a planned service).
/// </summary>
public class AddAdditionalServicesChildrenPage : TallevioContentPage
{
    public AddAdditionalServicesChildrenPage(AddAdditionalServicesChildrenViewModel addAdditionalServicesChildrenViewModel)
    {
        // The page opens without animation and hides the tab bar while it is shown.
        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);
        SetBinding(TitleProperty, new Binding("CurrentClient.FullnameWithComma"));

        var addItem = new ToolbarItem { Text = AppResources.addadditionalservices_title };
        addItem.SetBinding(MenuItem.CommandProperty, nameof(AddAdditionalServicesChildrenViewModel.AddRaiServiceCommand));
        ToolbarItems.Add(addItem);

        var codesView = new CollectionView { Margin = 5, SelectionMode = SelectionMode.None };
        codesView.SetBinding(ItemsView.ItemsSourceProperty, nameof(AddAdditionalServicesChildrenViewModel.RaiServiceCodeList));
        codesView.ItemTemplate = new DataTemplate(() =>
        {
            var designation = new Label { VerticalTextAlignment = TextAlignment.Center };
            designation.SetBinding(Label.TextProperty, nameof(RaiServiceCode.Designation));
            var checkBox = new CheckBox();
            checkBox.SetBinding(CheckBox.IsCheckedProperty, nameof(RaiServiceCode.Selected), BindingMode.TwoWay);
            var selectBehavior = new EventToCommandBehavior { EventName = nameof(CheckBox.CheckedChanged) };
            // A row's binding context is its RaiServiceCode. The command is therefore taken from
            // the collection view, whose inherited binding context is the page's view model.
            selectBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("BindingContext.DoSelectItemCommand", source: codesView));
            // Passes the row's RaiServiceCode as the command parameter.
            selectBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("BindingContext", source: checkBox));
            checkBox.Behaviors.Add(selectBehavior);

            // The designation fills the star column, and the check box sits in a fixed 50-unit
            // column on the right.
            var row = new Grid { Padding = 5, ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(50) } };
            row.Add(designation);
            row.Add(checkBox, 1);
            return row;
        });
        Content = codesView;

        ViewModel = addAdditionalServicesChildrenViewModel;
    }
}
