namespace FMPlayerDb.Decode;

// One shipped career database, decoded: its layer plus the import's outcome counters.
public sealed record ShippedDecode(
    CareerLayer Layer, long People, long Skipped, long Duplicates, long NonPlayers);
