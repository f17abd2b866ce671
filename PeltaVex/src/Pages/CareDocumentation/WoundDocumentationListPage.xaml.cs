/*
 * Shows a wound documentation list: the constructor hides the shell tab bar and attaches the view
 * model, appearing loads the delayed content view through the main-thread dispatcher, and the back
 * button and item taps are forwarded to view model commands.
 */
using System;
using Microsoft.Maui.ApplicationModel;
using Sharpnado.Tabs;
using Microsoft.Maui.Controls;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Pages.Base;
using System.Linq;
using PeltaVex.Core.Models.DataBase;

namespace PeltaVex.Pages.CareDocumentation;

public partial class WoundDocumentationListPage : TallevioContentPage
{
    public WoundDocumentationListPage(WoundDocumentationListViewModel woundDocumentationListViewModel)
    {
        InitializeComponent();
        Shell.SetPresentationMode(this, PresentationMode.Animated);
        Shell.SetTabBarIsVisible(this, false);
        ViewModel = woundDocumentationListViewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        MainThread.BeginInvokeOnMainThread(() =>
        {
            DelayedContentView.LoadView();
        });
    }

    protected override bool OnBackButtonPressed()
    {
        var handled = base.OnBackButtonPressed();
        if (!handled)
        {
            // Only view models derived from BaseDocumentationViewModel receive the back press;
            // with any other view model it is simply swallowed.
            if (ViewModel is BaseDocumentationViewModel baseDocumentationViewModel)
                baseDocumentationViewModel.BackPressedCommand.Execute(null);
        }

        // Returning true in every case stops the platform's own back navigation.
        return true;
    }

    private async void CollectionView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (BindingContext is WoundDocumentationListViewModel woundDocumentationListViewModel)
        {
            var currentCollectionView = (CollectionView)sender;
            try
            {
                // Disabling the list blocks further taps while the awaited command runs; the
                // finally block re-enables it even if the command throws.
                currentCollectionView.IsEnabled = false;

                // Only the first selected item is used; an empty selection or a non-WoundDocu item
                // does nothing.
                if (e.CurrentSelection?.FirstOrDefault() is WoundDocu woundDocu)
                {
                    if (woundDocumentationListViewModel.SelectItemCommand.CanExecute(woundDocu))
                    {
                        await woundDocumentationListViewModel.SelectItemCommand.ExecuteAsync(woundDocu);
                    }
                }
            }
            finally
            {
                currentCollectionView.IsEnabled = true;
            }
        }
    }
}
