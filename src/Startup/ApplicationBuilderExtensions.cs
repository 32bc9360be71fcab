/*
 * Configures ASP.NET Core's forwarded-headers middleware to take the client address and scheme
 * from forwarding headers.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.HttpOverrides;

namespace Elladex.Core.Startup;

public static class ApplicationBuilderExtensions
{
    /// <summary>
    ///     Передать REMOTE_ADDR в asp приложение и убрать лишние заголовки, для переадресации запросов по сети
    /// </summary>
    public static void UseForwarderHeaders(this IApplicationBuilder app)
    {
        // X-Forwarded-For replaces the connection's remote IP and X-Forwarded-Proto replaces the
        // request scheme.
        var forwardedHeaderOptions = new ForwardedHeadersOptions
                                     {
                                         ForwardedHeaders = ForwardedHeaders.XForwardedFor |
                                                            ForwardedHeaders.XForwardedProto
                                     };
        // With the known networks and proxies cleared, forwarded headers are applied whichever
        // address sent them, not only loopback, which is the default.
        forwardedHeaderOptions.KnownIPNetworks.Clear();
        forwardedHeaderOptions.KnownProxies.Clear();
        app.UseForwardedHeaders(forwardedHeaderOptions);
    }
}
