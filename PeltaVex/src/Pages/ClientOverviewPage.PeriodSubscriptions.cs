/*
 * Sets up the client overview page by subscribing to streams from its view model and the messaging
 * service. Property changes on period items can open an edit popup. An attempt to move off a
 * closed period shows a notice and writes captured values back. IsOpenedChild changes rebuild the
 * displayed period list. Files added to UploadedFiles are attached to the periods that reference
 * them, and incoming photo messages become Uploading documentation handed to the view model.
 */
using CommunityToolkit.Maui.Views;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Models;
using PeltaVex.Infrastructure.Services;
using PeltaVex.Mobile.Messages;
using PeltaVex.Pages.Base;
using PeltaVex.Services.Auth;
using PeltaVex.Services.DeviceWiker;
using PeltaVex.Services.Messaging;
using PeltaVex.ViewModels;
using PeltaVex.ViewModels.Base;
using PeltaVex.ViewModels.ClientPopup;
using System.Reactive.Linq;

namespace PeltaVex.Pages;

public partial class ClientOverviewPage : TallevioContentPage
{
    private ClientOverviewPageViewModel _viewModel;

    public ClientOverviewPage(ClientOverviewPageViewModel vm)
    {
        // BindingContext is set before InitializeComponent, so bindings created while the page is
        // built attach to this view model from the start.
        BindingContext = vm;
        InitializeComponent();
        _viewModel = vm;

        // Reads Weather once during construction; an exception from it is logged and does not stop
        // the page from being built.
        PopulateWeather();

        var dialogService = App.Services.GetRequiredService<IDialogService>();

        // Any item property change whose name contains neither IsOpenedChild nor Badges opens the
        // edit popup for that item's documentation. IsOpenedChild changes are handled by the
        // subscription further down.
        _viewModel.AllPeriods.OnItemPropertyChanged()
            .Where(x => !x.EventArgs.PropertyName!.Contains("IsOpenedChild") && !x.EventArgs.PropertyName!.Contains("Badges"))
            .Subscribe(x =>
            {
                x.EventArgs.PropertyName.ToLog();
                var popup = new EditClientCareDocumentationPopup(x.Sender.ClientCareDocumentation, _viewModel.SelectedClient, dialogService);
                this.ShowPopup(popup);
            });

        // The chain continues only when CurrentPeriod is about to change on an item whose
        // documentation is not editable and is not the current documentation period.
        _viewModel.AllPeriods
            .OnItemPropertyChanging()
            .Select(evt =>
            {
                // The snapshot is taken on the changing event, before CurrentPeriod is replaced.
                // Select runs ahead of the filters, so SelectDocumentationPeriod is called for
                // every changing event, including ones that are later dropped.
                return new
                {
                    BefotreIsEditable = _viewModel.CheckIfDocumentationPeriodEditable(evt.Sender.ClientCareDocumentation),
                    CurrentIsSelected = _viewModel.CurrentDocumentationPeriod.ClientCareDocumentation == evt.Sender.ClientCareDocumentation,
                    Selector = _viewModel.SelectDocumentationPeriod(evt.Sender.ClientCareDocumentation),
                    Before = evt.Sender.ClientCareDocumentation,
                    BeforeBadge = evt.Sender.ClientCareDocumentation.BadgeValue,
                    BeforeType = evt.Sender.ClientCareDocumentation.DocumentationType,
                    After = evt.Sender.CurrentPeriod.ClientCareDocumentation,
                    AfterBadge = evt.Sender.CurrentPeriod.ClientCareDocumentation.BadgeValue,
                    AfterType = evt.Sender.CurrentPeriod.ClientCareDocumentation.DocumentationType,
                    PropertyName = evt.EventArgs.PropertyName,

                };
            })
            .Where(x => x.PropertyName is nameof(AllCareDocumentationPeriodViewModel.CurrentPeriod))
            .Where(x => x.BefotreIsEditable == false)
            .Where(x => x.CurrentIsSelected == false)
            .Subscribe(x =>
            {
                // The notice stays up for 2 * 1000 = 2000 milliseconds.
                dialogService.ShowTopBarNotification(new[] { "The care documentation period is closed. You are unable to edit the contents" }, Infrastructure.Enums.TopBarNotificationLevel.Information, 2 * 1000);
                // Waits until CurrentPeriod has changed on the selector, then writes the captured
                // documentation, badge and type back into the object captured as After.
                x.Selector.AfterPropertyChanged(nameof(AllCareDocumentationPeriodViewModel.CurrentPeriod), _ =>
                {
                    x.After.ClientCareDocumentation = x.Before;
                    x.After.BadgeValue = x.BeforeBadge;
                    x.After.DocumentationType = x.BeforeType;
                });
            });

        _viewModel.AllPeriods.OnItemPropertyChanged()
           .Where(x => x.EventArgs.PropertyName is nameof(ClientCareDocumentation.IsOpenedChild))
           .Subscribe(x =>
           {
               x.Sender.ClientCareDocumentation.IsOpenedChild.ToLog();
               // Registers a callback for the IsOpenedChild property on this documentation; the
               // callback rebuilds DisplayedPeriods from AllPeriods.
               x.Sender.ClientCareDocumentation.AfterPropertyChanged(nameof(ClientCareDocumentation.IsOpenedChild), x =>
               {
                   x.ToLog();
                   // Entries with no ParentDocumentationId are always kept. A child stays only
                   // while IsOpenedChild is true, so a closed child is removed and reappears after
                   // reopening. Results are ordered by ascending badge value of their current
                   // period.
                   _viewModel.DisplayedPeriods = _viewModel.AllPeriods
                       .TransformWithAutoRefresh(x => x.ClientCareDocumentation.ParentDocumentationId)
                       .TransformWithSelector(_viewModel.SelectDocumentationPeriod)
                       .RemoveIf(x => x.ClientCareDocumentation.ParentDocumentationId is not null && x.ClientCareDocumentation.IsOpenedChild == false)
                       .Sort(SortExpressionComparer<AllCareDocumentationPeriodViewModel>.Ascending(x => x.CurrentPeriod.ClientCareDocumentation.BadgeValue));
               });
           });

        _viewModel.UploadedFiles
           .Connect()
           .OnItemAdded(documentation =>
           {
               // Only ClientCareDocumentation items are attached; other items are ignored.
               if (documentation is not ClientCareDocumentation doc)
               {
                   return;
               }

               // Matches by reference against each period's current, previous and next
               // documentation, so one document can be attached to several periods.
               var currentPeriods = _viewModel.AllPeriods.Items.Where(
                   x => x.CurrentPeriod.ClientCareDocumentation == doc
                      || x.PreviousPeriod.ClientCareDocumentation == doc
                      || x.NextPeriod.ClientCareDocumentation == doc
                   );

               foreach (var period in currentPeriods)
               {
                   period.AllAssignableDocuments.Add(doc);
                   var id = doc.Id;
                   doc.AfterPropertyChanged(nameof(ClientCareDocumentation.DocumentationType), (nouvelle) =>
                   {
                       // Uploaded and Uploading keep the document attached. Any other type removes
                       // it from UploadedFiles and from this period's assignable list.
                       if (nouvelle.DocumentationType is not CareDocumentationType.Uploaded and not CareDocumentationType.Uploading)
                       {
                           _viewModel.UploadedFiles.Remove(doc);
                           period.AllAssignableDocuments.Remove(doc);
                       }
                   });
               }
           })
           .DisposeMany()
           .Subscribe();

        var messaging = App.Services.GetRequiredService<IMessagingService>();
        var auth = App.Services.GetRequiredService<IAuthenticationService>() as MobileAuthenticationService;
        var device = App.Services.GetRequiredService<IDeviceWikerService>();

        messaging.MessageReceived.Subscribe(x =>
        {
            x.LogObject();
            if (x is PhotoReceived photo)
            {
                // TimeTaken arrives as milliseconds since the Unix epoch, so 1000 means 1970-01-01
                // 00:00:01 UTC. A photo is skipped if an uploaded photo has exactly that time.
                var alreadyReceived = vm.UploadedFiles.Items
                    .Where(q => q.Document is PhotoDocument ph && ph.TimeTaken == DateTimeOffset.UnixEpoch.AddMilliseconds(photo.TimeTaken))
                    .Any();

                if (alreadyReceived)
                {
                    return;
                }

                // The photo starts as Uploading, the state the UploadedFiles handler keeps
                // attached. DutyLogId and VisitId both take the selected visit's Id and are null
                // when no visit is selected.
                ClientCareDocumentation documentation = new()
                {
                    UploadedBy = auth!.UserId,
                    UploadedFrom = device.GetAppInstallationIdOrNull(),
                    DocumentationType = CareDocumentationType.Uploading,
                    Document = new PhotoDocument
                    {
                        PhotoName = photo.Description ?? "Photo",
                        Base64Image = photo.DataBase64!,
                        UploadedBy = auth!.UserId,
                        UploadedFrom = device.GetAppInstallationIdOrNull(),
                        TimeTaken = DateTimeOffset.UnixEpoch.AddMilliseconds(photo.TimeTaken)
                    },
                    CreatedOn = DateTimeOffset.Now,
                    DutyLogId = vm.SelectedVisit?.Id,
                    VisitId = vm.SelectedVisit?.Id,
                };

                vm.AddOfflineFile(documentation, photo.FilesToUpload!);
            }
        });
    }

    /// <summary>
    /// Reads the Weather property and discards the value; a thrown exception is reduced to a logged
    /// message.
    /// </summary>
    public void PopulateWeather()
    {
        try
        {
            var c = _viewModel.Weather;
        }
        catch (Exception ex)
        {
            ex.Message.ToLog();
        }
 
    }
}
