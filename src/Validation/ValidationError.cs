/*
 * One property's validation messages. Both members are required at construction and cannot change
 * after it.
 */
namespace Elladex.Core.Validation;

public class ValidationError
{
    public required string PropertyName { get; init; }

    public required string[] Errors { get; init; }
}
