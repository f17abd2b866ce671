/*
 * Sets up the urine test page by sharing one view model with the header and footer, keeping its
 * edit mode in step with the current tab page, and opening or closing the time and date picker
 * popups. Each picker popup opens from its button and closes once a value is picked.
 */
using Maui.Tabs.Abstracts;

using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Pages.Base;

using Footer = PeltaVex.Controls.FooterControl;
using Header = PeltaVex.Controls.HeaderControl;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class UrineTestPage : TallevioContentPage
{
    public UrineTestPage()
    {
        InitializeComponent();
        BindingContext = Model<UrineTestViewModel>();

        #region Header, Footer

        Header.BindingContext = BindingContext;

        Footer.BindingContext = BindingContext;

        #endregion

        #region Edit Mode

        // Copy the value once now, because the handler below only runs on later property changes.
        BindingContext.IsEditMode = Page.CurrentTabViewPage.IsEditMode;
        Page.CurrentTabViewPage.PropertyChanged += CurrentTabViewPage_PropertyChanged;

        void CurrentTabViewPage_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Edit mode is re-read only when the tab page's CurrentPage changes; other property
            // notifications are ignored.
            if (e.PropertyName == nameof(ObservableViewPage.CurrentPage))
            {
                BindingContext.IsEditMode = Page.CurrentTabViewPage.IsEditMode;
            }
        }

        #endregion

        #region Time Select

        // Picking a time hides the popup, so one selection closes it.
        TimePicker.SelectedTimeChanged += (_, _) => TimePopup.IsVisible = false;

        TimeButton.Clicked += (_, _) => TimePopup.IsVisible = true;

        #endregion

        #region Date Select

        // Works like the time popup: a date change closes it and the button reopens it.
        DatePicker.DateChanged += (_, _) => DatePopup.IsVisible = false;

        DateButton.Clicked += (_, _) => DatePopup.IsVisible = true;

        #endregion
    }
}
