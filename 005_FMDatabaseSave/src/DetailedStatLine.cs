namespace FMDatabase.Save;

/// <summary>
/// One line of a player's season statistics in a save. A figure the save did not gather is null.
/// </summary>
public sealed class DetailedStatLine
{
    /// <summary>Whether the line has minutes on the pitch.</summary>
    public bool HasPlayingTime { get; init; }

    public long? Appearances { get; init; }

    public long? Minutes { get; init; }

    public long? Goals { get; init; }

    public long? Assists { get; init; }

    /// <summary>Distance covered in tenths of a kilometre; the detailed layer alone records it.</summary>
    public long? DistanceKilometresX10 { get; init; }
}
