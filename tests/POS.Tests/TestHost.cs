using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Xunit;

namespace POS.Tests;

/// <summary>Process-wide settings and the cloud API stand-in, started once on a free port.</summary>
public static class TestHost
{
    [ModuleInitializer]
    internal static void UseTemporaryDeviceStorage()
    {
        Environment.SetEnvironmentVariable("Maui__DataFolder", Directory.CreateTempSubdirectory("pos-tests-").FullName);
        // Renders wait on the stand-in over HTTP; a slow machine gets time before a wait fails.
        Bunit.BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(15);
    }

    private static readonly Lazy<string> Api = new(() => StartApi());

    /// <summary>Starts a cloud API stand-in on a free port, on the shipped seed or the one given; answers its base address.</summary>
    public static string StartApi(string? seed = null)
    {
        var port = FreePort();
        var entry = typeof(PosApi.Store).Assembly.EntryPoint!;
        string[] args = [$"--PosApi:Port={port}", "--Logging:LogLevel:Default=Warning", .. seed is null ? [] : new[] { $"--PosApi:Seed={seed}" }];
        new Thread(() => entry.Invoke(null, [args])) { IsBackground = true }.Start();
        var address = $"http://127.0.0.1:{port}/";
        WaitUntilAnswering(address);
        return address;
    }

    /// <summary>The base address of the running cloud API stand-in.</summary>
    public static string CloudApi => Api.Value;

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static void WaitUntilAnswering(string address)
    {
        using var http = new HttpClient();
        for (var attempt = 0; attempt < 200; attempt++)
        {
            try { http.GetAsync(address).GetAwaiter().GetResult(); return; }
            catch (HttpRequestException) { Thread.Sleep(100); }
        }
        throw new TimeoutException($"{address} did not answer.");
    }
}

/// <summary>Tests that change the device's Preferences run one at a time.</summary>
[CollectionDefinition("Device")]
public sealed class DeviceCollection;
