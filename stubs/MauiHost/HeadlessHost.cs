// Stand-in for the phone (the part of Android/MAUI that hosts the app): starts the app headless with a dispatcher, a
// window whose handler only carries the MauiContext, builds the Shell's current page as a platform renderer would,
// and answers the device services (HeadlessDevice).
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;

namespace MauiHost;

public sealed class HeadlessHost
{
    /// <summary>The host whose device answers the static Essentials facades, the permissions and the alerts.</summary>
    public static HeadlessHost? Current { get; private set; }

    public MauiApp MauiApp { get; }
    public IServiceProvider Services => MauiApp.Services;
    public Application App { get; }
    public Window Window { get; }
    public HeadlessDevice Device { get; }
    public List<Alert> Alerts { get; } = new();
    public List<Uri> OpenedUris { get; } = new();

    HeadlessHost(Func<MauiApp> create, string dataDir, HeadlessDevice? device)
    {
        Current = this;
        Device = device ?? new HeadlessDevice();
        DispatcherProvider.SetCurrent(new InlineDispatcherProvider());   // before Build(): it bridges MainThread to it
        DeviceServices.Install(this, Directory.CreateDirectory(dataDir).FullName);
        MauiApp = create();
        App = (Application)MauiApp.Services.GetRequiredService<IApplication>();
        var context = new MauiContext(MauiApp.Services);
        Window = (Window)((IApplication)App).CreateWindow(new ActivationState(context));
        Window.Handler = new ContextOnlyHandler(context);
        Window.ChildAdded += (_, e) => { if (e.Element is Page) OnPageSet(); };
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();
        OnPageSet();
    }

    /// <summary>Starts the app from its MauiProgram.CreateMauiApp; dataDir becomes FileSystem.AppDataDirectory.
    /// Passing the device of an earlier host starts the app again on the same phone (preferences, secure storage).</summary>
    public static HeadlessHost Start(Func<MauiApp> create, string dataDir, HeadlessDevice? device = null) => new(create, dataDir, device);

    /// <summary>The page on screen: the top modal page, else the Shell's, the NavigationPage's or the window's page.</summary>
    public Page? CurrentPage => Window.Navigation.ModalStack.LastOrDefault() ?? Realize();

    /// <summary>What a platform ShellSection renderer does: builds the current ShellContent's page. Runs by itself after
    /// Shell navigation and when the window gets a new page; returns the page on screen.</summary>
    public Page? Realize()
    {
        if (Window.Page is Shell shell)
        {
            (shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.GetOrCreateContent();
            return shell.CurrentPage;
        }
        return Window.Page is NavigationPage navigation ? navigation.CurrentPage : Window.Page;
    }

    /// <summary>Shell navigation as the app's NavigationService does it, then Realize.</summary>
    public async Task<Page?> GoToAsync(ShellNavigationState state)
    {
        await Shell.Current.GoToAsync(state);
        return Realize();
    }

    /// <summary>The texts a user sees on the element: page title, labels, buttons, entry placeholders; hidden parts skipped.</summary>
    public static IEnumerable<string> Texts(Element element)
    {
        if (element is VisualElement { IsVisible: false }) yield break;
        var text = element switch { Page p => p.Title, Label l => l.Text ?? l.FormattedText?.ToString(), Button b => b.Text, InputView i => i.Placeholder, _ => null };
        if (!string.IsNullOrEmpty(text)) yield return text;
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            foreach (var t in Texts(child)) yield return t;
    }

    void OnPageSet()
    {
        if (Window.Page is Shell shell)
        {
            shell.Navigated -= OnNavigated;
            shell.Navigated += OnNavigated;
        }
        Realize();
    }

    void OnNavigated(object? sender, ShellNavigatedEventArgs e) => Realize();
}

/// <summary>A shown alert; Accept is null for an alert with one button.</summary>
public record Alert(string Title, string Message, string? Accept, string? Cancel);

/// <summary>A handler that does nothing but carry the MauiContext, so Shell builds its pages through DI.</summary>
sealed class ContextOnlyHandler : ElementHandler<IElement, object>
{
    public ContextOnlyHandler(IMauiContext context) : base(new PropertyMapper<IElement>()) => SetMauiContext(context);
    protected override object CreatePlatformElement() => new();
}

/// <summary>One UI thread that is every thread: work runs inline, timers on the thread pool.</summary>
sealed class InlineDispatcherProvider : IDispatcherProvider
{
    static readonly InlineDispatcher Dispatcher = new();
    public IDispatcher? GetForCurrentThread() => Dispatcher;
}

sealed class InlineDispatcher : IDispatcher
{
    public bool IsDispatchRequired => false;
    public bool Dispatch(Action action) { action(); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action) { _ = Task.Delay(delay).ContinueWith(_ => action()); return true; }
    public IDispatcherTimer CreateTimer() => new Timer();

    sealed class Timer : IDispatcherTimer
    {
        System.Threading.Timer? _timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler? Tick;
        public void Start()
        {
            Stop();
            _timer = new System.Threading.Timer(_ => { if (!IsRepeating) Stop(); Tick?.Invoke(this, EventArgs.Empty); }, null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }
        public void Stop() { _timer?.Dispose(); _timer = null; }
    }
}
