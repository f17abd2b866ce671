/*
 * Shows wound documentation: builds its XAML, hides the tab bar, turns off animated presentation
 * and keeps the given view model. Each appearance queues the delayed content view's load on the
 * main thread; back presses the base leaves unhandled go to the documentation view model's back
 * command.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Pages.Base;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class WoundDocumentationPage : TallevioContentPage
{
    public WoundDocumentationPage(WoundDocumentationViewModel woundDocumentationViewModel)
    {
        try
        {
            InitializeComponent();

        }

        catch (Exception ex)
        {
            // Logged, then rethrown, so a XAML load failure still aborts construction.
            Console.WriteLine(ex);
            throw;
        }

        // Header
        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);

        ViewModel = woundDocumentationViewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        MainThread.BeginInvokeOnMainThread(DelayedContentView.LoadView);
    }

    protected override bool OnBackButtonPressed()
    {
        var returnValue = base.OnBackButtonPressed();

        if (!returnValue)
        {
            if (ViewModel is BaseDocumentationViewModel baseDocumentationVM)
                baseDocumentationVM.BackPressedCommand.Execute(null);
        }

        // Always returns true, so the platform never performs its own back navigation from this
        // page.
        return true;
    }
}
