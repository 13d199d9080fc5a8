// Stand-in for CommunityToolkit.Maui (not served here): only what the app's files name: the XAML namespace,
// UseMauiCommunityToolkit, EventToCommandBehavior, three converters and ICommunityToolkitValueConverter.
using System.Globalization;
using System.Reflection;
using System.Windows.Input;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]
[assembly: Microsoft.Maui.Controls.XmlnsPrefix("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "toolkit")]

namespace CommunityToolkit.Maui
{
    /// <summary>
    /// UseMauiCommunityToolkit returns the builder unchanged in this stub, whereas the toolkit's
    /// own version registers its handlers and services.
    /// </summary>
    public static class AppBuilderExtensions
    {
        /// <summary>Calling it makes the app reference this assembly, so XAML finds the toolkit namespace.</summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

// Namespaces the app imports without using anything from them.
namespace CommunityToolkit.Maui.Core { static class Namespace { } }
namespace CommunityToolkit.Maui.Core.Extensions { static class Namespace { } }
namespace CommunityToolkit.Maui.Extensions { static class Namespace { } }
namespace CommunityToolkit.Maui.Views { static class Namespace { } }

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>Runs Command(CommandParameter) when the attached element raises EventName. Without a BindingContext of
    /// its own it takes the attached element's.</summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
        public string? EventName { get => (string?)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand? Command { get => (ICommand?)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object? CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        EventInfo? _event;
        Delegate? _handler;
        bool _followsElement;

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _followsElement = !IsSet(BindingContextProperty);
            if (_followsElement)
            {
                BindingContext = bindable.BindingContext;
                bindable.BindingContextChanged += OnElementBindingContextChanged;
            }
            _event = bindable.GetType().GetRuntimeEvent(EventName ?? "") ?? throw new ArgumentException($"No event '{EventName}' on {bindable.GetType().Name}.");
            _handler = Delegate.CreateDelegate(_event.EventHandlerType!, this, GetType().GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance)!);
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _event?.RemoveEventHandler(bindable, _handler);
            if (_followsElement) bindable.BindingContextChanged -= OnElementBindingContextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnElementBindingContextChanged(object? sender, EventArgs e) => BindingContext = ((BindableObject)sender!).BindingContext;

        void OnEvent(object? sender, EventArgs e)
        {
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        }
    }
}

namespace CommunityToolkit.Maui.Converters
{
    public interface ICommunityToolkitValueConverter : IValueConverter
    {
        object? DefaultConvertReturnValue { get; }
        object? DefaultConvertBackReturnValue { get; }
        Type FromType { get; }
        Type ToType { get; }
    }

    /// <summary>Base of the converters below: usable as a resource and as a markup extension.</summary>
    [Microsoft.Maui.Controls.Xaml.AcceptEmptyServiceProvider]
    public abstract class BaseConverterOneWay : IValueConverter, IMarkupExtension<IValueConverter>
    {
        /// <summary>
        /// These converters are not generic and do not implement ICommunityToolkitValueConverter,
        /// unlike the toolkit's typed BaseConverterOneWay.
        /// </summary>
        public abstract object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture);
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
        public IValueConverter ProvideValue(IServiceProvider serviceProvider) => this;
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
    }

    public class IsStringNotNullOrEmptyConverter : BaseConverterOneWay
    {
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => !string.IsNullOrEmpty(value as string);
    }

    public class IsStringNullOrEmptyConverter : BaseConverterOneWay
    {
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => string.IsNullOrEmpty(value as string);
    }

    public class InvertedBoolConverter : BaseConverterOneWay
    {
        /// <summary>
        /// A value that is not a bool comes back unchanged in this stub, whereas the toolkit's
        /// converter throws for such a value.
        /// </summary>
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is bool b ? !b : value;
    }
}
