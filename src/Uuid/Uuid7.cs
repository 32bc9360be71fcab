/*
 * Creates GUIDs with `FastGuid.NewPostgreSqlGuid`, using either the current time or a given
 * timestamp.
 */
using SecurityDriven;

namespace Elladex.Core.Uuid;

public static class Uuid7
{
    public static Guid NewGuid()
    {
        return FastGuid.NewPostgreSqlGuid();
    }

    public static Guid NewGuid(DateTime dtUtc)
    {
        return FastGuid.NewPostgreSqlGuid(dtUtc);
    }

    public static Guid NewGuid(DateTimeOffset dt)
    {
        // The offset is converted to UTC first, so equal instants give the same timestamp input.
        return FastGuid.NewPostgreSqlGuid(dt.UtcDateTime);
    }
}
