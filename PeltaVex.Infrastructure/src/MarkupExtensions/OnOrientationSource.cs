/*
 * Binding source whose Value picks the portrait, landscape or default object from the current main
 * display orientation. Every setter and every OrientationChangedMessage raises PropertyChanged for
 * Value alone, so bindings read it again.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Devices;
using System.ComponentModel;

namespace PeltaVex.Infrastructure.MarkupExtensions;

public class OnOrientationSource : INotifyPropertyChanged
{
    private object _defaultValue;

    public object DefaultValue
    {
        get { return _defaultValue; }
        set { _defaultValue = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value))); }
    }

    private object _portraitValue;

    public object PortraitValue
    {
        get { return _portraitValue; }
        set { _portraitValue = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value))); }
    }

    private object _landscapeValue;

    public object LandscapeValue
    {
        get { return _landscapeValue; }
        set { _landscapeValue = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value))); }
    }

    /// <summary>
    /// Value is computed on each read and not cached. A null portrait or landscape value, or any
    /// other orientation such as Unknown, yields DefaultValue.
    /// </summary>
    public object Value => DeviceDisplay.Current.MainDisplayInfo.Orientation switch
    {
        DisplayOrientation.Portrait => PortraitValue ?? DefaultValue,
        DisplayOrientation.Landscape => LandscapeValue ?? DefaultValue,
        _ => DefaultValue
    };

    public OnOrientationSource()
    {
        // The weak messenger holds this instance weakly, so the registration does not keep the
        // source alive and needs no unregister.
        CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Register<OnOrientationSource, OnOrientationExtension.OrientationChangedMessage>(this, OnOrientationChanged);
    }

    private void OnOrientationChanged(OnOrientationSource r, OnOrientationExtension.OrientationChangedMessage m)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
    }

    public event PropertyChangedEventHandler PropertyChanged;
}
