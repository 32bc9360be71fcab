/*
 * Returns the text of a `DescriptionAttribute` on an enum member, or the member's name when no
 * such attribute exists.
 */
using System.ComponentModel;

namespace Elladex.Core.Enums;

public static class EnumExtensions
{
    public static string GetDescription<T>(this T source)
    {
        // Finds the field whose name equals `ToString()`. A combined flags value such as "A, B"
        // matches no field and falls back to the plain text.
        DescriptionAttribute[]? attributes =
            source!.GetType()
                  .GetField(source.ToString() ?? string.Empty)
                  ?.GetCustomAttributes(typeof(DescriptionAttribute),
                                        false) as DescriptionAttribute[];

        if (attributes is { Length: > 0 })
        {
            return attributes[0]
               .Description;
        }

        return source.ToString() ?? string.Empty;
    }
}
