// Stand-in for the SecurityDriven.FastGuid package, which no registry here serves:
// only the members that this library calls, handing on to .NET's own Guid.CreateVersion7.
namespace SecurityDriven;

public static class FastGuid
{
    // Time-ordered: the 48-bit Unix-millisecond timestamp comes first, in the byte order PostgreSQL compares.
    public static Guid NewPostgreSqlGuid()
    {
        return Guid.CreateVersion7();
    }

    public static Guid NewPostgreSqlGuid(DateTime dtUtc)
    {
        return Guid.CreateVersion7(new DateTimeOffset(dtUtc.Ticks, TimeSpan.Zero));
    }
}
