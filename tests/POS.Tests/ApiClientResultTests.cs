/*
 * Checks how API clients turn HTTP answers into results. A 200 body becomes data and the request
 * carries the signed-in bearer token. A 400 becomes a failure that is not marked unavailable,
 * carrying text from the body and the client's own title. A connection that cannot be made becomes
 * an unavailable result.
 */
using System.Net;
using System.Net.Sockets;
using POS.Shared.Services;
using Xunit;

namespace POS.Tests;

/// <summary>The error paths the pages rest on, through an existing API client.</summary>
public class ApiClientResultTests
{
    [Fact]
    public async Task A_success_body_comes_back_as_data_with_the_bearer_token_sent()
    {
        var handler = new FakeHandler(HttpStatusCode.OK, """[{"id":4,"name":"Cakes"}]""");
        var client = new CategoriesApiClient(new FakeHttpClientFactory(handler), new SignedInAuth("abc"));

        var result = await client.GetAllAsync(clientId: 2, outletId: 0);

        Assert.True(result.IsSuccess);
        Assert.Equal("Cakes", Assert.Single(result.Data!).Name);
        // An outletId of 0 is left out of the query, so only clientId reaches the route.
        Assert.Equal("/api/categories?clientId=2", handler.LastRequest!.RequestUri!.PathAndQuery);
        Assert.Equal("Bearer abc", handler.LastRequest.Headers.Authorization!.ToString());
    }

    /// <summary>
    /// With both detail and title in the body, detail wins. Title is used only when nothing else is
    /// given.
    /// </summary>
    [Theory]
    [InlineData("""{"message":"Outlet is closed."}""", "Outlet is closed.")]
    [InlineData("""{"detail":"Detail text","title":"Title text"}""", "Detail text")]
    [InlineData("""{"title":"Only a title"}""", "Only a title")]
    public async Task A_refusal_comes_back_as_failure_with_the_body_text(string body, string expected)
    {
        var client = new CategoriesApiClient(new FakeHttpClientFactory(new FakeHandler(HttpStatusCode.BadRequest, body)), new SignedInAuth());

        var result = await client.GetAllAsync();

        Assert.False(result.IsSuccess);
        Assert.False(result.IsUnavailable);
        Assert.Equal(expected, result.ErrorMessage);
        Assert.Equal("Categories", result.ErrorTitle);
    }

    [Fact]
    public async Task A_refused_connection_comes_back_as_unavailable()
    {
        // Binding to port 0 takes a free port, and stopping the listener leaves nothing on it, so
        // the client's connect is refused rather than answered.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var client = new DashboardApiClient(new FakeHttpClientFactory(new SocketsHttpHandler(), $"http://127.0.0.1:{port}/"), new SignedInAuth());

        var result = await client.GetSummaryAsync();

        Assert.False(result.IsSuccess);
        Assert.True(result.IsUnavailable);
    }
}
