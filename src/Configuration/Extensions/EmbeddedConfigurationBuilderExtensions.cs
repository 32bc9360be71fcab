/*
 * Registers a JSON configuration source that reads its file from resources embedded in the entry
 * assembly rather than from disk. The extension validates the path, and
 * `IConfigurationBuilder.Add<TSource>` creates an `EmbeddedConfigurationSource` and configures it
 * through the delegate. When the configuration is built, that source produces a provider that
 * parses the resource. Reloading is switched off.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;

namespace Elladex.Core.Configuration.Extensions;

public static class EmbeddedConfigurationBuilderExtensions
{
    public static IConfigurationBuilder AddEmbeddedConfiguration(
        this IConfigurationBuilder builder,
        string                     path,
        bool                       optional = false)
    {
        // An empty string is rejected the same way as null, with an `ArgumentNullException`.
        if (string.IsNullOrEmpty(path))
        {
            throw new ArgumentNullException(nameof(path),
                                            $"Входной параметр {nameof(path)} не может быть равным null");
        }

        return builder.Add<EmbeddedConfigurationSource>(delegate(EmbeddedConfigurationSource source)
                                                        {
                                                            source.Path = path;
                                                            source.Optional = optional;
                                                            // Embedded resources cannot change while the process
                                                            // runs, so there is nothing to watch for reloads.
                                                            source.ReloadOnChange =
                                                                false;
                                                            // The resource is looked up in the entry assembly
                                                            // only. `EmbeddedFileProvider` maps the path onto a
                                                            // manifest resource name under that assembly's base
                                                            // namespace.
                                                            source.FileProvider =
                                                                new
                                                                    EmbeddedFileProvider(System
                                                                       .Reflection
                                                                       .Assembly
                                                                       .GetEntryAssembly()!);
                                                        });
    }
}
