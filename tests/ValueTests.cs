/*
 * Tests small value helpers: the FluentResults wrappers, enum Description lookup, and string and
 * enumerable null checks and conversions. It also pins the JSON shape of ValidationErrorResponse
 * and checks that Uuid7 ids are time-ordered.
 */
using System.ComponentModel;
using System.Text.Json;
using Elladex.Core.Enumerable;
using Elladex.Core.Enums;
using Elladex.Core.Results;
using Elladex.Core.Strings;
using Elladex.Core.Uuid;
using Elladex.Core.Validation;
using FluentResults;

namespace Core.Tests;

public class ValueTests
{
    /// <summary>
    /// Red has a Description and Blue has none, which covers both outcomes of GetDescription.
    /// </summary>
    private enum Color
    {
        [Description("Dark red")] Red,
        Blue
    }

    [Fact]
    public async Task Results_wrap_values_messages_and_exceptions()
    {
        Assert.Equal(5, 5.Ok().Value);
        // Ok on a task awaits the value and then wraps it; Fail on a task uses the awaited string
        // as the error message.
        Assert.Equal("v", (await Task.FromResult("v").Ok()).Value);
        Assert.Equal("bad", "bad".Fail().ErrorsToString());
        Assert.Equal("late", (await Task.FromResult("late").Fail()).ErrorsToString());

        Exception ex = new InvalidOperationException("boom");
        Result fromException = ex.ToResult();
        // ToResult wraps the exception in an ExceptionalError that keeps the same instance.
        Assert.Same(ex, Assert.IsType<ExceptionalError>(fromException.Errors.Single()).Exception);
        // Messages are joined in order with the given separator.
        Assert.Equal("a; b", Result.Fail("a").WithError("b").ErrorsToString("; "));
    }

    [Fact]
    public void GetDescription_gives_description_else_name()
    {
        Assert.Equal("Dark red", Color.Red.GetDescription());
        Assert.Equal("Blue", Color.Blue.GetDescription());
    }

    [Fact]
    public void Strings_checks_and_snake_case()
    {
        // The extension is called on a null receiver, so it must handle null rather than
        // dereference it.
        Assert.True(((string)null!).IsNullOrEmpty());
        // A single space is not empty but does count as whitespace.
        Assert.False(" ".IsNullOrEmpty());
        Assert.True(" ".IsNullOrWhiteSpace());
        // Each capital after the first becomes an underscore plus its lower-case letter:
        // UserIdValue gives user_id_value.
        Assert.Equal("user_id_value", "UserIdValue".ToSnakeCase());
    }

    [Fact]
    public void Enumerables_null_checks_and_converts()
    {
        IEnumerable<int>? none = null;
        Assert.True(none.IsNullOrEmpty());
        Assert.True(Array.Empty<int>().IsNullOrEmpty());
        // NotEmpty works on a lazy Where sequence as well as on collections.
        Assert.True(new[] { 1 }.Where(x => x > 0).NotEmpty());
        Assert.Empty(none.EmptyIfNull());
        // The elements are mapped in order: 1 and 2 become "1" and "2".
        Assert.Equal(["1", "2"], new List<int> { 1, 2 }.ReadOnlyConvert(x => x.ToString()));
        Assert.Equal([2, 4], new[] { 1, 2 }.ArrayConvert(x => x * 2));
        // An empty input gives an empty array.
        Assert.Empty(Array.Empty<int>().ArrayConvert(x => x));
    }

    [Fact]
    public void ValidationErrorResponse_round_trips_as_json()
    {
        var response = new ValidationErrorResponse
                       {
                           Errors = [new ValidationError { PropertyName = "Name", Errors = ["Required", "Too short"] }]
                       };
        string json = JsonSerializer.Serialize(response);
        // The exact string pins the property names and their order, with no naming policy applied.
        Assert.Equal("""{"Errors":[{"PropertyName":"Name","Errors":["Required","Too short"]}]}""", json);
        var back = JsonSerializer.Deserialize<ValidationErrorResponse>(json)!;
        Assert.Equal("Name", back.Errors[0].PropertyName);
        Assert.Equal(["Required", "Too short"], back.Errors[0].Errors);
    }

    /// <summary>
    /// A version 7 UUID starts with a 48-bit Unix-millisecond timestamp, so the first 12 hex digits
    /// of its N form parse back to that time.
    /// </summary>
    private static long Millis(Guid id) => Convert.ToInt64(id.ToString("N")[..12], 16);

    [Fact]
    public void Uuid7_is_time_ordered()
    {
        long before = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        long now = Millis(Uuid7.NewGuid());
        // The id's timestamp must lie between clock readings taken before and after it was made.
        Assert.InRange(now, before, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());

        var early = new DateTime(2024, 1, 1, 9, 0, 0, DateTimeKind.Utc);
        // An id one millisecond later must sort higher under Guid.CompareTo.
        Assert.True(Uuid7.NewGuid(early).CompareTo(Uuid7.NewGuid(early.AddMilliseconds(1))) < 0);
    }

    [Fact]
    public void Uuid7_from_offset_time_uses_the_same_instant()
    {
        // 12:00 at +03:00 is 09:00 UTC, the same instant as the UTC time below, so the timestamps
        // must match.
        var atOffset = new DateTimeOffset(2024, 1, 1, 12, 0, 0, TimeSpan.FromHours(3));
        Assert.Equal(Millis(Uuid7.NewGuid(new DateTime(2024, 1, 1, 9, 0, 0, DateTimeKind.Utc))),
                     Millis(Uuid7.NewGuid(atOffset)));
    }
}
