// Stand-in for the WinUI, Windows App SDK and WebView2 types the Windows shell uses. They are plain
// objects: their events can be raised by the host or a test, and the printer records each print
// job (settings and document) instead of printing.
using System.Collections.ObjectModel;
using Microsoft.Web.WebView2.Core;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.UI
{
    public readonly record struct Color(byte A, byte R, byte G, byte B)
    {
        public static Color FromArgb(byte a, byte r, byte g, byte b) => new(a, r, g, b);
    }
}

namespace Microsoft.UI.Dispatching
{
    /// <summary>
    /// Empty here: WinUI's DispatcherQueue queues work onto a UI thread through methods such as
    /// TryEnqueue, none of which this stub offers.
    /// </summary>
    public sealed class DispatcherQueue
    {
    }
}

namespace Microsoft.UI.Windowing
{
    using Windows.Foundation;
    using Windows.UI;

    public sealed class AppWindowTitleBar
    {
        public Color? BackgroundColor { get; set; }
        public Color? ForegroundColor { get; set; }
        public Color? InactiveBackgroundColor { get; set; }
        public Color? InactiveForegroundColor { get; set; }
        public Color? ButtonBackgroundColor { get; set; }
        public Color? ButtonForegroundColor { get; set; }
        public Color? ButtonInactiveBackgroundColor { get; set; }
        public Color? ButtonInactiveForegroundColor { get; set; }
        public Color? ButtonHoverBackgroundColor { get; set; }
        public Color? ButtonHoverForegroundColor { get; set; }
        public Color? ButtonPressedBackgroundColor { get; set; }
        public Color? ButtonPressedForegroundColor { get; set; }
    }

    public sealed class AppWindowClosingEventArgs
    {
        public bool Cancel { get; set; }
    }

    public sealed class AppWindow
    {
        public AppWindowTitleBar TitleBar { get; } = new();

        public event TypedEventHandler<AppWindow, AppWindowClosingEventArgs>? Closing;

        /// <summary>The close button: raises Closing, and closes unless a handler cancelled it.</summary>
        public bool RequestClose()
        {
            var args = new AppWindowClosingEventArgs();
            Closing?.Invoke(this, args);
            return !args.Cancel;
        }
    }
}

namespace Microsoft.UI.Xaml
{
    public sealed class ApplicationInitializationCallbackParams
    {
    }

    public abstract class Application
    {
        private readonly CancellationTokenSource _exit = new();

        protected Application() => Current = this;

        public static Application? Current { get; private set; }

        protected CancellationToken ExitRequested => _exit.Token;

        /// <summary>Builds the application, then runs it until Exit.</summary>
        public static void Start(Action<ApplicationInitializationCallbackParams> callback)
        {
            callback(new ApplicationInitializationCallbackParams());
            // WinUI's Start runs a message loop and calls OnLaunched with the launch arguments;
            // here OnLaunched takes none, and the calling thread blocks until the task it returns
            // completes.
            Current!.OnLaunched().GetAwaiter().GetResult();
        }

        protected abstract Task OnLaunched();

        public void Exit() => _exit.Cancel();
    }

    public sealed class Window
    {
        public Microsoft.UI.Windowing.AppWindow AppWindow { get; } = new();

        public bool Closed { get; private set; }

        /// <summary>Closing the main window ends the application, as on Windows.</summary>
        public void Close()
        {
            if (!AppWindow.RequestClose()) return;
            Closed = true;
            Application.Current?.Exit();
        }
    }
}

namespace Microsoft.UI.Xaml.Controls
{
    /// <summary>
    /// Holds only WebView2 items, where WinUI's collection takes any UIElement.
    /// </summary>
    public sealed class UIElementCollection(Panel owner) : Collection<WebView2>
    {
        protected override void InsertItem(int index, WebView2 item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }
    }

    public class Panel
    {
        public Panel() => Children = new UIElementCollection(this);

        public UIElementCollection Children { get; }
    }

    public sealed class WebView2
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public double Opacity { get; set; } = 1;
        public bool IsHitTestVisible { get; set; } = true;
        public object? Parent { get; internal set; }
        public CoreWebView2? CoreWebView2 { get; private set; }

        public Task EnsureCoreWebView2Async()
        {
            // WebView2 starts a browser process here and can fail when its runtime is missing;
            // this stub only creates the CoreWebView2 object, once, and completes at once.
            CoreWebView2 ??= new CoreWebView2();
            return Task.CompletedTask;
        }

        public void NavigateToString(string html) => CoreWebView2!.NavigateToString(html);
    }
}

namespace Microsoft.Maui
{
    /// <summary>
    /// The WinUI application that hosts MAUI: on launch it builds the MAUI app, opens the
    /// application's window, starts its web view and runs until Exit.
    /// </summary>
    public abstract class MauiWinUIApplication : Microsoft.UI.Xaml.Application
    {
        /// <summary>App.xaml declares nothing, so its generated part has nothing to load.</summary>
        protected void InitializeComponent()
        {
        }

        protected abstract Hosting.MauiApp CreateMauiApp();

        protected override async Task OnLaunched()
        {
            var app = CreateMauiApp();
            var window = app.Services.GetService(typeof(Controls.Application)) is Controls.Application application
                ? application.OpenWindow()
                : throw new InvalidOperationException("UseMauiApp was not called.");
            window.Handler = new Controls.ElementHandler(new Microsoft.UI.Xaml.Window());
            var webView = (window.Page as Controls.ContentPage)?.Content switch
            {
                Microsoft.AspNetCore.Components.WebView.Maui.BlazorWebView view => view,
                Controls.Grid grid => grid.Children.OfType<Microsoft.AspNetCore.Components.WebView.Maui.BlazorWebView>().First(),
                _ => throw new InvalidOperationException("The window's page holds no BlazorWebView.")
            };
            await webView.StartAsync(app.Web, ExitRequested);
            window.Page.SendLoaded();
            webView.RaiseInitialized();
            try { await Task.Delay(Timeout.Infinite, ExitRequested); } catch (OperationCanceledException) { }
            await app.Web.StopAsync();
            await app.Web.DisposeAsync();
        }
    }
}
