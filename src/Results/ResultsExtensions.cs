/*
 * Shortcuts that wrap values, awaited task results, strings and exceptions into FluentResults
 * results, and that flatten errors into text.
 */
using FluentResults;

namespace Elladex.Core.Results;

public static class ResultsExtensions
{
    public static string ErrorsToString(this IResultBase result,
                                        string           delimiter = ", ")
    {
        // A result with no errors gives an empty string.
        return string.Join(delimiter,
                           result.Errors.Select(p => p.Message));
    }


    public static Result<T> Ok<T>(this T value)
    {
        return Result.Ok(value);
    }

    public static async Task<Result<T>> Ok<T>(this Task<T> task)
    {
        return Result.Ok(await task.ConfigureAwait(false));
    }

    /// <summary>
    /// The awaited string becomes the failure message.
    /// </summary>
    public static async Task<Result> Fail(this Task<string> task)
    {
        return Result.Fail(await task.ConfigureAwait(false));
    }


    public static Result ToResult(this Exception ex)
    {
        // `ExceptionalError` keeps the exception itself along with its message.
        return Result.Fail(new ExceptionalError(ex));
    }

    public static Result Fail(this string errorMessage)
    {
        return Result.Fail(errorMessage);
    }
}
