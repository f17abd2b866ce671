/*
 * A modal progress popup whose XAML binds to its own properties to show a message, a bar and a
 * "current/max" count label. Callers pass ProgressPopupInfo to the constructor or UpdateProgress,
 * or step by one with IncreaseProgress. Each update recalculates the bar fraction and the label
 * text, and the back button does not dismiss the popup.
 */
using CommunityToolkit.Maui.Core.Extensions;
using Mopups.Pages;
using PeltaVex.Core.Localization;
using PeltaVex.Infrastructure.Models.Popup;
using System.ComponentModel;

namespace PeltaVex.Popups;

public partial class ProgressPopup : PopupPage
{
    private int _currentValue;
    private int _maxValue;
    private double _progressValue;
    private string _message = AppResources.dialog_loading;

    public string Message
    {
        get => _message;
        set
        {
            _message = value;
            OnPropertyChanged();
        }
    }
    public int CurrentValue
    {
        get => _currentValue;
        set
        {
            _currentValue = value;
            OnPropertyChanged();
        }
    }
    public int MaxValue
    {
        get => _maxValue;
        set
        {
            _maxValue = value;
            OnPropertyChanged();
        }
    }
    public double ProgressValue
    {
        get => _progressValue;
        set
        {
            _progressValue = value;
            OnPropertyChanged();
        }

    }

    public ProgressPopup(ProgressPopupInfo progressPopupInfo)
    {
        InitializeComponent();
        // Setting the context to itself lets the XAML bindings read Message, CurrentValue,
        // MaxValue and ProgressValue.
        BindingContext = this;
        UpdateProgress(progressPopupInfo);
    }

    private void ProgressPopup_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(MaxValue) || e.PropertyName == nameof(CurrentValue))
        {
            CalculateCurrentProgress();
        }
    }

    public void UpdateProgress(ProgressPopupInfo progressPopupInfo)
    {
        // A zero or negative maximum keeps the previous one, so an update may carry only a value
        // or a message.
        if (progressPopupInfo.MaxValue > 0)
        {
            MaxValue = progressPopupInfo.MaxValue;
            CalculateCurrentProgress();
        }

        if (progressPopupInfo.Value > 0)
        {
            // The value is clamped to MaxValue and never moves backward: with max 10 and current
            // 7, an incoming 12 gives 10, and an incoming 5 keeps 7.
            var newValue = Math.Min(progressPopupInfo.Value, MaxValue);
            CurrentValue = Math.Max(CurrentValue, newValue);
            CalculateCurrentProgress();
        }

        if (!string.IsNullOrEmpty(progressPopupInfo.Message))
        {
            Message = progressPopupInfo.Message;
        }
    }

    private void CalculateCurrentProgress()
    {
        // Both must be positive before dividing, which avoids division by zero and leaves the bar
        // unchanged until then; for example, 3 of 12 sets 0.25.
        if (CurrentValue > 0 && MaxValue > 0)
        {
            ProgressValue = (double)CurrentValue / MaxValue;
            CurrentProgressBar.Progress = ProgressValue;
        }

        ProgressLabel.Text = $"{CurrentValue}/{MaxValue}";
    }

    public void IncreaseProgress()
    {
        // Because UpdateProgress clamps the value, repeated calls stop at MaxValue.
        UpdateProgress(new ProgressPopupInfo { Value = CurrentValue + 1 });
    }

    protected override bool OnBackButtonPressed()
    {
        return true;
    }
}
