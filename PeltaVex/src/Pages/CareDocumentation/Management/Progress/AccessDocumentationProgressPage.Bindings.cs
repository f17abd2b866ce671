/*
 * Connects the page's controls and the shell's title bar to its view model in code.
 * InitializeComponent builds the controls, then each binding is declared as a path on the view
 * model. BindingContext is set last, and the controls receive it from the page.
 */
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management.Progress;

public partial class AccessDocumentationProgressPage : TallevioContentPage
{
  public AccessDocumentationProgressPage(AccessDocumentationProgressViewModel viewModel)
  {
    InitializeComponent();

    this.Bind(TallevioShell.SetBackCommandProperty, nameof(viewModel.BackPressedCommand));
    // Title is empty when TryConvert fails or gives a null client; otherwise it shows Fullname.
    this.Bind(TallevioShell.TitleProperty, nameof(viewModel.CurrentClient), c => !c.TryConvert(out Client client) || client is null ? String.Empty : client.Fullname, fallbackValue: String.Empty);
    this.Bind(TallevioShell.SubtitleProperty, nameof(viewModel.CurrentClient), c => !c.TryConvert(out Client client) || client is null ? String.Empty : client.IdString, fallbackValue: String.Empty);
    this.Bind(TallevioShell.SetFunctionCommand1Property, nameof(viewModel.OpenSignaturePadCommand));
    // The first function command stays hidden once IsSigned is true, and also until the binding
    // resolves.
    this.Bind(TallevioShell.IsFunction1VisibleProperty, nameof(viewModel.IsSigned), convert: s => !s, fallbackValue: false);
    this.Bind(TallevioShell.SetFunctionCommand2Property, nameof(viewModel.OpenMessengerCommand));
    this.Bind(TallevioShell.SetFunctionCommand3Property, nameof(viewModel.AddDocumentCommand));
    this.Bind(TallevioShell.SetFunctionCommand4Property, nameof(viewModel.DoneCommand));

    CommonDataDatePicker.Bind(DatePicker.DateProperty, nameof(viewModel.SelectedDate));
    CommonDataDatePicker.Bind(DatePicker.MinimumDateProperty, nameof(viewModel.MinSelectedDate));
    CommonDataDatePicker.Bind(DatePicker.MaximumDateProperty, nameof(viewModel.MaxSelectedDate));

    CommonDataTimePicker.Bind(TimePicker.TimeProperty, nameof(viewModel.SelectedTime));

    CommonDataFlexLayout.Bind(BindableLayout.ItemsSourceProperty, nameof(viewModel.ProgressBricksList));

    ProgressTextEditor.Bind(Editor.MaxLengthProperty, nameof(viewModel.TextMaxLenght));
    // The dotted path reads Text1 from the nested CurrentProgress object.
    ProgressTextEditor.Bind(Editor.TextProperty, "CurrentProgress.Text1");

    AttachmentsButton.Bind(Button.CommandProperty, nameof(viewModel.ShowAttachmentsCommand));

    AttachmentsCountLabel.Bind(Label.TextProperty, "CurrentProgress.ImageCount");
    // Shown only for an int above zero, so a count of 0 or a non-int value hides the label.
    AttachmentsCountLabel.Bind(VisualElement.IsVisibleProperty, "CurrentProgress.ImageCount", convert: c => c is int count && count > 0, fallbackValue: false);

    BindingContext = viewModel;
  }
}
