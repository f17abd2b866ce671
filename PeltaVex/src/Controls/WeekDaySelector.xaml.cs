/*
 * A horizontal day picker that keeps a two-way bindable nullable SelectedDay in sync with a list
 * of DayItem entries: an "all" entry followed by Monday to Sunday. A change to SelectedDay reaches
 * OnPropertyChanged, which finds the matching item and assigns SelectedDayItem. That setter moves
 * the IsSelected flag, writes the day back and scrolls the item into view. Taps arrive through
 * ItemTappedCommand, which sets SelectedDay and, for the "all" entry, also runs AllTappedCommand.
 */
using System; using System.Collections.ObjectModel; using System.Linq; using Microsoft.Maui.Controls; using PeltaVex.Core.Localization; using System.Threading.Tasks; using PeltaVex.Converters;
namespace PeltaVex.Controls;
public partial class WeekDaySelector
{
    /// <summary>
    /// Backing field for SelectedDayItem. The setter uses it to clear IsSelected on the item being
    /// replaced.
    /// </summary>
    private DayItem? _selectedDayItem;
    
    /// <summary>
    /// A null value stands for the "all" entry, whose Day is null.
    /// </summary>
    public static readonly BindableProperty SelectedDayProperty =
        BindableProperty.Create(
            propertyName: nameof(SelectedDay),
            returnType: typeof(DayOfWeek?),
            declaringType: typeof(WeekDaySelector),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);
    
    public static readonly BindableProperty AllTappedCommandProperty =
        BindableProperty.Create(
            propertyName: nameof(AllTappedCommand),
            returnType: typeof(System.Windows.Input.ICommand),
            declaringType: typeof(WeekDaySelector),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);
    
    public DayOfWeek? SelectedDay
    {
        get => (DayOfWeek?)GetValue(SelectedDayProperty);
        set
        {
            SetValue(SelectedDayProperty, value);
        }
    }
    
    public System.Windows.Input.ICommand? AllTappedCommand
    {
        get => (System.Windows.Input.ICommand?)GetValue(AllTappedCommandProperty);
        set => SetValue(AllTappedCommandProperty, value);
    }
    
    public System.Windows.Input.ICommand ItemTappedCommand { get; }
    
    public ObservableCollection<DayItem> Days
    {
        get => _days;
        set
        {
            _days = value;
            OnPropertyChanged(nameof(Days));
        }
    }

    private ObservableCollection<DayItem> _days = new();
    
    public DayItem? SelectedDayItem
    {
        get => _selectedDayItem;
        set
        {
            // Assigning the same item again is a no-op, so IsSelected flags and scrolling are not
            // repeated.
            if (_selectedDayItem != value)
            {
                if (_selectedDayItem != null)
                {
                    _selectedDayItem.IsSelected = false;
                }
                // The field is set before SelectedDay is written. The re-entrant
                // UpdateSelectedDayItem call then finds the matching item already selected and
                // returns without looping.
                _selectedDayItem = value;
                if (_selectedDayItem != null)
                {
                    _selectedDayItem.IsSelected = true;
                    SelectedDay = _selectedDayItem.Day;
                    ScrollToSelectedItem();
                }
                else
                {
                    SelectedDay = null;
                }
                OnPropertyChanged(nameof(SelectedDayItem));
            }
        }
    }
    
    public WeekDaySelector()
    {
        InitializeComponent();
        ItemTappedCommand = new Command<DayItem>(OnItemTapped);
        InitializeDays();
    }

    private void InitializeDays()
    {
        // Order matters: ScrollToSelectedItem turns an item's index here into a horizontal offset,
        // and the "all" entry sits at index 0.
        Days = new ObservableCollection<DayItem>
        {
            new DayItem { Day = null, DisplayText = AppResources.medication_all },
            new DayItem { Day = DayOfWeek.Monday, DisplayText = AppResources.medication_monday },
            new DayItem { Day = DayOfWeek.Tuesday, DisplayText = AppResources.medication_tuesday },
            new DayItem { Day = DayOfWeek.Wednesday, DisplayText = AppResources.medication_wednesday },
            new DayItem { Day = DayOfWeek.Thursday, DisplayText = AppResources.medication_thursday },
            new DayItem { Day = DayOfWeek.Friday, DisplayText = AppResources.medication_friday },
            new DayItem { Day = DayOfWeek.Saturday, DisplayText = AppResources.medication_saturday },
            new DayItem { Day = DayOfWeek.Sunday, DisplayText = AppResources.medication_sunday }
        };
    }
    
    protected override void OnPropertyChanged(string? propertyName)
    {
        base.OnPropertyChanged(propertyName);
        
        if (propertyName == nameof(SelectedDay))
        {
            UpdateSelectedDayItem();
        }
    }
    
    private void UpdateSelectedDayItem()
    {
        if (SelectedDay.HasValue)
        {
            var matchingItem = Days.FirstOrDefault(d => d.Day == SelectedDay.Value);
            // Nothing is assigned when no item has this day or when it is already selected.
            if (matchingItem != null && matchingItem != SelectedDayItem)
            {
                SelectedDayItem = matchingItem;
                return;
            }
        }
        else
        {
            var allItem = Days.FirstOrDefault(d => d.Day == null);
            if (allItem != null && allItem != SelectedDayItem)
            {
                SelectedDayItem = allItem;
                return;
            }
            else if (allItem == null)
            {
                // Reached only when no entry has a null Day.
                SelectedDayItem = null;
            }
        }
    }

    public void ClearSelection()
    {
        SelectedDay = null;
    }
    
    private void OnItemTapped(DayItem? item)
    {
        if (item == null) return;
        
        if (SelectedDayItem != item)
        {
            // Writing the same value SelectedDay already holds raises no property change, so
            // OnPropertyChanged does not run.
            SelectedDay = item.Day;
            
            if (item.Day == null)
            {
                // Covers the case where SelectedDay was already null but another item was shown as
                // selected; the "all" entry is then selected directly.
                UpdateSelectedDayItem();
            }
        }
        
        // Runs on every tap of the "all" entry, including when it is already selected.
        if (item.Day == null && AllTappedCommand?.CanExecute(null) == true)
        {
            AllTappedCommand.Execute(null);
        }
    }
    
    private async void ScrollToSelectedItem()
    {
        if (_selectedDayItem == null) return;
        
        // Waits 50 ms before reading layout widths.
        await Task.Delay(50);
        
        int index = Days.IndexOf(_selectedDayItem);
        if (index < 0) return;
        
        var flexLayout = ThisScrollView.Content as FlexLayout;
        if (flexLayout == null || flexLayout.Children.Count == 0) return;

        // Assumes every child has the same width. For example, a layout 800 wide with 8 children
        // gives 100 per item.
        double itemWidth = flexLayout.Children.Count > 0 
            ? flexLayout.Width / flexLayout.Children.Count 
            : 0;
        
        if (itemWidth <= 0) return;
        
        // Centres the item in the viewport. Index 3 in a 300-wide scroll view gives 300 − 150 + 50
        // = 200, and Math.Max keeps early items at 0.
        double targetX = Math.Max(0, index * itemWidth - ThisScrollView.Width / 2 + itemWidth / 2);
        
        await ThisScrollView.ScrollToAsync(targetX, 0, animated: false);
    }
}
