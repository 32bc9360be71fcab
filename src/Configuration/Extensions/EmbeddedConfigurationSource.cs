/*
 * The source object that the embedded extension configures and then turns into an
 * `EmbeddedConfigurationProvider`.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Json;

namespace Elladex.Core.Configuration.Extensions;

public sealed class EmbeddedConfigurationSource : JsonConfigurationSource
{
    public override IConfigurationProvider Build(IConfigurationBuilder builder)
    {
        // Takes the builder's file provider and load-exception handler only where the source has
        // none set.
        EnsureDefaults(builder);
        return new EmbeddedConfigurationProvider(this);
    }
}
