using Android.Provider;
using PeltaVex.Core.Converters;
using PeltaVex.Core.Extensions;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models;
using PeltaVex.Core.ViewModels;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Localization;
using PeltaVex.Infrastructure.Models;
using PeltaVex.Pages.Base;
#if ANDROID
using Android.OS;
#endif

namespace PeltaVex.Pages;

public partial class ClientOverviewPage : TallevioContentPage
{
    private async void Grid_Download_Click(object sender)
    {
        // Download overview documents only when online
        if (!App.IsOnline())
            return;

        if (sender != null)
        {
            var clientCareDocumentation = ((sender as Border)?.BindingContext as ClientCareDocumentation);
            if (clientCareDocumentation == null)
                clientCareDocumentation = ((sender as Grid)?.BindingContext as ClientCareDocumentation);

            if (clientCareDocumentation != null)
            {
                var imageType = Models.LegacyMigration.ClientCareDocumentationType.All;
                switch (clientCareDocumentation.DocumentationType)
                {
                    case Infrastructure.Enums.CareDocumentationType.Needs:
                    case Infrastructure.Enums.CareDocumentationType.Performance:
                    case Infrastructure.Enums.CareDocumentationType.BodyCare:
                    case Infrastructure.Enums.CareDocumentationType.Nutrition:
                    case Infrastructure.Enums.CareDocumentationType.Vacation:
                        imageType = Models.LegacyMigration.ClientCareDocumentationType.AlternativeDokumentationDialog;
                        break;
                    case Infrastructure.Enums.CareDocumentationType.Wunschprotokoll:
                        imageType = Models.LegacyMigration.ClientCareDocumentationType.Wunschprotokoll;
                        break;
                    default:
                        break;
                }

                var page = new ClientCareDocumentationImageViewPage(clientCareDocumentation.IdClientCareDocumentationLocal, imageType);
                await Navigation.PushAsync(page);

                page.BindingContext = clientCareDocumentation;
            }
        }
    }
}
