namespace POS.Shared.Services;

/// <summary>
/// The outcome of an API call: the data on success, otherwise a message for the user. IsUnavailable
/// marks a failure to reach the server at all (connection refused, timeout), as opposed to an answer
/// that refused the request.
/// </summary>
public class ApiResult<T>
{
    public bool IsSuccess { get; private init; }
    public bool IsUnavailable { get; private init; }
    public T? Data { get; private init; }
    public string? ErrorMessage { get; private init; }
    public string? ErrorTitle { get; private init; }

    public static ApiResult<T> Success(T data) => new() { IsSuccess = true, Data = data };

    public static ApiResult<T> Failure(string message, string? title = null)
        => new() { ErrorMessage = message, ErrorTitle = title };

    public static ApiResult<T> Unavailable(string message, string title)
        => new() { IsUnavailable = true, ErrorMessage = message, ErrorTitle = title };
}
