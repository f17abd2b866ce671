namespace PeltaVex.Pages.Base;

/// <summary>
/// A page whose content is one table; subclasses fill <see cref="Table"/> in
/// <see cref="OnViewModelSet"/>, when their view model is there.
/// </summary>
public class BaseTablePage : TallevioContentPage
{
    protected TableView Table { get; }

    public BaseTablePage()
    {
        Table = new TableView { Intent = TableIntent.Settings };
        Content = Table;
    }

    protected virtual Task OnViewModelSet() => Task.CompletedTask;

    protected override async void OnViewModelChanged()
    {
        base.OnViewModelChanged();
        await OnViewModelSet();
    }
}
