/*
 * Tests the embedded-resource JSON configuration source and the forwarded-headers startup
 * extension. The configuration tests cover reading the resource and removing keys through
 * IRemoveConfigurationPath. They also cover missing, optional and empty paths. The
 * forwarded-headers test drives a minimal app through an in-memory TestServer.
 */
using System.Net;
using Elladex.Core.Configuration.Extensions;
using Elladex.Core.Startup;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;

namespace Core.Tests;

public class HostTests
{
    [Fact]
    public void AddEmbeddedConfiguration_reads_entry_assembly_json()
    {
        IConfigurationRoot config = new ConfigurationBuilder().AddEmbeddedConfiguration("embedded.json").Build();
        // Nested JSON objects become colon-separated keys, such as Db:Host.
        Assert.Equal("h1", config["Db:Host"]);
        Assert.Equal("secret", config["Db:Password"]);
    }

    [Fact]
    public void Remove_drops_only_given_keys_and_keeps_them_case_insensitive()
    {
        IConfigurationRoot config = new ConfigurationBuilder().AddEmbeddedConfiguration("embedded.json").Build();
        // The provider exposes key removal; a lower-case path still removes Db:Password.
        config.Providers.OfType<IRemoveConfigurationPath>().Single().Remove(["db:password"]);
        Assert.Null(config["Db:Password"]);
        // The remaining key also resolves under a different casing.
        Assert.Equal("h1", config["db:host"]);
    }

    [Fact]
    public void AddEmbeddedConfiguration_missing_or_empty_path()
    {
        // A missing required resource throws only when Build loads it, not when the source is
        // added.
        Assert.Throws<FileNotFoundException>(() => new ConfigurationBuilder().AddEmbeddedConfiguration("missing.json").Build());
        // With optional set to true, a missing resource yields an empty configuration instead.
        Assert.Empty(new ConfigurationBuilder().AddEmbeddedConfiguration("missing.json", true).Build().AsEnumerable());
        // An empty path is rejected as soon as the source is added.
        Assert.Throws<ArgumentNullException>(() => new ConfigurationBuilder().AddEmbeddedConfiguration(""));
    }

    [Fact]
    public async Task UseForwarderHeaders_trusts_any_proxy()
    {
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        // TestServer handles requests in-process, without a socket.
        builder.WebHost.UseTestServer();
        await using WebApplication app = builder.Build();
        app.UseForwarderHeaders();
        // The terminal handler echoes the client address and scheme after the middleware has
        // rewritten them.
        app.Run(ctx => ctx.Response.WriteAsync($"{ctx.Connection.RemoteIpAddress} {ctx.Request.Scheme}"));
        await app.StartAsync();

        HttpContext ctx = await app.GetTestServer().SendAsync(c =>
        {
            // The connection's address is not configured as a known proxy, yet the headers below
            // are still applied.
            c.Connection.RemoteIpAddress = IPAddress.Parse("192.0.2.10");
            c.Request.Headers["X-Forwarded-For"] = "203.0.113.7";
            c.Request.Headers["X-Forwarded-Proto"] = "https";
        });
        // Both the client address and the scheme must come from the forwarded headers.
        Assert.Equal("203.0.113.7 https", await new StreamReader(ctx.Response.Body).ReadToEndAsync());
    }
}
