// Stand-in for MAUI controls (Application, Window, ContentPage, Grid, View), as far as the shell
// uses them. A handler's PlatformView is the stand-in WinUI object the page reaches for.
using System.Collections.ObjectModel;

namespace Microsoft.Maui
{
    public interface IActivationState
    {
    }
}

namespace Microsoft.Maui.Controls
{
    public sealed class ElementHandler(object platformView)
    {
        public object? PlatformView { get; } = platformView;
    }

    public abstract class View
    {
        public ElementHandler? Handler { get; set; }
    }

    public class Grid : View
    {
        public Collection<View> Children { get; } = [];
    }

    public interface IDispatcher
    {
        bool Dispatch(Action action);
    }

    /// <summary>There is no UI thread here: dispatched work runs at once.</summary>
    internal sealed class InlineDispatcher : IDispatcher
    {
        public bool Dispatch(Action action)
        {
            action();
            return true;
        }
    }

    public abstract class Page
    {
        public IDispatcher Dispatcher { get; } = new InlineDispatcher();

        public Window? Window { get; internal set; }

        public event EventHandler? Loaded;

        /// <summary>
        /// Answers DisplayAlertAsync in place of a person: given the title, message, accept and
        /// cancel texts, it returns true for accept. Unset, every alert is cancelled.
        /// </summary>
        public static Func<string, string, string, string, Task<bool>>? AlertResponder { get; set; }

        public Task<bool> DisplayAlertAsync(string title, string message, string accept, string cancel)
        {
            Console.WriteLine($"Alert: {title} {message} [{accept}] [{cancel}]");
            return AlertResponder?.Invoke(title, message, accept, cancel) ?? Task.FromResult(false);
        }

        /// <summary>Raised by the host once the page is shown, as the platform does.</summary>
        public void SendLoaded() => Loaded?.Invoke(this, EventArgs.Empty);
    }

    public class ContentPage : Page
    {
        public View? Content { get; set; }
    }

    public class Window
    {
        public Window(Page page)
        {
            Page = page;
            page.Window = this;
        }

        public Page Page { get; }

        public string? Title { get; set; }

        public ElementHandler? Handler { get; set; }
    }

    public abstract class Application
    {
        private readonly List<Window> _windows = [];

        protected Application() => Current = this;

        public static Application? Current { get; private set; }

        public IReadOnlyList<Window> Windows => _windows;

        protected virtual Window CreateWindow(IActivationState? activationState)
            => throw new InvalidOperationException("The application must create its window.");

        internal Window OpenWindow()
        {
            var window = CreateWindow(null);
            _windows.Add(window);
            return window;
        }
    }
}
