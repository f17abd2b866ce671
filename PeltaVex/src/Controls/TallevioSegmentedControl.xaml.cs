/*
 * Keeps a single selection among segment items in sync across three inputs: a tapped item, the
 * SelectedItem property and the SelectedValue id string. Taps arrive through ItemTappedCommand and
 * set SelectedItem. A SelectedItem change updates the items' IsSelected flags, copies the item's
 * Id into SelectedValue and runs SelectionChangedCommand. A SelectedValue change looks up the item
 * with that Id and feeds it back into SelectedItem. _previousSelectedItem is the state shared
 * between these paths, so the old segment can be cleared.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;

namespace PeltaVex.Controls;

public partial class TallevioSegmentedControl : ContentView
{
    /// <summary>
    /// When the collection is replaced, OnItemsChanged moves the CollectionChanged subscription
    /// from the old collection to the new one.
    /// </summary>
    public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
        nameof(Items),
        typeof(ObservableCollection<SegmentedControlItem>),
        typeof(TallevioSegmentedControl),
        null,
        BindingMode.OneWay,
        propertyChanged: OnItemsChanged,
        defaultValueCreator: _ => new ObservableCollection<SegmentedControlItem>());

    /// <summary>
    /// This property has no change callback; its side effects run from OnPropertyChanged.
    /// </summary>
    public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
        nameof(SelectedItem),
        typeof(SegmentedControlItem),
        typeof(TallevioSegmentedControl),
        null,
        BindingMode.TwoWay);

    public static readonly BindableProperty SelectedValueProperty = BindableProperty.Create(
        nameof(SelectedValue),
        typeof(string),
        typeof(TallevioSegmentedControl),
        null,
        BindingMode.TwoWay,
        propertyChanged: OnSelectedValueChanged);

    public static readonly BindableProperty SelectionChangedCommandProperty = BindableProperty.Create(
        nameof(SelectionChangedCommand),
        typeof(ICommand),
        typeof(TallevioSegmentedControl),
        null,
        BindingMode.OneWay);

    /// <summary>
    /// Holds the last selected item so its IsSelected flag can be turned off when the selection
    /// moves or is cleared.
    /// </summary>
    private SegmentedControlItem? _previousSelectedItem;

    public TallevioSegmentedControl()
    {
        InitializeComponent();
        ItemTappedCommand = new Command<SegmentedControlItem>(OnItemTapped);
    }

    public ObservableCollection<SegmentedControlItem> Items
    {
        get => (ObservableCollection<SegmentedControlItem>)GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }

    private static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not TallevioSegmentedControl control)
            return;

        // Unsubscribing here stops a replaced collection from still calling into this control.
        if (oldValue is ObservableCollection<SegmentedControlItem> oldCollection)
            oldCollection.CollectionChanged -= control.OnItemsCollectionChanged;

        if (newValue is ObservableCollection<SegmentedControlItem> newCollection)
            newCollection.CollectionChanged += control.OnItemsCollectionChanged;
    }

    private void OnItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Không cần sync nữa vì Items đã được bind trực tiếp đến ItemsContainer
    }

    public SegmentedControlItem? SelectedItem
    {
        get => (SegmentedControlItem?)GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    public string? SelectedValue
    {
        get => (string?)GetValue(SelectedValueProperty);
        set => SetValue(SelectedValueProperty, value);
    }

    public ICommand SelectionChangedCommand
    {
        get => (ICommand)GetValue(SelectionChangedCommandProperty);
        set => SetValue(SelectionChangedCommandProperty, value);
    }

    public ICommand ItemTappedCommand { get; }

    /// <summary>
    /// A SelectedValue change also reaches UpdateSelectedItemFromValue through its own property
    /// callback. The item != SelectedItem guard there keeps the second pass from assigning again.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == nameof(SelectedItem))
        {
            OnSelectedItemChanged();
        }
        else if (propertyName == nameof(SelectedValue))
        {
            UpdateSelectedItemFromValue();
        }
    }

    private void OnItemTapped(SegmentedControlItem? item)
    {
        if (item == null)
            return;

        // Nếu tap vào item đã chọn, bỏ chọn nó
        SelectedItem = SelectedItem == item ? null : item;
    }

    private void OnSelectedItemChanged()
    {
        // Update IsSelected state
        if (_previousSelectedItem != null && _previousSelectedItem != SelectedItem)
        {
            _previousSelectedItem.IsSelected = false;
        }

        if (SelectedItem != null)
        {
            SelectedItem.IsSelected = true;
            // Writing SelectedValue re-enters UpdateSelectedItemFromValue. The lookup finds this
            // same item, so nothing is reassigned and the loop ends.
            SelectedValue = SelectedItem.Id;
        }
        else
        {
            SelectedValue = null;
        }

        _previousSelectedItem = SelectedItem;

        // Execute command
        if (SelectionChangedCommand?.CanExecute(SelectedItem) == true)
        {
            SelectionChangedCommand.Execute(SelectedItem);
        }
    }

    private static void OnSelectedValueChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is TallevioSegmentedControl control)
        {
            control.UpdateSelectedItemFromValue();
        }
    }

    private void UpdateSelectedItemFromValue()
    {
        // Both null and an empty string clear the selection.
        if (string.IsNullOrEmpty(SelectedValue))
        {
            SelectedItem = null;
            return;
        }

        // For example, with Ids "a" and "b" and SelectedValue "b", item b is selected. With
        // duplicate Ids the first match wins. With no match the current selection is left as it
        // is.
        var item = Items.FirstOrDefault(i => i.Id == SelectedValue);
        if (item != null && item != SelectedItem)
        {
            SelectedItem = item;
        }
    }

    // Public methods for easier manipulation
    public void AddItem(string id, string text, string? icon = null)
    {
        // The new item is only appended; it is not selected.
        var item = new SegmentedControlItem
        {
            Id = id,
            Text = text,
            Icon = icon
        };
        Items.Add(item);
        // Không cần sync vì Items đã được bind trực tiếp
    }

    public void ClearSelection()
    {
        SelectedItem = null;
    }

    public void ClearItems()
    {
        Items.Clear();
        // Setting SelectedItem to null after Clear makes OnSelectedItemChanged reset the removed
        // item's flag and set SelectedValue to null.
        SelectedItem = null;
    }
}
