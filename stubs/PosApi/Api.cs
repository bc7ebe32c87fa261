// Stands in for the cloud POS API: helpers the endpoint files share.
namespace PosApi;

public static class Api
{
    /// <summary>An error as the app's clients read it: a 4xx status with { "message": ... }.</summary>
    public static IResult Error(int status, string message) => Results.Json(new { message }, statusCode: status);

    public static string? BearerToken(HttpContext http)
    {
        var header = http.Request.Headers.Authorization.ToString();
        return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header["Bearer ".Length..].Trim() : null;
    }

    /// <summary>The signed-in user of a request under the secured group.</summary>
    public static UserRecord CurrentUser(HttpContext http) => (UserRecord)http.Items[typeof(UserRecord)]!;
}
