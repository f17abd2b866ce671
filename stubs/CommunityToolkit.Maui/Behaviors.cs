// Stand-in for CommunityToolkit.Maui's behaviors (the package is not served here), written from
// the app's calls only:
// - TouchBehavior (LoginPage logo, list items of DoneServices, CarePlanningList, MedicationList,
//   WoundDocumentationList, VitalValuesList): Command, CommandParameter, LongPressCommand,
//   LongPressCommandParameter, LongPressDuration, DefaultAnimationDuration, DefaultScale,
//   PressedAnimationDuration, PressedScale, BindingContext. A tap runs Command through a
//   TapGestureRecognizer it adds to the view while Command is set (without one the tap is left to
//   the view's list, which selects the item); a long press is raised by whoever plays the device
//   (RaiseLongPress), since MAUI has no long-press gesture of its own.
// - IconTintColorBehavior (TallevioSegmentedControl, MedicationListPage): TintColor, given to the
//   image's FontImageSource.
// - EventToCommandBehavior (EditOperationChildrenPage): EventName, Command, CommandParameter; the
//   named event of the view is subscribed by reflection and runs the command.
// A behavior's BindingContext follows its view's unless it is set or bound itself.
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using CommunityToolkit.Maui.Core.Primitives;

namespace CommunityToolkit.Maui.Core.Primitives
{
    public enum TouchState
    {
        Default,
        Pressed,
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>
    /// A behavior whose BindingContext is its view's (unless set or bound on the behavior).
    /// </summary>
    public abstract class BaseBehavior<TView> : Behavior<TView> where TView : VisualElement
    {
        /// <summary>
        /// The view the behavior is attached to.
        /// </summary>
        public TView View { get; private set; }

        protected override void OnAttachedTo(TView bindable)
        {
            base.OnAttachedTo(bindable);
            View = bindable;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            // Does nothing when the behavior's own BindingContext is set or bound.
            SetInheritedBindingContext(this, bindable.BindingContext);
        }

        protected override void OnDetachingFrom(TView bindable)
        {
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            View = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e) =>
            SetInheritedBindingContext(this, ((BindableObject)sender).BindingContext);
    }

    public class TouchBehavior : BaseBehavior<VisualElement>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(TouchBehavior), propertyChanged: (b, _, _) => ((TouchBehavior)b).UpdateTap());

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter), typeof(object), typeof(TouchBehavior));

        public static readonly BindableProperty LongPressCommandProperty = BindableProperty.Create(
            nameof(LongPressCommand), typeof(ICommand), typeof(TouchBehavior));

        public static readonly BindableProperty LongPressCommandParameterProperty = BindableProperty.Create(
            nameof(LongPressCommandParameter), typeof(object), typeof(TouchBehavior));

        public static readonly BindableProperty LongPressDurationProperty = BindableProperty.Create(
            nameof(LongPressDuration), typeof(int), typeof(TouchBehavior), 500);

        public static readonly BindableProperty DefaultAnimationDurationProperty = BindableProperty.Create(
            nameof(DefaultAnimationDuration), typeof(int), typeof(TouchBehavior), 0);

        public static readonly BindableProperty DefaultScaleProperty = BindableProperty.Create(
            nameof(DefaultScale), typeof(double), typeof(TouchBehavior), 1d);

        public static readonly BindableProperty PressedAnimationDurationProperty = BindableProperty.Create(
            nameof(PressedAnimationDuration), typeof(int), typeof(TouchBehavior), 0);

        public static readonly BindableProperty PressedScaleProperty = BindableProperty.Create(
            nameof(PressedScale), typeof(double), typeof(TouchBehavior), 1d);

        private TapGestureRecognizer _tap;

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public ICommand LongPressCommand
        {
            get => (ICommand)GetValue(LongPressCommandProperty);
            set => SetValue(LongPressCommandProperty, value);
        }

        public object LongPressCommandParameter
        {
            get => GetValue(LongPressCommandParameterProperty);
            set => SetValue(LongPressCommandParameterProperty, value);
        }

        /// <summary>
        /// How long (ms) a touch must last to be a long press.
        /// </summary>
        public int LongPressDuration
        {
            get => (int)GetValue(LongPressDurationProperty);
            set => SetValue(LongPressDurationProperty, value);
        }

        public int DefaultAnimationDuration
        {
            get => (int)GetValue(DefaultAnimationDurationProperty);
            set => SetValue(DefaultAnimationDurationProperty, value);
        }

        public double DefaultScale
        {
            get => (double)GetValue(DefaultScaleProperty);
            set => SetValue(DefaultScaleProperty, value);
        }

        public int PressedAnimationDuration
        {
            get => (int)GetValue(PressedAnimationDurationProperty);
            set => SetValue(PressedAnimationDurationProperty, value);
        }

        public double PressedScale
        {
            get => (double)GetValue(PressedScaleProperty);
            set => SetValue(PressedScaleProperty, value);
        }

        /// <summary>
        /// Pressed while a touch is being handled.
        /// </summary>
        public TouchState CurrentTouchState { get; private set; } = TouchState.Default;

        /// <summary>
        /// True when a long press does something (LongPressCommand is set).
        /// </summary>
        public bool HandlesLongPress => LongPressCommand != null;

        public event EventHandler TouchGestureCompleted;

        public event EventHandler LongPressCompleted;

        /// <summary>
        /// A tap on the view: runs Command with CommandParameter.
        /// </summary>
        public void RaiseTap()
        {
            if (View is { IsEnabled: false })
            {
                return;
            }
            Press(() => Run(Command, CommandParameter));
            TouchGestureCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A touch held for LongPressDuration: runs LongPressCommand with LongPressCommandParameter.
        /// </summary>
        public void RaiseLongPress()
        {
            if (View is { IsEnabled: false })
            {
                return;
            }
            Press(() => Run(LongPressCommand, LongPressCommandParameter));
            LongPressCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            UpdateTap();
        }

        private void UpdateTap()
        {
            if (View is not View view)
            {
                return;
            }
            if (Command != null && _tap == null)
            {
                // Without a Command a tap is not the behavior's (e.g. it goes to the list's selection).
                _tap = new TapGestureRecognizer { Command = new Command(RaiseTap) };
                view.GestureRecognizers.Add(_tap);
            }
            else if (Command == null && _tap != null)
            {
                view.GestureRecognizers.Remove(_tap);
                _tap = null;
            }
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            if (bindable is View view && _tap != null)
            {
                view.GestureRecognizers.Remove(_tap);
                _tap = null;
            }
            base.OnDetachingFrom(bindable);
        }

        private void Press(Action action)
        {
            CurrentTouchState = TouchState.Pressed;
            try
            {
                action();
            }
            finally
            {
                CurrentTouchState = TouchState.Default;
            }
        }

        private static void Run(ICommand command, object parameter)
        {
            if (command?.CanExecute(parameter) == true)
            {
                command.Execute(parameter);
            }
        }
    }

    public class IconTintColorBehavior : BaseBehavior<View>
    {
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(
            nameof(TintColor), typeof(Color), typeof(IconTintColorBehavior), null,
            propertyChanged: (b, _, _) => ((IconTintColorBehavior)b).ApplyTint());

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.PropertyChanged += OnViewPropertyChanged;
            ApplyTint();
        }

        protected override void OnDetachingFrom(View bindable)
        {
            bindable.PropertyChanged -= OnViewPropertyChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName is nameof(Image.Source))
            {
                ApplyTint();
            }
        }

        // A font icon takes the tint as its colour; other images are left as they are.
        private void ApplyTint()
        {
            var source = View switch
            {
                Image image => image.Source,
                ImageButton button => button.Source,
                _ => null,
            };
            if (source is FontImageSource font && TintColor != null)
            {
                font.Color = TintColor;
            }
        }
    }

    public class EventToCommandBehavior : BaseBehavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(
            nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null,
            propertyChanged: (b, _, _) => ((EventToCommandBehavior)b).Subscribe());

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsConverterProperty = BindableProperty.Create(
            nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        private static readonly MethodInfo HandlerMethod =
            typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);

        private EventInfo _event;
        private Delegate _handler;
        private VisualElement _subscribed;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Given to the command; when not set, the event's arguments are (through EventArgsConverter).
        /// </summary>
        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public IValueConverter EventArgsConverter
        {
            get => (IValueConverter)GetValue(EventArgsConverterProperty);
            set => SetValue(EventArgsConverterProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            Subscribe();
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            Unsubscribe();
            base.OnDetachingFrom(bindable);
        }

        private void Subscribe()
        {
            Unsubscribe();
            var view = View;
            if (view == null || string.IsNullOrEmpty(EventName))
            {
                return;
            }

            var eventInfo = view.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: {view.GetType().Name} has no event {EventName}.");
            _handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, HandlerMethod);
            eventInfo.AddEventHandler(view, _handler);
            _event = eventInfo;
            _subscribed = view;
        }

        private void Unsubscribe()
        {
            if (_event != null && _subscribed != null)
            {
                _event.RemoveEventHandler(_subscribed, _handler);
            }
            _event = null;
            _handler = null;
            _subscribed = null;
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            var command = Command;
            if (command == null)
            {
                return;
            }
            var parameter = IsSet(CommandParameterProperty) && CommandParameter != null
                ? CommandParameter
                : EventArgsConverter != null
                    ? EventArgsConverter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture)
                    : eventArgs;
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
