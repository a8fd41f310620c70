// Stand-in for the game: writes the database version its install ships, in the layouts that FMDatabase's readers
// describe (DatabaseTables, PeopleDatabase, PersonRecordLayout, NameBlock, SiComps.CompetitionRules).
using FMDatabase;
using IxreVia.Contracts.Import;
using ZstdSharp;
using static GameStandIn.SectionWriter;

namespace GameStandIn;

/// <summary>
/// Lays out a database version in an install folder: database/&lt;version&gt;/ holds people_db.dat, client_db.dat,
/// lang_db.dat and server_db.dat (zstd), pl_hist_dt.dat and dbc/permanent/world_rankings.dbc; the competition rules
/// are shared/data/sicomps/comps.dbc under the install.
/// </summary>
public static class DatabaseWriter
{
    public static FmDatabaseVersion Write(string installFolder, GameDescription game)
    {
        string folder = Path.Combine(installFolder, "database", game.DatabaseVersion);
        string rules = Path.Combine(installFolder, "shared", "data", "sicomps", "comps.dbc");
        string rankings = Path.Combine(folder, "dbc", "permanent", "world_rankings.dbc");
        Directory.CreateDirectory(Path.GetDirectoryName(rankings)!);
        Directory.CreateDirectory(Path.GetDirectoryName(rules)!);
        var version = new FmDatabaseVersion(game.DatabaseVersion, folder, Path.Combine(folder, "people_db.dat"), Path.Combine(folder, "client_db.dat"),
            Path.Combine(folder, "lang_db.dat"), Path.Combine(folder, "server_db.dat"), Path.Combine(folder, "pl_hist_dt.dat"), rules, rankings);
        var nations = game.Nations ?? [];
        int season = FmSeason.StartYear(game.Date) - 1;

        Compressed(version.PeopleDb, People(game));
        Compressed(version.ClientDb, new SectionWriter()
            .Section(1, Table(game.Names(first: true).Select((name, i) => Row(("Naid", i + 1), ("Natx", name)))))
            .Section(2, Table(game.Names(first: false).Select((name, i) => Row(("Naid", i + 1), ("Natx", name)))))
            .Section(4, Table((game.Competitions ?? []).Select((c, i) => Row(("Coid", c.Id), ("Cord", i + 1), ("Ccod", $"C{c.Id}"), ("Crep", c.Reputation), ("Ctie", 1), ("Cnat", c.NationId)))))
            .Section(5, Table(game.Clubs.Select(c => Row(("Cuid", c.Id), ("Cnam", c.Name), ("Csna", c.Name), ("Cnat", c.NationId)))))
            .Section(7, Table((game.Currencies ?? []).Select(c => Row(("Cuid", c.Id), ("Cnam", c.Name), ("Cuni", c.Name), ("Csym", c.Symbol), ("Cexr", (long)Math.Round(c.RatePerGbp * 1e6))))))
            .Section(11, Table([.. (game.Rules ?? []).Select(r => Row((r.List, r.OwnerNationId), ("Nidx", r.Index), ("Nnat", r.NationId))),
                .. nations.Select(n => Row(("Npla", n.Id), ("Ncon", 1), ("Nreg", n.Id)))]))
            .ToArray());
        Compressed(version.LanguageDb, new SectionWriter()
            .Section(1, Table(nations.Select(n => Row(("Nuid", n.Id), ("Nnam", n.Name), ("Ndem", n.Demonym), ("Ncod", n.Code)))))
            .Section(2, Table((game.Competitions ?? []).Select(c => Row(("Coid", c.Id), ("Cnam", c.Name), ("Csna", c.Name)))))
            .ToArray());
        Compressed(version.ServerDb!, new SectionWriter()
            .Section(1, Table(game.Clubs.Select(c => Row(("Cuid", c.Id), ("Crep", c.Reputation ?? 5000), ("Cbal", c.BalanceGbp ?? 1_000_000)))))
            .Section(12, Table(nations.Select((n, i) => Row(("Nfrp", n.Id), ("Npts", 1_500_000 - i * 100_000)))))
            .ToArray());
        File.WriteAllBytes(version.PlHistDt!, new SectionWriter()
            .Section(1, Table(game.Players.Select(p => Row(("Puid", p.Id), ("Seas", season), ("Cuid", p.ClubId),
                ("Coid", game.Clubs.FirstOrDefault(c => c.Id == p.ClubId)?.DivisionId ?? 0), ("Papp", p.LastSeasonAppearances)))))
            .Section(2, Table(game.Clubs.Where(c => c.DivisionId != 0).Select(c => Row(("Cuid", c.Id), ("Coid", c.DivisionId), ("Seas", season)))))
            .ToArray());
        File.WriteAllBytes(rankings, new SectionWriter()
            .Section(1, Table(nations.Select((n, i) => Row(("Nuid", n.Id), ("Npts", 1_500_000 - i * 100_000)))))
            .ToArray());
        File.WriteAllBytes(rules, new SectionWriter()
            .Section(1, Table(nations.Take(1).Select(n => Row(("Nuid", n.Id), ("Ngen", "men"), ("Nmem", n.Code), ("Nprm", 2)))))
            .Section(7, Table(nations.Take(1).Select(n => Row(("Scop", "nation"), ("Suid", n.Id), ("Ngen", "men"), ("Ptag", "wopm"), ("Pint", 1)))))
            .ToArray());
        return version;
    }

    /// <summary>The people body: the index (section 1) and the records (section 2), players then the human manager.</summary>
    public static byte[] People(GameDescription game)
    {
        var people = game.Players.Select((p, i) => (Player: p, IsPlayer: true, First: i + 1))
            .Append((Player: new StandInPlayer(2_000_000_001, "", game.Manager, game.ManagerClubId, new DateOnly(1980, 1, 1), 0, 0, game.Nations?.FirstOrDefault()?.Id ?? 1), IsPlayer: false, First: 0))
            .ToList();
        long records = 8 + 4 + 17L * people.Count + 8;
        var index = new BinaryWriter(new MemoryStream());
        var body = new BinaryWriter(new MemoryStream());
        index.Write((uint)people.Count);
        foreach (var (p, isPlayer, first) in people)
        {
            long t = records + body.BaseStream.Position + 45;
            foreach (short rep in (short[])[20, 18, 10, (short)p.CurrentAbility, (short)p.PotentialAbility]) body.Write(rep);
            body.Write(new byte[16]);
            body.Write(p.ClubId);
            body.Write(p.PositionRatings());
            var technical = new byte[196];
            foreach (var (offset, name) in PersonRecord.AttributeOffsets) technical[offset] = (byte)p.Attribute(name);
            BitConverter.TryWriteBytes(technical.AsSpan(82), (ushort)180);
            BitConverter.TryWriteBytes(technical.AsSpan(175), p.WageGbpPerWeek);
            BitConverter.TryWriteBytes(technical.AsSpan(183), SaveWriter.Date(new DateOnly(game.Date.Year - 1, 7, 1)));
            BitConverter.TryWriteBytes(technical.AsSpan(187), SaveWriter.Date(new DateOnly(game.Date.Year + 2, 6, 30)));
            body.Write(technical);
            long u = records + body.BaseStream.Position;
            body.Write(p.Id);
            body.Write(new byte[5]);
            body.Write((byte)1);
            body.Write(1UL << (int)(p.Id % 16));
            uint nameId = first == 0 ? uint.MaxValue : (uint)first;
            long b = records + SaveWriter.NameAndBio(body, (nameId, nameId), $"{p.FirstName} {p.Surname}".Trim(), p.DateOfBirth, p.NationId, p.SecondNationId);
            index.Write(p.Id);
            index.Write((byte)(isPlayer ? 1 : 0));
            index.Write((uint)t);
            index.Write((uint)b);
            index.Write((uint)u);
        }
        return new SectionWriter().Section(1, Bytes(index)).Section(2, Bytes(body)).ToArray();
    }

    static byte[] Bytes(BinaryWriter writer) => ((MemoryStream)writer.BaseStream).ToArray();

    static void Compressed(string path, byte[] body)
    {
        using var compressor = new Compressor();
        File.WriteAllBytes(path, compressor.Wrap(body).ToArray());
    }
}
