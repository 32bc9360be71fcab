/*
 * Parses embedded JSON like the standard JSON provider. It can also drop individual keys from the
 * loaded data through `IRemoveConfigurationPath`.
 */
using Microsoft.Extensions.Configuration.Json;

namespace Elladex.Core.Configuration.Extensions;

public interface IRemoveConfigurationPath
{
    void Remove(IEnumerable<string> paths);
}

internal sealed class EmbeddedConfigurationProvider(JsonConfigurationSource source) :
    JsonConfigurationProvider(source), IRemoveConfigurationPath
{
    public void Remove(IEnumerable<string> paths)
    {
        // Only whole keys are matched, ignoring case, so removing "Db:Password" also drops
        // "db:password" but keeps "Db:Password:Old". The rebuilt dictionary stays
        // case-insensitive.
        Data = Data.Where(u => !paths.Contains(u.Key, StringComparer.OrdinalIgnoreCase))
                   .ToDictionary(k => k.Key,
                                 v => v.Value,
                                 StringComparer.OrdinalIgnoreCase);
    }
}
