/*
 * Helpers for collections: null-tolerant emptiness checks, and conversions that allocate their
 * result at its final size.
 */
using System.Diagnostics.CodeAnalysis;

namespace Elladex.Core.Enumerable;

public static class EnumerableExtensions
{
    public static bool IsNullOrEmpty<T>([NotNullWhen(false)] this IEnumerable<T>? source)
    {
        if (source is null)
        {
            return true;
        }

        // A count that is already known avoids enumeration. Otherwise `Any()` pulls at most one
        // element, which a single-pass sequence then loses.
        return source.TryGetNonEnumeratedCount(out int count)
            ? count == 0
            : !source.Any();
    }

    public static IReadOnlyCollection<TOutput> ReadOnlyConvert<T, TOutput>(
        this IReadOnlyCollection<T>  source,
        Converter<T,       TOutput> converter)
    {
        // An empty source returns an empty collection without creating a list.
        if (source.Count == 0) return [];
        List<TOutput> results = new(source.Count);
        foreach (T element in source)
        {
            results.Add(converter(element));
        }

        // The list is wrapped rather than copied, and callers get only the read-only view.
        return results.AsReadOnly();
    }

    public static TOutput[] ArrayConvert<T, TOutput>(this T[]            source,
                                                     Converter<T, TOutput> converter)
    {
        if (source.Length == 0) return [];
        TOutput[] result = new TOutput[source.Length];
        for (int i = 0; i < source.Length; ++i)
            result[i] = converter(source[i]);
        return result;
    }

    /// <summary>
    /// A null source counts as empty, so this returns false for null.
    /// </summary>
    public static bool NotEmpty<T>(this IEnumerable<T> source)
    {
        return !source.IsNullOrEmpty();
    }

    public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T>? source)
    {
        // Lets callers enumerate without a null check.
        return source ?? System.Linq.Enumerable.Empty<T>();
    }
}
