using System.Globalization;
using Microsoft.Extensions.DependencyInjection;
using PeltaVex.Converters;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.Models.Parameters.Navigation;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Popups;

/// <summary>
/// The popup's view: the medication list of the list view model (its MedicationList), one card
/// per medication made by the code-built template (MedicationItemTemplate), and a close button.
/// </summary>
public partial class MedicationListPopup
{
    public MedicationListPopup(MedicationListParameter parameter)
    {
        Resources.Add("medicationCheckedBackgroundConverter", new MedicationCheckedBackgroundConverter());
        Resources.Add("medicationReserveStrokeThicknessConverter", new MedicationReserveStrokeThicknessConverter());

        BindingContext = ServiceHelper.Services?.GetService<MedicationListViewModel>();
        // The view model is not a page's: it loads the list of the client opened last here.
        _ = (BindingContext as MedicationListViewModel)?.OnAppearing();

        MedicationCollectionView = new CollectionView
        {
            ItemTemplate = new DataTemplate(() => new MedicationItemTemplate { root = this }.LoadDataTemplate()),
            MaximumHeightRequest = 600,
        };
        MedicationCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "MedicationList");

        var closeButton = new Button { Text = AppResources.dialog_ok, HorizontalOptions = LayoutOptions.End };
        closeButton.Clicked += async (_, _) => await CloseAsync(new MedicationListPopupResult());

        Content = new VerticalStackLayout
        {
            Padding = 10,
            Spacing = 5,
            BackgroundColor = Colors.White,
            Children = { MedicationCollectionView, closeButton },
        };
    }

    private CollectionView MedicationCollectionView { get; }

    private sealed partial class MedicationItemTemplate
    {
        internal MedicationListPopup root;
    }

    /// <summary>
    /// The background of a card: marked while the medication is checked.
    /// </summary>
    private sealed class MedicationCheckedBackgroundConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is true ? AppColor("PrimarySelection", Colors.LightBlue) : AppColor("ItemBackground", Colors.White);
    }

    /// <summary>
    /// The frame of a card: thicker for a medication given when needed.
    /// </summary>
    private sealed class MedicationReserveStrokeThicknessConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is Medication medication && MedicationStatusColorConverter.IsReserve(medication) ? 2d : 1d;
    }
}
