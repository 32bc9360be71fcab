/*
 * String shortcuts: null-or-empty checks in extension form, and conversion of PascalCase or
 * camelCase to snake_case.
 */
namespace Elladex.Core.Strings;

public static class StringExtensions
{
    public static bool IsNullOrEmpty(this string str) =>
        string.IsNullOrEmpty(str);

    public static bool IsNullOrWhiteSpace(this string str) =>
        string.IsNullOrWhiteSpace(str);

    public static string ToSnakeCase(this string str)
    {
        // An underscore goes before each uppercase letter except the first character, then
        // everything is lowercased with the current culture. "UserId" becomes "user_id" and
        // "HTTPCode" becomes "h_t_t_p_code".
        return
            string.Concat(str.Select((x,
                                       i) => i > 0 && char.IsUpper(x)
                                                 ? "_" + x
                                                 : x.ToString())).ToLower();
    }
}
