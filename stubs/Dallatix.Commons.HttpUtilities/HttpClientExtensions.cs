// Replaces the maker's HTTP helpers library, which no registry serves: only the calls the client makes.
using System.Text.Json;

namespace Dallatix.Commons.HttpUtilities.Extensions;

public static class HttpClientExtensions
{
    /// <summary>
    /// Sends a GET and reads a successful body as JSON with the web defaults (camelCase).
    /// </summary>
    public static async Task<HttpResponse<T>> GetReadAsJsonAsync<T>(this HttpClient client, string requestUri)
    {
        var message = await client.GetAsync(requestUri);
        return await HttpResponse<T>.ReadAsync(message, body => JsonSerializer.Deserialize<T>(body, JsonSerializerOptions.Web));
    }

    /// <summary>
    /// Sends a POST and reads a successful body as a string.
    /// </summary>
    public static async Task<HttpResponse<string>> PostReadAsStringAsync(this HttpClient client, string requestUri, HttpContent content)
    {
        var message = await client.PostAsync(requestUri, content);
        return await HttpResponse<string>.ReadAsync(message, body => body);
    }
}
