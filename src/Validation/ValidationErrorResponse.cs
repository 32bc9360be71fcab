/*
 * The body of a validation failure: one entry per property, each with that property's messages.
 */
namespace Elladex.Core.Validation;

public class ValidationErrorResponse
{
    public required ValidationError[] Errors { get; init; }
}
