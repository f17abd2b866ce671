/*
 * Exercises a client's progress reports on a signed-in host: the list, new and edited reports,
 * attachments, the signature pad, the wound-documentation category and the save rules. Each test
 * has its own temp folder for generated files, created before the device starts. DisposeAsync
 * deletes the folder, with its contents, after the device is disposed. Tap, AddAttachment and
 * OpenReportForm wrap console commands, and Stored reads filtered rows from the local database, so
 * they can be compared with the server store's rows and pictures. Photo writes a JPEG of a given
 * size, which the console's file command then offers to the attachment picker.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Views;
using PeltaVex.Backend;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Parameters;
using PeltaVex.Infrastructure.Models.Popup;
using PeltaVex.Infrastructure.ViewModelParameters;
using PeltaVex.Pages.CareDocumentation;
using PeltaVex.Pages.CareDocumentation.Management.Progress;
using PeltaVex.Popups;
using SkiaSharp;

namespace PeltaVex.Tests;

/// <summary>
/// A client's progress reports in the program on the device
/// stand-in, logged in against the server stand-in: the list, a new report with its catchphrase,
/// text brick and attachment, an edit, and the rules of saving.
/// </summary>
public sealed class ProgressTests : IAsyncLifetime
{
    /// <summary>
    /// Patient 101's seed holds exactly one report, which several tests rely on.
    /// </summary>
    private const int PatientId = 101;
    /// <summary>
    /// A GUID in the folder name gives every test instance its own directory.
    /// </summary>
    private readonly string _files = Path.Combine(Path.GetTempPath(), $"peltavex-progress-{Guid.NewGuid():N}");
    private SignedInHost _device;
    private HostConsole _host;

    public async Task InitializeAsync()
    {
        Directory.CreateDirectory(_files);
        _device = await SignedInHost.StartLoggedInAsync();
        _host = _device.Host;
    }

    public async Task DisposeAsync()
    {
        await _device.DisposeAsync();
        // Deleted after the device is disposed; passing true also removes the files inside.
        Directory.Delete(_files, true);
    }

    [Fact]
    public async Task A_new_report_with_catchphrase_brick_and_photo_is_stored_listed_and_uploaded_with_its_file()
    {
        await OpenList();
        Assert.Contains("Klientin wach und orientiert.", _host.Render());

        // The first image button on the list opens an empty report form.
        await Tap("image button", 1);
        Assert.IsType<ProgressPage>(_host.CurrentPage);
        // Picking Category entry 2 gives the catchphrase "Schmerz" checked below.
        await _host.Execute($"pick {_host.Find("picker \"Category\"")} 2");
        await _host.Execute($"type {_host.Find("editor")} Verband neu angelegt");
        // Tapping a text brick appends it after a comma, giving "Verband neu angelegt, Keine
        // Besonderheiten."
        await Tap("Keine Besonderheiten.");
        // A photo of 3000 x 1000 pixels is stored at most 1920 pixels wide.
        await _host.Execute($"file {Photo(3000, 1000)}");
        // The file command prepares the file the picker will return, and AddAttachment then
        // chooses the picture entry.
        await AddAttachment(AppResources.selectfile_popup_addpicture);
        Assert.True(await _host.WaitForTextAsync("Attachments: 1"), _host.Render());
        await Tap("image button", 3); // done

        Assert.True(await TestDevice.Until(() => _host.CurrentPage is ProgressListPage), _host.Render());
        Assert.True(await _host.WaitForTextAsync("Verband neu angelegt, Keine Besonderheiten."), _host.Render());
        // Ext1 may hold either the local id or the server id of the catchphrase, so both are
        // matched.
        var progress = Assert.Single(await Stored<Progress>(p => p.Text1 == "Verband neu angelegt, Keine Besonderheiten."));
        Assert.Equal("Schmerz", (await Stored<Catchphrase>(c => c.Id == progress.Ext1 || c.ServerId == progress.Ext1)).Single().Designation);
        var image = Assert.Single(await Stored<ImageDocument>(i => i.ProgressId == progress.Id));
        // 3000 by 1000 is scaled to a width of 1920.
        Assert.Equal(1920, SKBitmap.Decode(image.ImageBytes).Width);

        var store = _device.Server.Store();
        var row = Assert.Single(store.Rows("verlauf"), r => (string)r["text1"] == progress.Text1);
        // The uploaded picture is linked to the server row's id, and its bytes equal the stored,
        // already scaled image.
        var picture = Assert.Single(store.Pictures(), p => p.ProgressId == (int)row["id"]);
        Assert.Equal(image.ImageBytes, picture.Bytes);

        // Edited before the device has its server id, it changes the row it was uploaded as.
        await _host.Execute($"tap {_host.Find("Verband neu angelegt")}");
        // The new text replaces the editor's content before saving again.
        await _host.Execute($"type {_host.Find("editor")} Verband neu angelegt, trocken.");
        await Tap("image button", 3);
        Assert.True(await TestDevice.Until(() => _host.CurrentPage is ProgressListPage), _host.Render());
        // The edited report still has the server id of the first upload.
        Assert.Equal((int)row["id"], (int)Assert.Single(_device.Server.Store().Rows("verlauf"), r => ((string)r["text1"]).StartsWith("Verband neu"))["id"]);
    }

    [Fact]
    public async Task A_report_opened_from_the_list_is_saved_under_its_id_and_uploaded_again()
    {
        await OpenList();
        // The one seeded report of the patient, read before it is edited.
        var seeded = Assert.Single(await Stored<Progress>(p => p.PatientId == PatientId));

        await _host.Execute($"tap {_host.Find("Klientin wach und orientiert.")}");
        Assert.IsType<ProgressPage>(_host.CurrentPage);
        // The form opens with the report's category, Mobilität, preselected.
        Assert.Contains("picker \"Category\": Mobilität", _host.Render());
        await _host.Execute($"type {_host.Find("editor")} Klientin wach, Medikamente verweigert.");
        await Tap("image button", 3);

        Assert.True(await TestDevice.Until(() => _host.CurrentPage is ProgressListPage), _host.Render());
        var edited = Assert.Single(await Stored<Progress>(p => p.PatientId == PatientId));
        // Saving keeps the local id, and IsChanged false shows the change has been uploaded.
        Assert.Equal(seeded.Id, edited.Id);
        Assert.Equal("Klientin wach, Medikamente verweigert.", edited.Text1);
        Assert.False(edited.IsChanged);
        // The server row found by the seeded ServerId carries the new text.
        Assert.Equal("Klientin wach, Medikamente verweigert.",
            (string)Assert.Single(_device.Server.Store().Rows("verlauf"), r => (int)r["id"] == seeded.ServerId)["text1"]);
    }

    [Fact]
    public async Task An_attachment_removed_while_editing_a_report_is_gone_from_it()
    {
        await OpenReportForm(new AddProgressInfo { Mode = AddProgressMode.New });
        await _host.Execute($"type {_host.Find("editor")} Zwei Fotos der Wunde");
        // Two photos with distinct names are attached, one after the other.
        foreach (var name in new[] { "front.jpg", "back.jpg" })
        {
            await _host.Execute($"file {Photo(40, 30, name)}");
            await AddAttachment(AppResources.selectfile_popup_addpicture);
        }
        await Tap("image button", 3);
        Assert.True(await _host.WaitForTextAsync("Attachments: 2"), _host.Render());

        await _host.Execute($"tap {_host.Find("Zwei Fotos der Wunde")}");
        await Tap("button: Attachments: 2");
        await Tap("image button"); // removes front.jpg
        await Tap("button: Done");
        // Saving after the removal must leave only back.jpg stored for the report.
        await Tap("image button", 3);

        Assert.True(await TestDevice.Until(() => _host.CurrentPage is ProgressListPage), _host.Render());
        var progress = Assert.Single(await Stored<Progress>(p => p.Text1 == "Zwei Fotos der Wunde"));
        Assert.Equal("back.jpg", Assert.Single(await Stored<ImageDocument>(i => i.ProgressId == progress.Id)).Name);
    }

    [Fact]
    public async Task A_report_written_for_a_wound_is_stored_under_the_wound_documentation_category()
    {
        // Wounddocu mode with wound number 1 is expected to store the wound-documentation
        // catchphrase.
        await OpenReportForm(new AddProgressInfo { Mode = AddProgressMode.Wounddocu, WounddocuNumber = 1 });
        await _host.Execute($"type {_host.Find("editor")} Wunde gereinigt");
        await Tap("image button", 3);

        Assert.True(await TestDevice.Until(() => _host.CurrentPage is ProgressListPage), _host.Render());
        var progress = Assert.Single(await Stored<Progress>(p => p.Text1 == "Wunde gereinigt"));
        Assert.Equal(AppResources.wounddocu_catch_phrase, Assert.Single(await Stored<Catchphrase>(c => c.Id == progress.Ext1 || c.ServerId == progress.Ext1)).Designation);
    }

    [Fact]
    public async Task A_report_time_in_the_future_is_set_back_to_now()
    {
        await OpenReportForm(new AddProgressInfo { Mode = AddProgressMode.New });
        var viewModel = (ProgressViewModel)_host.CurrentPage.BindingContext;

        // Set on the dispatcher; tomorrow must come back as today, together with the future-time
        // toast.
        HostConsole.Dispatcher.Invoke(() => viewModel.SelectedDate = DateTime.Today.AddDays(1));

        Assert.Equal(DateTime.Today, viewModel.SelectedDate.Date);
        Assert.True(await TestDevice.Until(() => Toast.Last?.Text == AppResources.toast_featureTime));
    }

    [Fact]
    public async Task A_file_over_ten_megabytes_is_refused_with_its_message()
    {
        await OpenReportForm(new AddProgressInfo { Mode = AddProgressMode.New });
        var file = Path.Combine(_files, "scan.pdf");
        // 10 × 1024 × 1024 + 1024 = 10,486,784 bytes, just over ten megabytes.
        await File.WriteAllBytesAsync(file, new byte[10 * 1024 * 1024 + 1024]);

        await _host.Execute($"file {file}");
        await AddAttachment(AppResources.selectfile_popup_addfile);

        Assert.True(await TestDevice.Until(() => Toast.Last?.Text == AppResources.toast_attachment_size_is_too_big));
        // The refused file must not be added to the report's images.
        Assert.Empty(((ProgressViewModel)_host.CurrentPage.BindingContext).CurrentProgress.Images);
    }

    [Fact]
    public async Task A_report_is_not_saved_unsigned_where_a_signature_is_required_nor_with_under_ten_characters()
    {
        await OpenReportForm(new AddProgressInfo { Mode = AddProgressMode.New, IsSignatureRequired = true });
        var viewModel = (ProgressViewModel)_host.CurrentPage.BindingContext;
        await _host.Execute($"type {_host.Find("editor")} Klientin schläft ruhig.");

        // The first save is refused for the missing signature. IsSigned is then set directly, and
        // the five-character "ruhig" is refused by the minimum-length dialog.
        await Tap("image button", 3);
        Assert.True(await TestDevice.Until(() => Toast.Last?.Text == AppResources.signature_required_message));

        viewModel.IsSigned = true;
        await _host.Execute($"type {_host.Find("editor")} ruhig");
        await Tap("image button", 3);
        Assert.True(await _host.WaitForTextAsync(AppResources.dialog_minimumlength), _host.Render());

        // Neither attempt stored anything: the patient still has only the seeded report, and the
        // form stays open.
        Assert.Single(await Stored<Progress>(p => p.PatientId == PatientId));
        Assert.IsType<ProgressPage>(_host.CurrentPage);
    }

    [Fact]
    public async Task A_report_where_a_signature_is_required_is_saved_after_signing_with_its_signature()
    {
        await OpenReportForm(new AddProgressInfo { Mode = AddProgressMode.New, IsSignatureRequired = true });
        await _host.Execute($"type {_host.Find("editor")} Klientin schläft ruhig.");
        // The signature icon is found by its "tap: (image" label.
        await Tap("tap: (image"); // the signature icon
        // The DrawingView is used through IGraphicsView to feed touch points to the pad.
        IGraphicsView pad = Assert.IsType<SignaturePadPopup>(_host.CurrentPage).GetVisualTreeDescendants().OfType<DrawingView>().Single();
        await HostConsole.Dispatcher.InvokeAsync(() =>
        {
            // Start, drag and end points form one stroke, so the pad has a drawing to save.
            pad.StartInteraction([new(10, 10)]);
            pad.DragInteraction([new(60, 40)]);
            pad.EndInteraction([new(120, 20)], true);
            return Task.FromResult(0);
        });
        await Tap($"button: {AppResources.dialog_ok}");
        await Tap("image button", 3); // done

        Assert.True(await TestDevice.Until(() => _host.CurrentPage is ProgressListPage), _host.Render());
        var progress = Assert.Single(await Stored<Progress>(p => p.Text1 == "Klientin schläft ruhig."));
        var signature = Assert.Single(await Stored<ImageDocument>(i => i.ProgressId == progress.Id));
        // The signature is stored as progress_signature.jpg, and its bytes must decode as JPEG.
        Assert.Equal("progress_signature.jpg", signature.Name);
        Assert.Equal(SKEncodedImageFormat.Jpeg, SKCodec.Create(new MemoryStream(signature.ImageBytes)).EncodedFormat);
        // SequenceEqual compares the uploaded bytes with the stored signature.
        Assert.Contains(_device.Server.Store().Pictures(), p => p.Bytes.SequenceEqual(signature.ImageBytes));
    }

    [Fact]
    public async Task The_modal_form_takes_a_brick_from_its_XAML_template_and_saves_the_report()
    {
        await OpenList();
        // The modal form opens over the list, and its done button is the second image button.
        await _device.Open<ModalProgressViewModel, AddProgressInfo>(new AddProgressInfo { Mode = AddProgressMode.New });
        Assert.IsType<ModalProgressPage>(_host.CurrentPage);
        await _host.Execute($"type {_host.Find("editor")} Nachtruhe ohne Unterbruch");
        await Tap("Keine Besonderheiten.");
        await Tap("image button", 2); // done

        Assert.True(await TestDevice.Until(() => _host.CurrentPage is ProgressListPage), _host.Render());
        Assert.Single(await Stored<Progress>(p => p.Text1 == "Nachtruhe ohne Unterbruch, Keine Besonderheiten."));
    }

    [Fact]
    public async Task The_list_popup_shows_the_reports_of_one_wound()
    {
        var dialogs = _device.Get<ITallevioDialogService>();
        await HostConsole.Dispatcher.InvokeAsync(async () =>
        {
            // Shows the reports of wound 2 of patient 102; the host settles afterwards.
            await dialogs.ShowProgressListPopup(new ProgressListPopupOptions { PatientId = 102, WoundNumber = 2 });
            return 0;
        });
        await _host.SettleAsync();

        Assert.IsType<ProgressListPopup>(_host.CurrentPage);
        Assert.True(await _host.WaitForTextAsync("Verband gewechselt, Wunde sauber."), _host.Render());
        await Tap($"button: {AppResources.dialog_ok}");
        // OK closes the popup, so it is no longer the current page.
        Assert.IsNotType<ProgressListPopup>(_host.CurrentPage);
    }

    private Task OpenList() => _device.Open<ProgressListViewModel>(PatientId);

    /// <summary>
    /// The list is opened first, so after saving the form the host is back on the list page.
    /// </summary>
    private async Task OpenReportForm(AddProgressInfo info)
    {
        await OpenList();
        await _device.Open<ProgressViewModel, AddProgressInfo>(info);
    }

    /// <summary>The add-document button, and the menu entry in its action sheet.</summary>
    private async Task AddAttachment(string menuEntry)
    {
        // The second image button is the add-document button. The action sheet must appear before
        // an entry is answered.
        await Tap("image button", 2);
        Assert.True(await _host.WaitForTextAsync("[actionsheet]"), _host.Render());
        await _host.Execute($"answer {menuEntry}");
        await _host.SettleAsync();
    }

    private async Task Tap(string text, int occurrence = 1)
    {
        var number = _host.Find(text, occurrence);
        // Find returns zero or less for a missing control; the failure message includes the
        // rendered screen.
        Assert.True(number > 0, $"no control '{text}' on the screen:\n{_host.Render()}");
        await _host.Execute($"tap {number}");
        await _host.SettleAsync();
    }

    /// <summary>
    /// Loads every row of T from the local database and filters them in memory.
    /// </summary>
    private async Task<List<T>> Stored<T>(Func<T, bool> match) where T : class, new() =>
        (await _device.Get<IDatabaseService>().GetAllAsync<T>()).Where(match).ToList();

    private string Photo(int width, int height, string name = "wound.jpg")
    {
        var path = Path.Combine(_files, name);
        using var bitmap = new SKBitmap(width, height);
        // A solid fill, encoded as JPEG at quality 80, gives a valid image of the requested size.
        bitmap.Erase(SKColors.IndianRed);
        using var stream = File.Create(path);
        bitmap.Encode(stream, SKEncodedImageFormat.Jpeg, 80);
        return path;
    }
}
