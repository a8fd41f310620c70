/*
 * Tests the eligibility and join-likelihood passes against a DuckDB career file, and the pure
 * parts beneath them: the nation treatment index, the calculator's gates and bands, and the
 * contract date arithmetic. Each career test builds its own file with Career, runs a pass on that
 * path, and reads the results back with Read. The file holds six players at one other club, so
 * each player's verdict can be traced from the rows inserted. All files live in a per-test
 * temporary folder that Dispose removes.
 */
using FMPlayerDb;
using FMPlayerDb.Decode;
using FMScoring;
using IxreVia.Contracts.Import;

namespace Program.Tests;

public sealed class EligibilityTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder and its own
    /// career files.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("eligibility-").FullName;

    public void Dispose()
    {
        // An IOException here is swallowed, so a file still held open at teardown does not fail a
        // test that passed.
        try { Directory.Delete(_folder, recursive: true); }
        catch (IOException) { }
    }

    /// <summary>
    /// A career file: our club (100, Homeland, Top League, reputation 6000) and a bigger one (200); Homeland's
    /// non-foreign list covers its region, its quota list agreement 0, which Neighbour joins in 2027. Players:
    /// 1 home, 2 from Faraway, 3 retiring, 4 joining another club next month, 5 from Neighbour, whom our
    /// scouts rate at 10000, 6 a Faraway 16-year-old.
    /// </summary>
    private string Career(string gameDate)
    {
        // The game date is part of the file name, so careers built for different dates sit side by
        // side in the folder.
        var path = Path.Combine(_folder, $"career-{gameDate}.duckdb");
        // The connection is disposed when Career returns, so the file is closed before a pass
        // opens it by path.
        using var connection = DuckBuild.Open(path);
        DuckSchema.Create(connection);
        DuckBuild.Execute(connection, """
            INSERT INTO nations (Id, Name, ContinentId, RegionId) VALUES (1, 'Homeland', 2, 12), (2, 'Neighbour', 2, 5), (3, 'Faraway', 0, 1);
            INSERT INTO nation_foreign_rule (OwnerNationId, List, Idx, RegionId, AgreementId) VALUES (1, 'Nnfr', 0, 12, NULL), (1, 'Nefr', 0, NULL, 0);
            INSERT INTO nation_agreement VALUES (2, 0, '2027-01-01', NULL);
            INSERT INTO competitions (Id, Ordinal, Name, ShortName, Code) VALUES (10, 1, 'Top League', 'Top', 'TOP');
            INSERT INTO clubs (Id, Name, ShortName, NationId) VALUES (100, 'Our Club', 'Ours', 1), (200, 'Big Club', 'Big', 3);
            INSERT INTO club_state (ClubId, DivisionId, Reputation) VALUES (100, 10, 6000), (200, NULL, 9000);
            INSERT INTO save_team_codes VALUES (7, 100, 'Ours', 'Our Club');
            INSERT INTO save_interest VALUES (7, 5, 10000, '2026-07-20', 0, 0);
            """);
        // The passes find the managed club through this meta; the SaveGameDate entry is added to
        // the same dictionary, so the game date lives in meta too.
        var club = ManagedClub.From(new ManagedClubSummary(100, "Boss", "Our Club", 6000, false, null, 25, 1, 0));
        DuckBuild.WriteMeta(connection, new Dictionary<string, string>(ManagedClubResolver.ToMeta(club)) { ["SaveGameDate"] = gameDate });

        // Every player is put at club 200, not ours. Player 4 joins on 2026-09-01, after the
        // 2026-08-01 game date, so the months since he joined come out negative, which is what the
        // JoiningAnotherClub gate reads.
        foreach (var (id, nation, born, reputation, expiry, retiring, joined) in new (int, int, int, int, string?, int?, string?)[]
        {
            (1, 1, 1995, 5000, null, null, null),
            (2, 3, 1998, 1000, "2027-06-30", null, null),
            (3, 1, 1990, 1000, null, 1, null),
            (4, 1, 1996, 1000, null, null, "2026-09-01"),
            (5, 2, 1996, 1000, null, null, null),
            (6, 3, 2010, 1000, null, null, null),
        })
        {
            // InsertBlankPlayer creates the row by id only, and the UPDATE then fills in the
            // fields this file needs.
            DuckBuild.Execute(connection, PlayerQueryTests.InsertBlankPlayer, ("id", id));
            DuckBuild.Execute(connection, "UPDATE players SET NationId = $nation, ClubId = $club, BirthYear = $born, CurrentReputation = $reputation,"
                + " ContractExpiryDate = $expiry, IsRetiring = $retiring, ContractJoinedDate = $joined WHERE UniqueId = $id;",
                ("id", id), ("nation", nation), ("club", 200), ("born", born), ("reputation", reputation),
                ("expiry", expiry), ("retiring", retiring), ("joined", joined));
        }
        return path;
    }

    /// <summary>
    /// Opens a fresh connection for each query. Rows joins columns with '|' and rows with ';', and
    /// writes null as "null", as the expected strings below show.
    /// </summary>
    internal static string Read(string path, string sql)
    {
        using var connection = DuckBuild.Open(path);
        return DuckCareerTests.Rows(connection, sql);
    }

    [Fact]
    public async Task EligibilityPassWritesPermitAndRegistrationVerdicts()
    {
        var path = Career("2026-08-01");
        var result = await new EligibilityPass().RunAsync(path);

        // Players 1, 3 and 4 are Homeland nationals and exempt. Players 2, 5 and 6 are restricted.
        // Player 6, born 2010, is blocked at this date. Players 2 and 5 consume slots: Neighbour's
        // agreement only starts in 2027.
        Assert.Equal((6, 3, 3, 0, 1, 2), (result.Players, result.Exempt, result.Restricted, result.Unknown, result.Blocked, result.ConsumesSlot));
        Assert.Equal(("Homeland", "Top League"), (result.Nation, result.Competition));
        Assert.Equal(
            "1|Exempt|Nationality|Unrestricted;2|Permit required|Non-foreign list|Consumes slot;5|Permit required|Non-foreign list|Consumes slot;6|Permit required|Non-foreign list|Blocked",
            Read(path, "SELECT UniqueId, WorkPermitStatus, WorkPermitBasis, RegistrationStatus FROM players WHERE UniqueId IN (1, 2, 5, 6) ORDER BY 1;"));
        // The pass also stores its restricted count, 3, in meta.
        Assert.Equal("3", Read(path, "SELECT Value FROM meta WHERE Key = 'EligibilityRestricted';"));
    }

    [Fact]
    public async Task JoinLikelihoodPassScoresGatesAndTakesTheSavesInterest()
    {
        var path = Career("2026-08-01");
        var result = await new JoinLikelihoodPass().RunAsync(path);

        // Players 3 (retiring) and 4 (joining) are gated. Player 5 is the one scored from the
        // save's interest row. The other four are scored.
        Assert.Equal((4, 2, 0, 1, "Our Club"), (result.Scored, result.Gated, result.Unknown, result.FromSave, result.Club));
        Assert.Equal(
            "1|May refuse|Estimate|null|Medium;2|May refuse|Estimate|null|High;3|Ruled out|Rule|Retiring|High;"
            + "4|Ruled out|Rule|JoiningAnotherClub|High;5|Very Interested|FM|null|High;6|May refuse|Estimate|null|Medium",
            Read(path, "SELECT UniqueId, JoinLikelihoodBand, JoinLikelihoodBasis, JoinLikelihoodGate, JoinLikelihoodConfidence FROM players ORDER BY 1;"));
        // The save's 10000 for player 5 becomes 55 percent, the same mapping BandsFollowThePercent
        // checks. The report date comes from the save_interest row.
        Assert.Equal("55|2026-07-20", Read(path, "SELECT JoinLikelihoodPercent, JoinLikelihoodReportDate FROM players WHERE UniqueId = 5;"));
        // player_filter ends with as many rows as there are players.
        Assert.Equal("6", Read(path, "SELECT COUNT(*) FROM player_filter;"));
    }

    [Fact]
    public async Task WithoutAManagedClubBothPassesStepAside()
    {
        var path = Career("2026-08-01");
        // Without the managed club id in meta, both passes report Skipped. The counts of non-null
        // verdict columns stay 0, so neither pass wrote to players.
        using (var connection = DuckBuild.Open(path))
            DuckBuild.Execute(connection, "DELETE FROM meta WHERE Key = $key;", ("key", ManagedClubResolver.IdKey));

        var eligibility = await new EligibilityPass().RunAsync(path);
        var join = await new JoinLikelihoodPass().RunAsync(path);

        Assert.NotNull(eligibility.Skipped);
        Assert.NotNull(join.Skipped);
        Assert.Equal("0|0", Read(path, "SELECT COUNT(WorkPermitStatus), COUNT(JoinLikelihoodBand) FROM players;"));
    }

    [Fact]
    public async Task AgreementCountsFromItsStartAndAPlayerComesOfAge()
    {
        // At 2027-06-01 the agreement has started, so player 5 no longer counts against the quota.
        // He still needs a permit, because the permit follows the non-foreign list and not the
        // agreement. Player 6 still reads Blocked at this date.
        var path = Career("2027-06-01");
        await new EligibilityPass().RunAsync(path);

        Assert.Equal(
            "5|Permit required|Unrestricted|Not foreign under Homeland's quota as a national of Neighbour;6|Blocked",
            Read(path, "SELECT UniqueId, WorkPermitStatus, RegistrationStatus, RegistrationReason FROM players WHERE UniqueId = 5;")
            + ";6|" + Read(path, "SELECT RegistrationStatus FROM players WHERE UniqueId = 6;"));
    }

    [Fact]
    public void ExclusionTakesANationOutOfItsContinent()
    {
        // Both rules belong to owner 1's Nnfr list, so HasList for Nefr is false. Nation 4 is
        // covered, and nation 2, which has an entry beside it in the third set, is not.
        var index = new FMDatabase.NationTreatmentIndex(
            [new(1, FMDatabase.NationTreatmentList.Nnfr, 0, null, 2, null, null, null, null, null),
             new(1, FMDatabase.NationTreatmentList.Nnfr, 1, null, null, 2, null, null, null, null)],
            [], [new(2, 2, 5), new(4, 2, 6)]);

        Assert.NotNull(index.Covering(1, FMDatabase.NationTreatmentList.Nnfr, 4, null));
        Assert.Null(index.Covering(1, FMDatabase.NationTreatmentList.Nnfr, 2, null));
        Assert.False(index.HasList(1, FMDatabase.NationTreatmentList.Nefr));
    }

    [Fact]
    public void GateRulesAPlayerOutUnlessTheSaveHasANumber()
    {
        var calculator = new JoinLikelihoodCalculator();

        // Retiring and joining both hold here, and Retiring is the gate reported. A SaveInterest
        // of -111111 does not lift it, while at 145 a stored 0 does, and the basis becomes
        // FmStored even though the player is retiring.
        var retiring = calculator.Calculate(new JoinLikelihoodInputs { IsRetiring = true, MonthsSinceJoinedClub = -2, SaveInterest = -111111 });
        Assert.Equal((JoinBasis.Gate, JoinGate.Retiring, "Ruled out", (int?)null), (retiring.Basis, retiring.Gate, retiring.Band, retiring.Percent));
        Assert.Equal(JoinGate.JoiningAnotherClub, calculator.Calculate(new JoinLikelihoodInputs { MonthsSinceJoinedClub = -1 }).Gate);
        Assert.Equal(JoinBasis.FmStored, calculator.Calculate(new JoinLikelihoodInputs { IsRetiring = true, SaveInterest = 0 }).Basis);
        Assert.Equal(JoinBasis.None, calculator.Calculate(new JoinLikelihoodInputs()).Basis);
    }

    [Fact]
    public void BandsFollowThePercent()
    {
        var calculator = new JoinLikelihoodCalculator();
        // 150000 is clamped to a native score of 100000, which is 100 percent.
        var clamped = calculator.Calculate(new JoinLikelihoodInputs { SaveInterest = 150000 });

        Assert.Equal((100000, 100, "Incredibly Interested"), (clamped.NativeScore, clamped.Percent, clamped.Band));
        // These points lie on 50 + score / 2000: 10000 gives 55, -3000 gives 48.5, shown as 48,
        // and 100000 gives 100.
        Assert.Equal((55, "Very Interested"), (JoinLikelihoodCalculator.ToPercent(10000), JoinLikelihoodCalculator.FmBandFor(10000)));
        Assert.Equal((48, "Dubious"), (JoinLikelihoodCalculator.ToPercent(-3000), JoinLikelihoodCalculator.FmBandFor(-3000)));
        Assert.Equal("Slightly Interested", JoinLikelihoodCalculator.FmBandFor(0));
        Assert.Equal("Extremely Uninterested", JoinLikelihoodCalculator.FmBandFor(-20001));
    }

    [Fact]
    public void ContractYearsAndMonthsCountFromTheGameDate()
    {
        var asOf = new DateOnly(2026, 2, 28);
        // Arguments are contract expiry, game date and joined date. From 2026-02-28 to 2028-02-28
        // is 365 + 365 = 730 days, over 365.25. From 2026-01-31 to 2026-02-28 is not a whole
        // month, so 0.
        var inputs = new JoinLikelihoodInputs().ForContract("2028-02-28", asOf, "2026-01-31");

        Assert.Equal(730 / 365.25, inputs.ContractYearsRemaining!.Value, 6);
        Assert.Equal(0, inputs.MonthsSinceJoinedClub);
        // A contract that has already expired gives a negative number of years left.
        Assert.True(new JoinLikelihoodInputs().ForContract("2025-11-20", asOf, "2026-04-15").ContractYearsRemaining < 0);
        // Joined 2026-04-15, seen from 2026-02-28, is one month and 18 days ahead. It counts as
        // -2, so partial months round toward the more negative number.
        Assert.Equal(-2, new JoinLikelihoodInputs().ForContract((string?)null, asOf, "2026-04-15").MonthsSinceJoinedClub);
        // A date that is not in yyyy-MM-dd form gives null rather than an exception.
        Assert.Null(new JoinLikelihoodInputs().ForContract("28/02/2028", asOf).ContractYearsRemaining);

        // 2025-11-20 is under one whole year before the game date, so 0 years.
        Assert.Equal(0, JoinLikelihoodMapper.YearsBetween(asOf, new DateOnly(2025, 11, 20)));
        // 2026-01-20 to 2026-04-15 is two months and 26 days ahead, which gives -3, the same
        // rounding down seen at 171.
        Assert.Equal(-3, JoinLikelihoodMapper.SignedMonthsSince(new DateOnly(2026, 1, 20), new DateOnly(2026, 4, 15)));
        // The DateOnly overload of ForContract agrees with SignedMonthsSince.
        Assert.Equal(JoinLikelihoodMapper.SignedMonthsSince(asOf, new DateOnly(2026, 4, 15)),
            new JoinLikelihoodInputs().ForContract(null, asOf, new DateOnly(2026, 4, 15)).MonthsSinceJoinedClub);
    }
}
