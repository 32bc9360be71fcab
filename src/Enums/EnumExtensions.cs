using System.ComponentModel;

namespace Elladex.Core.Enums;

public static class EnumExtensions
{
    public static string GetDescription<T>(this T source)
    {
        DescriptionAttribute[]? fi =
            source!.GetType()
                  .GetField(source.ToString() ?? string.Empty)
                  ?.GetCustomAttributes(typeof(DescriptionAttribute),
                                        false) as DescriptionAttribute[];

        if (fi is { Length: > 0 })
        {
            return fi[0]
               .Description;
        }

        return source.ToString() ?? string.Empty;
    }
}
