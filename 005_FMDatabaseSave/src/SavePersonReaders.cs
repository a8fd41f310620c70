namespace FMDatabase.Save;

/// <summary>A player's stint in the season's statistics; a save of this format keeps one line a stint, its season total.</summary>
public sealed class DetailedStatsPlayer
{
    public uint? PersonRow { get; init; }

    public bool HasAppearances => SeasonTotal?.Appearances is > 0;

    public uint? TeamCode { get; init; }

    public DetailedStatLine? SeasonTotal { get; init; }

    public DetailedStatLine? Total => SeasonTotal;

    public IReadOnlyList<DetailedStatLine> Components { get; init; } = [];

    public IReadOnlyList<DetailedStatLine> Lines => SeasonTotal is null ? [] : [SeasonTotal];

    /// <summary>Games listed and games at centre midfield, when the save kept them.</summary>
    public (int? Listed, int? AtMc) Positions { get; init; }

    internal (int Competition, int Matches, int RingMatches, int Season)? Ring { get; init; }

    /// <summary>The ring competition he played most in the season starting <paramref name="seasonStart"/>, or null.</summary>
    public (int Competition, int Matches, int RingMatches)? RingCompetition(int seasonStart) =>
        Ring is { } ring && ring.Season == seasonStart ? (ring.Competition, ring.Matches, ring.RingMatches) : null;
}

/// <summary>
/// Reads the season's statistics: section 11, rows of Srow 1-based person row, Stcd team code, Sapp/Smin/Sgls/Sast/Sdst
/// appearances, minutes, goals, assists and distance in tenths of a kilometre, Slst/Smcg games listed and at centre
/// midfield, and Srng/Srnm/Srtm/Srsn the ring competition, its matches, the ring's matches and its season.
/// </summary>
public static class DetailedStatsReader
{
    public static IEnumerable<DetailedStatsPlayer> Read(MappedFile save, uint rowLimit) => DatabaseTables.Read(save, 11)
        .Where(row => row.Int("Srow") is { } at && at <= rowLimit)
        .Select(row => new DetailedStatsPlayer
        {
            PersonRow = (uint?)row.Int("Srow"),
            TeamCode = (uint?)row.Int("Stcd"),
            SeasonTotal = new DetailedStatLine
            {
                HasPlayingTime = row.Int("Smin") is > 0, Appearances = row.Int("Sapp"), Minutes = row.Int("Smin"),
                Goals = row.Int("Sgls"), Assists = row.Int("Sast"), DistanceKilometresX10 = row.Int("Sdst"),
            },
            Positions = (row.Int32("Slst"), row.Int32("Smcg")),
            Ring = row.Int32("Srng") is { } ring ? (ring, row.Int32("Srnm") ?? 0, row.Int32("Srtm") ?? 0, row.Int32("Srsn") ?? 0) : null,
        });
}

/// <summary>One appearance in the save's log.</summary>
public sealed record SaveLoggedAppearance(uint PersonRow, uint TeamCode, DateOnly Date, int Kind, int MinutesPlayed, int MinutesAvailable);

/// <summary>The save's appearance log.</summary>
public sealed record SaveAppearanceLog(IReadOnlyList<SaveLoggedAppearance> Appearances);

/// <summary>A player's appearances for a club in a season (Band, its start year) and of a kind.</summary>
public sealed record SaveAppearanceSummary(uint Uid, uint ClubId, int Band, int Kind, int Matches, int Played, int MinutesAvailable, int MinutesPlayed);

/// <summary>
/// Reads the appearance log: section 14, rows of Arow 1-based person row, Atcd team code, Adat date, Akin kind,
/// Amin minutes played and Aavl minutes available.
/// </summary>
public static class SaveAppearanceLogReader
{
    /// <returns>The log up to <paramref name="gameDate"/>, or null when the save holds none.</returns>
    public static SaveAppearanceLog? ReadEntry(MappedFile save, int nationTeams, DateOnly? gameDate = null)
    {
        var rows = DatabaseTables.Read(save, 14);
        if (rows.Count == 0) return null;
        return new SaveAppearanceLog([.. rows.Where(r => r.Int("Arow") is not null && r.Date("Adat") is { } date && !(date > gameDate))
            .Select(r => new SaveLoggedAppearance((uint)r.Int("Arow")!.Value, (uint)(r.Int("Atcd") ?? 0), r.Date("Adat")!.Value,
                r.Int32("Akin") ?? 0, r.Int32("Amin") ?? 0, r.Int32("Aavl") ?? 0))]);
    }

    public static IReadOnlyList<SaveAppearanceSummary> Summarise(IReadOnlyList<SaveLoggedAppearance> appearances, Func<uint, uint?> resolveRow,
        Func<uint, uint?> clubOfCode, DateOnly? gameDate) => [.. appearances
        .Select(a => (A: a, Uid: resolveRow(a.PersonRow), Club: clubOfCode(a.TeamCode)))
        .Where(a => a.Uid is not null && a.Club is not null)
        .GroupBy(a => (Uid: a.Uid!.Value, Club: a.Club!.Value, Band: FmSeason.StartYear(a.A.Date), a.A.Kind))
        .Select(g => new SaveAppearanceSummary(g.Key.Uid, g.Key.Club, g.Key.Band, g.Key.Kind, g.Count(), g.Count(a => a.A.MinutesPlayed > 0),
            g.Sum(a => a.A.MinutesAvailable), g.Sum(a => a.A.MinutesPlayed)))];
}

/// <summary>The rows the appearance log gives: each player's first game for each club. The log keeps no club results or internationals.</summary>
public sealed record UsedPlayerDataRows(
    IReadOnlyList<(uint Uid, uint ClubId, DateOnly? FirstPlayed, int FirstKind)> Starts,
    IReadOnlyList<(uint ClubId, int Seq, (DateOnly? Date, int Kind, int Bucket) Entry)> ClubResults,
    IReadOnlyList<(uint Uid, int Team, int Seq, (int Year, int Month, bool Played, bool Friendly, int Tournament) Match)> Internationals)
{
    public static UsedPlayerDataRows From(SaveAppearanceLog? log, IReadOnlyList<SaveAppearanceSummary> summaries, Func<uint, uint?> resolveRow,
        IReadOnlyDictionary<uint, uint>? ordinalByClub)
    {
        var clubs = summaries.Select(s => (s.Uid, s.ClubId)).ToHashSet();
        var starts = (log?.Appearances ?? []).Where(a => a.MinutesPlayed > 0).OrderBy(a => a.Date)
            .Select(a => (Uid: resolveRow(a.PersonRow), a))
            .Select(x => (x.Uid, Club: summaries.FirstOrDefault(s => s.Uid == x.Uid && s.Band == FmSeason.StartYear(x.a.Date) && s.Kind == x.a.Kind)?.ClubId, x.a))
            .Where(x => x.Uid is not null && x.Club is not null && clubs.Contains((x.Uid.Value, x.Club.Value)))
            .DistinctBy(x => (x.Uid, x.Club))
            .Select(x => (x.Uid!.Value, x.Club!.Value, (DateOnly?)x.a.Date, x.a.Kind));
        return new UsedPlayerDataRows([.. starts], [], []);
    }
}

/// <summary>A move agreed for a player that takes effect later.</summary>
public sealed record SaveFutureTransfer(uint Uid, uint ClubId, DateOnly TransferDate, DateOnly AgreedOn, DateOnly ContractExpiry);

/// <summary>Reads the agreed moves: section 15, rows of Frow 1-based person row, Fclb club, Fdat the move's day, Fagr agreed and Fexp the new contract's expiry.</summary>
public static class SaveFutureTransferReader
{
    public static SaveFutureTransfer? Read(MappedFile save, LiveRecord record, PersonIndexTable index, Func<uint, bool> isClub)
    {
        foreach (var row in DatabaseTables.Read(save, 15))
            if (row.Int("Frow") == record.RecIndex + 1L && index.Resolve(record.RecIndex) is { } uid && row.Int("Fclb") is { } club &&
                isClub((uint)club) && row.Date("Fdat") is { } on && row.Date("Fagr") is { } agreed && row.Date("Fexp") is { } expiry)
                return new SaveFutureTransfer(uid, (uint)club, on, agreed, expiry);
        return null;
    }
}

/// <summary>A team's interest in a player.</summary>
public sealed record SaveInterestEntry(uint PersonRow, uint TeamKey, int? Interest, DateOnly? ReportDate, long SourceId, int SourceKind)
{
    public bool HasVerdict => Interest is not null;
}

/// <summary>Reads the interest: section 16, rows of Irow 1-based person row, Itcd team code, Iint interest (±100,000), Idat report day, Isrc/Iknd its source.</summary>
public static class SaveInterestReader
{
    public static IEnumerable<SaveInterestEntry> Read(MappedFile save, Func<uint, bool> isCode) => DatabaseTables.Read(save, 16)
        .Where(r => r.Int("Irow") is not null && r.Int("Itcd") is { } code && isCode((uint)code))
        .Select(r => new SaveInterestEntry((uint)r.Int("Irow")!.Value, (uint)r.Int("Itcd")!.Value, r.Int32("Iint"), r.Date("Idat"),
            r.Int("Isrc") ?? 0, r.Int32("Iknd") ?? 0));
}

/// <summary>A player's exposure to a style setting or a shape.</summary>
public sealed record MatchExposureRow(uint UniqueId, int Area, int Setting, int Value, DateOnly? LastUpdate);

/// <summary>Reads the match exposure: section 17, rows of Erow 1-based person row, Eare area, Eset setting, Eval value and Edat last update.</summary>
public static class SaveMatchExposureReader
{
    public static IEnumerable<MatchExposureRow> Rows(MappedFile save, IReadOnlyList<LiveRecord> records, Func<uint, bool> wanted)
    {
        var uidByRow = records.Where(r => r.Uid is { } uid && wanted(uid)).ToDictionary(r => r.RecIndex + 1L, r => r.Uid!.Value);
        return DatabaseTables.Read(save, 17).Where(r => r.Int("Erow") is { } at && uidByRow.ContainsKey(at))
            .Select(r => new MatchExposureRow(uidByRow[r.Int("Erow")!.Value], r.Int32("Eare") ?? 0, r.Int32("Eset") ?? 0, r.Int32("Eval") ?? 0, r.Date("Edat")));
    }

    public static IEnumerable<(uint Uid, int InPossession, int OutOfPossession)> RoleRatingRows(IReadOnlyList<LiveRecord> records, Func<uint, bool> wanted) =>
        records.Where(r => r.Uid is { } uid && wanted(uid) && r.RoleRatings is not null)
            .Select(r => (r.Uid!.Value, r.RoleRatings!.Value.InPossession, r.RoleRatings.Value.OutOfPossession));
}

/// <summary>A player's relationship, its target resolved.</summary>
public sealed record PersonRelationshipRow(uint UniqueId, int Position, int Kind, int Type, uint? TargetUid, int? TargetNationId, int Level, int Level2, long Payload);

/// <summary>Reads the players' relationships with people (kind 3) and nations (kind 8) from their bios (<see cref="PersonRelationships"/>).</summary>
public static class SavePersonRelationshipReader
{
    public static IEnumerable<PersonRelationshipRow> Rows(MappedFile save, IReadOnlyList<LiveRecord> records, IReadOnlyList<LiveBio?> bios,
        Func<uint, uint?> resolveRow, NationIndex nations, PersonRecordLayout layout, Func<uint, bool> wanted)
    {
        for (int i = 0; i < records.Count; i++)
        {
            if (records[i].Uid is not { } uid || !wanted(uid) || bios[i] is not { } bio) continue;
            var entries = PersonRelationships.Read(save, bio.BioStart, layout);
            for (int p = 0; p < entries.Count; p++)
                if (entries[p] is { Kind: 3 or 8 } e)
                    yield return new PersonRelationshipRow(uid, p, e.Kind, e.Type, e.Kind == 3 ? resolveRow(e.TargetOrdinal) : null,
                        e.Kind == 8 ? nations.NationId((int)e.TargetId) : null, e.Level, e.NationalityInfo, e.Payload);
        }
    }
}

/// <summary>
/// Reads the players' languages: section 19, rows of Lrow 1-based person row with either Llng language, Llvl level
/// (0–10) and Lnat 1 for his own language, or Fnat nation, Flvl familiarity (0–100) and Fflg.
/// </summary>
public static class SavePersonLanguageReader
{
    public static IEnumerable<(uint UniqueId, int LanguageId)> Languages(MappedFile save, IReadOnlyList<LiveRecord> records, IReadOnlyList<LiveBio?> bios,
        Func<uint, bool> wanted) =>
        Rows(save, records, wanted, "Llng").Where(r => r.Row.Int("Lnat") == 1).DistinctBy(r => r.Uid).Select(r => (r.Uid, r.Row.Int32("Llng")!.Value));

    public static IEnumerable<(uint UniqueId, int LanguageId, int Level)> LanguageLevels(MappedFile save, IReadOnlyList<LiveRecord> records,
        IReadOnlyList<LiveBio?> bios, Func<uint, bool> wanted) =>
        Rows(save, records, wanted, "Llng").DistinctBy(r => (r.Uid, r.Row.Int("Llng"))).Select(r => (r.Uid, r.Row.Int32("Llng")!.Value, r.Row.Int32("Llvl") ?? 0));

    public static IEnumerable<(uint UniqueId, int Position, int NationId, int Level, int Flag)> NationFamiliarity(MappedFile save,
        IReadOnlyList<LiveRecord> records, IReadOnlyList<LiveBio?> bios, NationIndex nations, PersonRecordLayout layout, Func<uint, bool> wanted) =>
        Rows(save, records, wanted, "Fnat").GroupBy(r => r.Uid).SelectMany(g => g.Select((r, p) =>
            (g.Key, p, nations.NationId(r.Row.Int32("Fnat")!.Value) ?? 0, r.Row.Int32("Flvl") ?? 0, r.Row.Int32("Fflg") ?? 0)));

    private static IEnumerable<(uint Uid, TaggedRow Row)> Rows(MappedFile save, IReadOnlyList<LiveRecord> records, Func<uint, bool> wanted, string tag)
    {
        var uidByRow = records.Where(r => r.Uid is { } uid && wanted(uid)).ToDictionary(r => r.RecIndex + 1L, r => r.Uid!.Value);
        return DatabaseTables.Read(save, 19).Where(r => r.Int("Lrow") is { } at && uidByRow.ContainsKey(at) && r.Int(tag) is not null)
            .Select(r => (uidByRow[r.Int("Lrow")!.Value], r));
    }
}

/// <summary>A player's training record, aged against the save date.</summary>
public sealed record TrainingRecordRow(uint UniqueId, int Seq, int DaysAgo, TrainingRecord Record);

/// <summary>
/// Reads the training records: section 18, rows of Trow 1-based person row, Tdat the session's day, and Tshp 1 on a
/// shape, Tare area, Tset setting, Tkey shape key, Tnat 1 national, Ttyp session type, Tcoq coach quality, Tlrn
/// learning median, Twks weeks at the team, in each player's list order.
/// </summary>
public static class SaveTrainingRecordReader
{
    public static IEnumerable<TrainingRecordRow> Rows(MappedFile save, IReadOnlyList<LiveRecord> records, Func<uint, bool> wanted, DateOnly date)
    {
        var uidByRow = records.Where(r => r.Uid is { } uid && wanted(uid)).ToDictionary(r => r.RecIndex + 1L, r => r.Uid!.Value);
        return DatabaseTables.Read(save, 18).Where(r => r.Int("Trow") is { } at && uidByRow.ContainsKey(at) && r.Date("Tdat") is { } day && day <= date)
            .GroupBy(r => uidByRow[r.Int("Trow")!.Value])
            .SelectMany(g => g.Select((r, seq) =>
            {
                int I(string tag) => r.Int32(tag) ?? 0;
                var day = r.Date("Tdat")!.Value;
                return new TrainingRecordRow(g.Key, seq, date.DayNumber - day.DayNumber, new TrainingRecord(day.DayOfYear - 1, I("Tshp") == 1,
                    I("Tare"), I("Tset"), (ushort)I("Tkey"), I("Tnat") == 1, I("Ttyp"), I("Tcoq"), I("Tlrn"), I("Twks")));
            }));
    }
}
