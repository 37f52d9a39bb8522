/*
 * Turns a non-success HTTP response into an exception whose message carries the status code, the
 * caller's context and the reason phrase; a success response returns without effect.
 */
using System.Net;
using System.Net.Http;

namespace PCLauncher.Launcher;

public static class HttpClientUtilities
{
    public static void ThrowIfRequestFailed(HttpResponseMessage response, string context)
    {
        if (response.IsSuccessStatusCode)
            return;

        var message =
            $"Request failed with status code {response.StatusCode} while {context}. Reason: {response.ReasonPhrase}";

        // 401 and 403 map to the two private types, any other failure to ArgumentException;
        // callers outside can catch the private ones only as Exception.
        Exception exception = response.StatusCode switch
        {
            HttpStatusCode.Unauthorized => new UnauthorizedException(message),
            HttpStatusCode.Forbidden => new UnauthenticatedException(message),
            _ => new ArgumentException(message, nameof(response))
        };
        
        throw exception;
    }
    
    private class UnauthenticatedException(string message) : Exception(message);

    private class UnauthorizedException(string message) : Exception(message);
}
