/*
 * Markup extension that makes a XAML property follow screen orientation. ProvideValue turns
 * Default, Portrait and Landscape into an OnOrientationSource, converting them through
 * TypeConverter when one is given, and returns a one-way binding to the source's Value. The static
 * constructor relays every display-info change as an OrientationChangedMessage, which each source
 * receives and answers by re-raising Value.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using System;
using System.ComponentModel;

namespace PeltaVex.Infrastructure.MarkupExtensions
{
    using CommunityToolkit.Mvvm.Messaging;
    using DisplayInfoChangedEventArgs = Microsoft.Maui.Devices.DisplayInfoChangedEventArgs;
    using EventHandler = System.EventHandler;

    [ContentProperty(nameof(Default))]
    public class OnOrientationExtension : IMarkupExtension<BindingBase>
    {
        public Type TypeConverter { get; set; }
        public object Default { get; set; }
        public object Landscape { get; set; }
        public object Portrait { get; set; }

        static OnOrientationExtension()
        {
            DeviceDisplay.MainDisplayInfoChanged += (_, _) => WeakReferenceMessenger.Default.Send(new OrientationChangedMessage());
        }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            var t = TypeConverter is not null ? (TypeConverter)Activator.CreateInstance(TypeConverter) : null;

            var src = new OnOrientationSource
            {
                DefaultValue = t?.ConvertFromInvariantString((string)Default) ?? Default,
            };
            // A missing Portrait or Landscape falls back to the converted default. With a
            // converter set, each given value must be a string, or the cast throws.
            src.PortraitValue = Portrait is not null ? t?.ConvertFromInvariantString((string)Portrait) ?? Portrait : src.DefaultValue;
            src.LandscapeValue = Landscape is not null ? t?.ConvertFromInvariantString((string)Landscape) ?? Landscape : src.DefaultValue;

            return new Binding { Mode = BindingMode.OneWay, Path = nameof(OnOrientationSource.Value), Source = src };
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }

        public class OrientationChangedMessage;
    }
}
