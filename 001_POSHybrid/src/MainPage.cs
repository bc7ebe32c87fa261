/*
 * Hosts a Blazor web view on Windows and handles three jobs: it copies the web document title to
 * the window title, prints HTML sent from the page straight to a named Windows printer, and asks
 * for confirmation before the window closes. A print request arrives as a JSON web message and is
 * checked for its type tag. Requests run one at a time under a semaphore. The HTML is loaded into
 * a hidden second WebView2 placed beside the main one and printed with a page size taken from data
 * attributes in the HTML or from a named profile, and the outcome is reported back by calling a
 * script function in the page. The close prompt hooks the native AppWindow once the page has
 * loaded, and two flags stop duplicate prompts and let an approved close go through.
 */
namespace POS.Hybrid
{
    public partial class MainPage : global::Microsoft.Maui.Controls.ContentPage
    {
        /// <summary>
        /// AppWindow whose Closing event is hooked, compared by reference so the handler is
        /// attached once per window.
        /// </summary>
        private Microsoft.UI.Windowing.AppWindow? _appWindow;
        private Microsoft.UI.Xaml.Window? _nativeWindow;
        /// <summary>
        /// True while the exit prompt is showing, so further close attempts are cancelled without
        /// opening a second prompt.
        /// </summary>
        private bool _closeConfirmationOpen;
        /// <summary>
        /// Set once the user confirms exit so the next Closing event passes; it is never reset.
        /// </summary>
        private bool _closeApproved;

        public MainPage()
        {
            InitializeComponent();
            // The native window is only reachable after load, so the title bar styling and the
            // close hook wait for Loaded.
            Loaded += OnPageLoaded;
        }

        /// <summary>
        /// If CoreWebView2 is missing, neither the title sync nor the print message handler is
        /// attached.
        /// </summary>
        void OnBlazorWebViewInitialized(object? sender, global::Microsoft.AspNetCore.Components.WebView.BlazorWebViewInitializedEventArgs args)
        {
            var webView = args.WebView;
            if (webView?.CoreWebView2 is null) return;
            webView.CoreWebView2.DocumentTitleChanged += (_, _) =>
            {
                var title = webView.CoreWebView2.DocumentTitle?.Trim();
                // Blank titles are ignored, so the window keeps its previous title.
                if (string.IsNullOrWhiteSpace(title)) return;
                // The title is set through the dispatcher so the window is changed on the UI
                // thread.
                Dispatcher.Dispatch(() => { if (Window is not null) Window.Title = title; });
            };
            webView.CoreWebView2.WebMessageReceived += OnDirectPrintMessageReceived;
        }

        /// <summary>
        /// Shape of the JSON print message; properties missing from the message keep these
        /// defaults, e.g. no copies gives 1 and no profile gives "A4".
        /// </summary>
        private sealed class DirectPrintMessage
        {
            public string Type { get; set; } = string.Empty;
            public string Title { get; set; } = string.Empty;
            public string Html { get; set; } = string.Empty;
            public string Profile { get; set; } = "A4";
            public string PrinterName { get; set; } = string.Empty;
            public int Copies { get; set; } = 1;
            public string PrintType { get; set; } = string.Empty;
            public string Mode { get; set; } = "LocalDirect";
        }

        private void OnDirectPrintMessageReceived(
            Microsoft.Web.WebView2.Core.CoreWebView2 sender,
            Microsoft.Web.WebView2.Core.CoreWebView2WebMessageReceivedEventArgs args)
        {
            // Any failure to read or parse the message drops it silently.
            DirectPrintMessage? request;
            try
            {
                request = System.Text.Json.JsonSerializer.Deserialize<DirectPrintMessage>(
                    args.TryGetWebMessageAsString(),
                    new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch
            {
                return;
            }

            // A JSON "null" message gives a null request, which makes the comparison null rather
            // than true, so it returns here as well.
            if (request?.Type.Equals("galdano-direct-print", StringComparison.OrdinalIgnoreCase) != true) return;
            // Not awaited; RunDirectPrintAsync catches its own failures and reports them to the
            // page.
            _ = RunDirectPrintAsync(sender, request);
        }

        /// <summary>
        /// One slot, so overlapping print requests queue and print one after another.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _directPrintLock = new(1, 1);

        /// <summary>
        /// Reports the outcome to the page on every path, passing the exception message as the
        /// error text on failure.
        /// </summary>
        private async Task RunDirectPrintAsync(
            Microsoft.Web.WebView2.Core.CoreWebView2 sender,
            DirectPrintMessage request)
        {
            await _directPrintLock.WaitAsync();
            try
            {
                await PrintWindowsDocumentAsync(request);
                await ReportDirectPrintResultAsync(sender, true);
            }
            catch (Exception ex)
            {
                // The failure is still reported from inside the lock, and finally releases it
                // afterwards.
                await ReportDirectPrintResultAsync(sender, false, ex.Message);
            }
            finally
            {
                _directPrintLock.Release();
            }
        }

        private static async Task ReportDirectPrintResultAsync(
            Microsoft.Web.WebView2.Core.CoreWebView2 sender,
            bool succeeded,
            string? error = null)
        {
            try
            {
                // Serialized as JSON so the text becomes a safely quoted JS string, or the literal
                // null when no error is given, e.g. completeDirectPrint(true, null).
                var serializedError = System.Text.Json.JsonSerializer.Serialize(error);
                // Optional chaining leaves the call a no-op when the page defines no posPrint, and
                // the empty catch keeps reporting errors from escaping.
                await sender.ExecuteScriptAsync(
                    $"window.posPrint?.completeDirectPrint({succeeded.ToString().ToLowerInvariant()}, {serializedError});");
            }
            catch
            {
            }
        }

        private async Task PrintWindowsDocumentAsync(DirectPrintMessage request)
        {
            if (string.IsNullOrWhiteSpace(request.PrinterName))
                throw new InvalidOperationException("The local direct route does not have a Windows printer selected.");

            // The print view joins the same panel as the main WebView2; with no panel parent the
            // print fails with the message below.
            var platformWebView = blazorWebView.Handler?.PlatformView as Microsoft.UI.Xaml.Controls.WebView2;
            var itemHost = platformWebView?.Parent as Microsoft.UI.Xaml.Controls.Panel;
            if (itemHost is null) throw new InvalidOperationException("The Windows print surface is unavailable. Restart GaldaNo Offline and try again.");

            // Nearly transparent and not hit-testable, so it is rendered but cannot be seen or
            // clicked.
            var printWebView = new Microsoft.UI.Xaml.Controls.WebView2
            {
                Width = 900,
                Height = 1100,
                Opacity = 0.01,
                IsHitTestVisible = false
            };
            itemHost.Children.Add(printWebView);
            try
            {
                await printWebView.EnsureCoreWebView2Async();
                // RunContinuationsAsynchronously keeps the awaiting code from running inside the
                // NavigationCompleted handler.
                var navigation = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
                Windows.Foundation.TypedEventHandler<Microsoft.Web.WebView2.Core.CoreWebView2, Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs>? handler = null;
                handler = (_, eventArgs) =>
                {
                    if (eventArgs.IsSuccess)
                    {
                        navigation.TrySetResult();
                        return;
                    }

                    // A failed navigation faults the task with the WebView2 error status, which
                    // RunDirectPrintAsync reports as the failure text.
                    navigation.TrySetException(new InvalidOperationException(
                        $"The print document could not be rendered ({eventArgs.WebErrorStatus})."));
                };
                printWebView.CoreWebView2.NavigationCompleted += handler;
                printWebView.NavigateToString(BuildDirectPrintDocument(request));
                // If no result arrives within 20 seconds, WaitAsync throws a TimeoutException,
                // which surfaces as a failed print.
                await navigation.Task.WaitAsync(TimeSpan.FromSeconds(20));
                printWebView.CoreWebView2.NavigationCompleted -= handler;

                var settings = printWebView.CoreWebView2.Environment.CreatePrintSettings();
                settings.PrinterName = request.PrinterName.Trim();
                // Copies are limited to 1–10, e.g. 0 becomes 1 and 25 becomes 10.
                settings.Copies = Math.Clamp(request.Copies, 1, 10);
                // The document's @page rule sets the page size with zero margins, so printer margins stay zero too.
                settings.MarginTop = settings.MarginBottom = settings.MarginLeft = settings.MarginRight = 0;
                settings.ShouldPrintBackgrounds = true;
                settings.ShouldPrintHeaderAndFooter = false;
                settings.ScaleFactor = 1.0;
                ApplyMediaProfile(settings, request.Profile, request.Html);

                // Any status other than Succeeded becomes an exception so the page receives a
                // failure report.
                var status = await printWebView.CoreWebView2.PrintAsync(settings);
                if (status != Microsoft.Web.WebView2.Core.CoreWebView2PrintStatus.Succeeded)
                    throw new InvalidOperationException($"Windows returned {status} while printing to '{request.PrinterName}'.");
            }
            finally
            {
                // The hidden view is removed whether printing succeeded or threw.
                itemHost.Children.Remove(printWebView);
            }
        }

        private static string BuildDirectPrintDocument(DirectPrintMessage request)
        {
            var pageCss = PageCss(request.Profile, request.Html);
            return $"<!doctype html><html><head><meta charset='utf-8'><title>{System.Net.WebUtility.HtmlEncode(request.Title)}</title><style>@page{{size:{pageCss};margin:0}}html,body{{margin:0!important;padding:0!important;background:#fff}}</style></head><body>{request.Html}</body></html>";
        }

        private static void ApplyMediaProfile(Microsoft.Web.WebView2.Core.CoreWebView2PrintSettings settings, string profile, string html)
        {
            var (width, height) = PageSizeInches(profile, html);

            settings.MediaSize = Microsoft.Web.WebView2.Core.CoreWebView2PrintMediaSize.Custom;
            settings.PageWidth = width;
            settings.PageHeight = height;
            // Only the A4Landscape profile, matched case-insensitively, prints landscape; its size
            // is already given as 11.693 by 8.268 inches.
            settings.Orientation = string.Equals(profile, "A4Landscape", StringComparison.OrdinalIgnoreCase) ? Microsoft.Web.WebView2.Core.CoreWebView2PrintOrientation.Landscape : Microsoft.Web.WebView2.Core.CoreWebView2PrintOrientation.Portrait;
        }

        private static (double Width, double Height) PageSizeInches(string profile, string html)
        {
            // The HTML attributes override the profile only when both are positive, e.g. width 80
            // and height 150 give 3.15 by 5.906 inches.
            var widthMm = ExtractMediaMm(html, "width");
            var heightMm = ExtractMediaMm(html, "height");
            if (widthMm > 0 && heightMm > 0)
                return (widthMm / 25.4, heightMm / 25.4);

            // Thermal sizes are millimetres divided by 25.4, e.g. 58 gives 2.2835 and the 200 mm
            // length gives 7.874; a null or unknown profile falls back to A4 portrait.
            return profile?.Trim().ToLowerInvariant() switch
            {
                "thermal58" => (2.283464566929134, 7.874015748031496),
                "thermal60" => (2.362204724409449, 7.874015748031496),
                "thermal76" => (2.9921259842519685, 7.874015748031496),
                "thermal80" => (3.1496062992125986, 7.874015748031496),
                "thermal112" => (4.409448818897638, 7.874015748031496),
                "a5" => (5.827, 8.268),
                "a4landscape" => (11.693, 8.268),
                "halfa4" => (8.268, 5.827),
                "custom210x150" => (8.268, 5.906),
                _ => (8.268, 11.693)
            };
        }

        private static string PageCss(string profile, string html)
        {
            // Mirrors PageSizeInches so the CSS page size and the printer media size agree.
            var widthMm = ExtractMediaMm(html, "width");
            var heightMm = ExtractMediaMm(html, "height");
            if (widthMm > 0 && heightMm > 0)
                return FormattableString.Invariant($"{widthMm:0.###}mm {heightMm:0.###}mm");

            return profile?.Trim().ToLowerInvariant() switch
            {
                "thermal58" => "58mm 200mm",
                "thermal60" => "60mm 200mm",
                "thermal76" => "76mm 200mm",
                "thermal80" => "80mm 200mm",
                "thermal112" => "112mm 200mm",
                "a5" => "A5",
                "a4landscape" => "A4 landscape",
                "halfa4" => "210mm 148mm",
                "custom210x150" => "210mm 150mm",
                _ => "A4"
            };
        }

        /// <summary>
        /// Finds the first attribute such as data-media-width-mm="80" in single or double quotes;
        /// blank HTML, no match or an unparsable number gives 0, and the pattern never matches a
        /// negative value.
        /// </summary>
        private static double ExtractMediaMm(string html, string dimension)
        {
            if (string.IsNullOrWhiteSpace(html)) return 0;
            var match = System.Text.RegularExpressions.Regex.Match(
            html,
            $"data-media-{dimension}-mm=['\"](?<value>[0-9]+(?:\\.[0-9]+)?)['\"]",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            return match.Success &&
            double.TryParse(
            match.Groups["value"].Value,
            System.Globalization.NumberStyles.Number,
            System.Globalization.CultureInfo.InvariantCulture,
            out var value)
            ? value
            : 0;
        }

        private void OnPageLoaded(object? sender, EventArgs args)
        {
            try
            {
                // Returns quietly when the platform window is not a WinUI window, leaving no close
                // confirmation.
                if (Window?.Handler?.PlatformView is not Microsoft.UI.Xaml.Window nativeWindow) return;
                var titleBar = nativeWindow.AppWindow.TitleBar;
                RegisterCloseConfirmation(nativeWindow);

                var surface = Windows.UI.Color.FromArgb(255, 232, 245, 242);
                var ink = Windows.UI.Color.FromArgb(255, 10, 58, 54);
                var inactiveSurface = Windows.UI.Color.FromArgb(255, 239, 246, 245);
                var inactiveInk = Windows.UI.Color.FromArgb(255, 91, 116, 112);

                titleBar.BackgroundColor = surface;
                titleBar.ForegroundColor = ink;
                titleBar.InactiveBackgroundColor = inactiveSurface;
                titleBar.InactiveForegroundColor = inactiveInk;
                titleBar.ButtonBackgroundColor = surface;
                titleBar.ButtonForegroundColor = ink;
                titleBar.ButtonInactiveBackgroundColor = inactiveSurface;
                titleBar.ButtonInactiveForegroundColor = inactiveInk;
                titleBar.ButtonHoverBackgroundColor = Windows.UI.Color.FromArgb(255, 204, 251, 241);
                titleBar.ButtonHoverForegroundColor = Windows.UI.Color.FromArgb(255, 6, 95, 84);
                titleBar.ButtonPressedBackgroundColor = Windows.UI.Color.FromArgb(255, 153, 246, 228);
                titleBar.ButtonPressedForegroundColor = Windows.UI.Color.FromArgb(255, 6, 78, 69);
            }
            catch
            {
                // Title bar colouring is cosmetic; native close handling remains active.
            }
        }

        private void RegisterCloseConfirmation(Microsoft.UI.Xaml.Window nativeWindow)
        {
            var appWindow = nativeWindow.AppWindow;
            // Load can fire more than once; the same window is skipped, and a different window
            // takes over the handler from the old one.
            if (ReferenceEquals(_appWindow, appWindow)) return;

            if (_appWindow is not null) _appWindow.Closing -= OnAppWindowClosing;
            _nativeWindow = nativeWindow;
            _appWindow = appWindow;
            _appWindow.Closing += OnAppWindowClosing;
        }

        /// <summary>
        /// Cancel must be set before the first await, because the event is done once this async
        /// void handler yields.
        /// </summary>
        private async void OnAppWindowClosing(Microsoft.UI.Windowing.AppWindow sender, Microsoft.UI.Windowing.AppWindowClosingEventArgs args)
        {
            if (_closeApproved) return;

            args.Cancel = true;
            // A second close request while the prompt is open is cancelled without showing another
            // prompt.
            if (_closeConfirmationOpen) return;

            _closeConfirmationOpen = true;
            try
            {
                var exit = await DisplayAlertAsync(
                "Exit GaldaNo Offline?",
                "Any bill or form that has not been saved may be lost. Choose Stay to continue working.",
                "Exit application",
                "Stay");

                if (!exit) return;
                _closeApproved = true;
                // Close raises Closing again, and it now passes because _closeApproved is set.
                _nativeWindow?.Close();
            }
            finally
            {
                // Reset so that after choosing Stay, a later close shows the prompt again.
                _closeConfirmationOpen = false;
            }
        }
    }
}
