// Replaces the maker's HTTP helpers library, which no registry serves: only the members the client uses.
using System.Diagnostics.CodeAnalysis;

namespace Dallatix.Commons.HttpUtilities;

/// <summary>
/// The outcome of one request: the body read as T on success, else the body's text as Error.
/// Disposing it disposes the response message.
/// </summary>
public sealed class HttpResponse<T> : IDisposable
{
    private readonly HttpResponseMessage message;

    private HttpResponse(HttpResponseMessage message, T? content, HttpError? error)
    {
        this.message = message;
        Content = content;
        Error = error;
    }

    public bool IsSuccessStatusCode => message.IsSuccessStatusCode;

    public T? Content { get; }

    public HttpError? Error { get; }

    internal static async Task<HttpResponse<T>> ReadAsync(HttpResponseMessage message, Func<string, T?> read)
    {
        var body = await message.Content.ReadAsStringAsync();
        return message.IsSuccessStatusCode
            ? new HttpResponse<T>(message, read(body), null)
            : new HttpResponse<T>(message, default, new HttpError(body));
    }

    [MemberNotNull(nameof(Content))]
    public void EnsureSuccessfulWithContent()
    {
        if (!IsSuccessStatusCode || Content is null)
        {
            throw new HttpRequestException(
                $"Request failed with status {(int)message.StatusCode}: {Error?.Message}", null, message.StatusCode);
        }
    }

    public void Dispose() => message.Dispose();
}

public record HttpError(string Message);
