/*
 * Runs the real WinUI entry point on a background task, with its port chosen through environment
 * variables, and waits for it to answer over HTTP. It then reaches through the MAUI page to its
 * BlazorWebView's CoreWebView2. Tests drive the host through that web view by posting print
 * messages, setting the document title and requesting close. Each test stops the host by exiting
 * the WinUI application and awaiting Main.
 */
using System.Net;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Web.WebView2.Core;
using Xunit;

namespace POS.Tests;

/// <summary>The program's own start (WinUI Main → MauiProgram → App → MainPage) on the host stand-in.</summary>
[Collection("Device")]
public class HostStartTests
{
    private sealed record RunningApp(string Address, Task Run, ContentPage Page, CoreWebView2 WebView)
    {
        public Microsoft.UI.Xaml.Window NativeWindow => (Microsoft.UI.Xaml.Window)Page.Window!.Handler!.PlatformView!;
    }

    private static async Task<RunningApp> StartAsync()
    {
        var port = TestHost.FreePort();
        // A double underscore maps to the Maui:Port configuration key.
        Environment.SetEnvironmentVariable("Maui__Port", port.ToString());
        Environment.SetEnvironmentVariable("Logging__LogLevel__Default", "Warning");
        var run = Task.Run(POS.Hybrid.WinUI.Program.Main);
        var address = $"http://127.0.0.1:{port}/";
        TestHost.WaitUntilAnswering(address);
        var page = (ContentPage)Application.Current!.Windows[0].Page;
        var view = ((Grid)page.Content!).Children.OfType<BlazorWebView>().Single();
        while (view.Handler is null || page.Window?.Handler is null) await Task.Delay(20);
        return new RunningApp(address, run, page, ((Microsoft.UI.Xaml.Controls.WebView2)view.Handler.PlatformView!).CoreWebView2!);
    }

    private static async Task StopAsync(RunningApp app)
    {
        Microsoft.UI.Xaml.Application.Current!.Exit();
        // Fails with a timeout if Main has not returned within 30 seconds.
        await app.Run.WaitAsync(TimeSpan.FromSeconds(30));
    }

    [Fact]
    public async Task The_program_start_answers_the_login_page()
    {
        var app = await StartAsync();
        using var http = new HttpClient { BaseAddress = new Uri(app.Address) };

        var login = await http.GetAsync("login");
        // The app is stopped before asserting, so a wrong status still leaves it shut down.
        await StopAsync(app);

        Assert.Equal(HttpStatusCode.OK, login.StatusCode);
    }

    [Fact]
    public async Task A_direct_print_message_prints_one_job_with_its_page_and_reports_back()
    {
        var app = await StartAsync();
        // PrintJobs is static, so only the jobs after this count belong to this test.
        var before = CoreWebView2.PrintJobs.Count;

        // Asks for 25 copies but expects 10. The 80 mm media width becomes a page width of 80 /
        // 25.4 ≈ 3.150 inches.
        app.WebView.PostWebMessage("""{"type":"galdano-direct-print","title":"Bill","html":"<main data-media-width-mm='80' data-media-height-mm='200'>Bill 7</main>","profile":"A4","printerName":"Counter","copies":25}""");
        await WaitForAsync(() => app.WebView.ExecutedScripts.Count == 1);
        // Zero copies comes out as 1, and A4Landscape as landscape orientation.
        app.WebView.PostWebMessage("""{"type":"galdano-direct-print","html":"<p>x</p>","profile":"A4Landscape","printerName":"Office","copies":0}""");
        await WaitForAsync(() => app.WebView.ExecutedScripts.Count == 2);
        // A blank printer name prints nothing and reports a failure, so three messages give two
        // jobs.
        app.WebView.PostWebMessage("""{"type":"galdano-direct-print","html":"<p>x</p>","printerName":" "}""");
        await WaitForAsync(() => app.WebView.ExecutedScripts.Count == 3);
        await StopAsync(app);

        var jobs = CoreWebView2.PrintJobs.Skip(before).ToList();
        Assert.Equal(2, jobs.Count);
        Assert.Equal(("Counter", 10), (jobs[0].Settings.PrinterName, jobs[0].Settings.Copies));
        Assert.Equal(80 / 25.4, jobs[0].Settings.PageWidth, 3);
        Assert.Contains("size:80mm 200mm", jobs[0].Document);
        Assert.Equal((1, CoreWebView2PrintOrientation.Landscape), (jobs[1].Settings.Copies, jobs[1].Settings.Orientation));
        Assert.Equal("window.posPrint?.completeDirectPrint(true, null);", app.WebView.ExecutedScripts[0]);
        Assert.Equal("window.posPrint?.completeDirectPrint(false, \"The local direct route does not have a Windows printer selected.\");", app.WebView.ExecutedScripts[2]);
    }

    [Fact]
    public async Task The_window_follows_the_document_title_and_asks_once_before_closing()
    {
        var app = await StartAsync();
        var asked = 0;
        var answer = new TaskCompletionSource<bool>();
        // Counts each prompt and holds its answer open until the test completes the task.
        Page.AlertResponder = (_, _, accept, _) => { asked++; return answer.Task; };
        try
        {
            app.WebView.SetDocumentTitle("Sales report");
            // A blank title is ignored, and the window keeps "Sales report".
            app.WebView.SetDocumentTitle("  ");
            Assert.Equal("Sales report", app.Page.Window!.Title);
            Assert.Equal(Windows.UI.Color.FromArgb(255, 232, 245, 242), app.NativeWindow.AppWindow.TitleBar.BackgroundColor);

            Assert.False(app.NativeWindow.AppWindow.RequestClose());
            // A second close request while the first prompt is open is refused without asking
            // again: three requests in all give two prompts.
            Assert.False(app.NativeWindow.AppWindow.RequestClose());
            answer.SetResult(false);
            await Task.Delay(50);
            Assert.False(app.NativeWindow.Closed);

            answer = new TaskCompletionSource<bool>();
            answer.SetResult(true);
            app.NativeWindow.AppWindow.RequestClose();
            await app.Run.WaitAsync(TimeSpan.FromSeconds(30));
            Assert.True(app.NativeWindow.Closed);
            Assert.Equal(2, asked);
        }
        finally
        {
            // Restored in finally because the responder is static and would otherwise answer later
            // tests.
            Page.AlertResponder = null;
        }
    }

    /// <summary>
    /// Polls up to 250 times at 20 ms, about five seconds, then asserts so that a timeout fails the
    /// test.
    /// </summary>
    private static async Task WaitForAsync(Func<bool> condition)
    {
        for (var i = 0; i < 250 && !condition(); i++) await Task.Delay(20);
        Assert.True(condition());
    }
}
