namespace FMDatabase;

/// <summary>
/// The tables of the game's database files. Each decompressed body is numbered sections framed as
/// <see cref="TaggedSections"/> says; a table the body lacks reads as empty. The sections:
/// <list type="bullet">
/// <item>language db: 1 nations (Nuid id, Nnam name, Ndem demonym, Ncod code); 2 competition names (Coid, Cnam, Csna short name).</item>
/// <item>client db: 1 first names, 2 surnames, 3 common names (Naid id, Natx text); 4 competitions (Coid id, Cord ordinal,
/// Ccod code, Crep reputation, Ctie tier, Cnat nation); 5 clubs (Cuid id, Cnam, Csna, Cnat nation, Ccty city id, Clat/Clon
/// latitude/longitude in millionths of a degree); 7 currencies (Cuid, Cnam, Cuni unit, Csym symbol, Cexr units per pound in
/// millionths); 11 foreign-player rules (<see cref="NationForeignRules"/>).</item>
/// <item>server db: 1 club state (Cuid, Crep reputation, Cbal balance in pounds); 2 rivals (Cuid, Criv rival, Clev level,
/// Ccls class, Cfie fierce 0/1); 12 nation values: rows with NTRv (nation, Nbnd band, Namt amount in pounds) and rows with
/// Nfrp (nation, Npts world-ranking points in thousandths).</item>
/// <item>pl_hist_dt.dat, not compressed: 1 player league seasons (Puid, Seas start year, Cuid club, Coid competition,
/// Papp appearances); 2 club divisions (Cuid, Coid, Seas).</item>
/// <item>world_rankings.dbc, not compressed: 1 points (Nuid nation, Npts points in thousandths).</item>
/// </list>
/// A date is an FmDate integer. The callers fix only some section numbers and tags (7 Cexr, 11 Nefr/Nnfr/Nagr, 12
/// NTRv/Nfrp); the other numbers and tags are the plainest that serve the readers.
/// </summary>
internal static class DatabaseTables
{
    /// <summary>The rows of section <paramref name="number"/>, or none when the body has no such section.</summary>
    /// <exception cref="InvalidDataException">The framing is broken.</exception>
    public static IReadOnlyList<TaggedRow> Read(MappedFile data, uint number) =>
        TaggedSections.Index(data).TryGetValue(number, out var at) ? TaggedSections.Table(data.Slice(at.Start, at.Length)) : [];

    /// <summary>The rows of section <paramref name="number"/> of the uncompressed file at <paramref name="path"/>.</summary>
    public static IReadOnlyList<TaggedRow> Read(string path, uint number)
    {
        using var data = new MappedFile(path);
        return Read(data, number);
    }

    public static int? Int32(this TaggedRow row, string tag) => row.Int(tag) is { } value ? (int)value : null;

    public static DateOnly? Date(this TaggedRow row, string tag) =>
        row.Int(tag) is { } value and >= 0 and <= uint.MaxValue ? FmDate.Decode((uint)value, 1900, 2200) : null;
}
