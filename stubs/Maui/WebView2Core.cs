// Stand-in for the WebView2 core types (Microsoft.Web.WebView2.Core). Navigation always succeeds,
// scripts are recorded, and PrintAsync records the job in PrintJobs instead of printing.
using Windows.Foundation;

namespace Microsoft.Web.WebView2.Core;

public enum CoreWebView2PrintStatus { Succeeded, PrinterUnavailable, OtherError }

public enum CoreWebView2PrintMediaSize { Default, Custom }

public enum CoreWebView2PrintOrientation { Portrait, Landscape }

public enum CoreWebView2WebErrorStatus { Unknown }

public sealed class CoreWebView2PrintSettings
{
    public string PrinterName { get; set; } = string.Empty;
    public int Copies { get; set; } = 1;
    public double MarginTop { get; set; }
    public double MarginBottom { get; set; }
    public double MarginLeft { get; set; }
    public double MarginRight { get; set; }
    public bool ShouldPrintBackgrounds { get; set; }
    public bool ShouldPrintHeaderAndFooter { get; set; }
    public double ScaleFactor { get; set; } = 1;
    public CoreWebView2PrintMediaSize MediaSize { get; set; }
    public double PageWidth { get; set; }
    public double PageHeight { get; set; }
    public CoreWebView2PrintOrientation Orientation { get; set; }
}

public sealed record CoreWebView2PrintJob(CoreWebView2PrintSettings Settings, string Document);

public sealed class CoreWebView2Environment
{
    public CoreWebView2PrintSettings CreatePrintSettings() => new();
}

public sealed class CoreWebView2WebMessageReceivedEventArgs(string message)
{
    public string TryGetWebMessageAsString() => message;
}

public sealed class CoreWebView2NavigationCompletedEventArgs(bool isSuccess)
{
    public bool IsSuccess { get; } = isSuccess;
    public CoreWebView2WebErrorStatus WebErrorStatus => CoreWebView2WebErrorStatus.Unknown;
}

public sealed class CoreWebView2
{
    private static readonly List<CoreWebView2PrintJob> Printed = [];
    private string _document = string.Empty;

    /// <summary>Every job printed by any view, oldest first.</summary>
    public static IReadOnlyList<CoreWebView2PrintJob> PrintJobs
    {
        get { lock (Printed) return Printed.ToList(); }
    }

    public CoreWebView2Environment Environment { get; } = new();

    public string? DocumentTitle { get; private set; }

    public List<string> ExecutedScripts { get; } = [];

    public event TypedEventHandler<CoreWebView2, object?>? DocumentTitleChanged;
    public event TypedEventHandler<CoreWebView2, CoreWebView2WebMessageReceivedEventArgs>? WebMessageReceived;
    public event TypedEventHandler<CoreWebView2, CoreWebView2NavigationCompletedEventArgs>? NavigationCompleted;

    public Task<string> ExecuteScriptAsync(string script)
    {
        lock (ExecutedScripts) ExecutedScripts.Add(script);
        // Always answers the JSON text null and runs nothing, whereas WebView2 runs the script in
        // the page and returns its result as JSON.
        return Task.FromResult("null");
    }

    public Task<CoreWebView2PrintStatus> PrintAsync(CoreWebView2PrintSettings settings)
    {
        lock (Printed) Printed.Add(new CoreWebView2PrintJob(settings, _document));
        Console.WriteLine($"Printed to {settings.PrinterName}, {settings.Copies} copies.");
        return Task.FromResult(CoreWebView2PrintStatus.Succeeded);
    }

    internal void NavigateToString(string html)
    {
        _document = html;
        // WebView2 raises NavigationCompleted on the UI thread after the page loads; here it fires
        // at once on a thread-pool thread and always reports success, so handlers may run before
        // this method returns.
        _ = Task.Run(() => NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(true)));
    }

    /// <summary>The page's document.title changed.</summary>
    public void SetDocumentTitle(string? title)
    {
        DocumentTitle = title;
        DocumentTitleChanged?.Invoke(this, null);
    }

    /// <summary>The page posted a message (chrome.webview.postMessage).</summary>
    public void PostWebMessage(string message)
        => WebMessageReceived?.Invoke(this, new CoreWebView2WebMessageReceivedEventArgs(message));
}
