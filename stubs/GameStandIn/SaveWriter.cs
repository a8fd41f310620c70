// Stand-in for the game: writes its saves (games/<name>.fm in its user-data folder) in the layout
// that FMDatabase.Save.SaveContainer describes.
using System.Text;
using FMDatabase;
using FMDatabase.Save;
using ZstdSharp;
using static GameStandIn.SectionWriter;

namespace GameStandIn;

/// <summary>Writes a career's save, keeping the save before it as the game's backup.</summary>
public static class SaveWriter
{
    /// <returns>The save's path: games/&lt;SaveName&gt;.fm under <paramref name="userDataFolder"/>.</returns>
    public static string Write(string userDataFolder, GameDescription game)
    {
        string folder = Path.Combine(userDataFolder, "games");
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, game.SaveName + ".fm");
        if (File.Exists(path))
        {
            File.Move(path, Path.Combine(folder, game.SaveName + ".backup.fm"), overwrite: true);
        }

        File.WriteAllBytes(path, Save(game));
        return path;
    }

    /// <summary>The whole save file: prefix, header fields and the compressed body.</summary>
    public static byte[] Save(GameDescription game)
    {
        var fields = new MemoryStream();
        var header = new BinaryWriter(fields);
        header.Write(game.CareerId);
        header.Write(Date(game.Date));
        header.Write((byte)1);
        header.Write(game.ManagerClubId);
        Text(header, game.Manager);
        Text(header, game.Clubs.FirstOrDefault(club => club.Id == game.ManagerClubId)?.Name);
        header.Flush();

        using var compressor = new Compressor();
        byte[] body = compressor.Wrap(Body(game)).ToArray();

        var file = new MemoryStream();
        var writer = new BinaryWriter(file);
        writer.Write(SaveContainer.Magic);
        writer.Write((uint)fields.Length);
        writer.Write((ulong)body.Length);
        writer.Write(fields.ToArray());
        writer.Write(body);
        writer.Flush();
        return file.ToArray();
    }

    /// <summary>
    /// Section 1 the clubs (team code = 7000 + id), 3 the person records (<see cref="People"/>), 2 the players in play (the
    /// shipped ones, then the newgens: reputations, club, the position and attribute bytes of his records and where his
    /// record in section 3 starts), 5 their contracts, 6 the managed club's squad, 8 the league history (a list per club,
    /// numbered as the rows first name it; the club's place in its division's club list, the competition's ordinal), 9
    /// the transfers, 10 a trophy, 11 the season's stat lines, 12 the clubs' state, 13 the divisions, 14 an appearance,
    /// 20 who holds the player reports and 22 the mark that section 2 is the full named index (the stand-in's saves hold
    /// every player in play). Section 3 comes before section 2 so that each player's record start is known when his row
    /// is written.
    /// </summary>
    static byte[] Body(GameDescription game)
    {
        var players = game.Players.Concat(game.Newgens ?? []).ToList();
        var staff = game.Staff ?? [];
        var competitions = (game.Competitions ?? []).Select(c => c.Id).ToList();
        var writer = new SectionWriter().Section(1, SectionWriter.Table(game.Clubs.Select(club => Row(("Cuid", club.Id), ("Cnam", club.Name), ("Ctcd", 7000 + club.Id)))));
        long records = writer.Length + 8;
        var (people, starts) = People(game, players, staff);
        writer.Section(3, people)
            .Section(2, SectionWriter.Table(players.Select((player, i) => Row(("Puid", player.Id),
                ("Pclb", player.ClubId), ("Pcab", player.CurrentAbility),
                ("Ppab", player.PotentialAbility), ("Phrp", player.HomeReputation), ("Pcrp", player.CurrentReputation),
                ("Pwrp", player.WorldReputation), ("Ppos", player.PositionRatings()), ("Prec", records + starts[i]),
                ("Patt", Enumerable.Range(0, 54).Select(offset => (byte)(5 * player.Attribute(PersonRecord.AttributeOffsets[offset]))).ToArray())))))
            .Section(20, SectionWriter.Table(Enumerable.Range(0, staff.Count).Where(i => staff[i].HoldsPlayerReports)
                .Select(i => Row(("Rrsp", 162), ("Rrow", players.Count + i + 1)))));
        var lines = game.StatLines ?? [.. players.Where(p => p.ClubId == game.ManagerClubId).Take(1).Select(p => new StandInStatLine(p.Id, 3, 270, 2, 1))];
        var transfers = game.Transfers ?? [.. game.Clubs.Where(c => c.Id != game.ManagerClubId).Take(1)
            .Select(c => new StandInTransfer(game.Date.AddDays(-20), c.Id, game.ManagerClubId, 1_000_000))];
        var seasons = game.LeagueRows ?? [.. (game.Competitions ?? []).Take(1).SelectMany(c => game.Clubs.Where(club => club.DivisionId == c.Id).Take(1))
            .Select(club => new StandInLeagueRow(club.Id, game.Date.Year, 1))];
        int PersonRow(uint playerId) => players.FindIndex(p => p.Id == playerId) + 1;
        List<uint> teams = [.. seasons.Select(row => row.ClubId).Distinct()];
        IEnumerable<int> ManagedPlayer() => Enumerable.Range(0, players.Count).Where(i => players[i].ClubId == game.ManagerClubId).Take(1);
        return writer
            .Section(5, SectionWriter.Table(players.Select((player, i) =>
                Row(("Arow", i + 1), ("Aimp", 3), ("Awag", player.WageGbpPerWeek), ("Aexp", Date(new DateOnly(game.Date.Year + 3, 6, 30)))))))
            .Section(6, SectionWriter.Table([Row(("Stcd", 7000 + game.ManagerClubId), ("Sord", 0), ("Sbkt", "first"), ("Snam", "First Team"),
                ("Splr", string.Join(',', players.Where(p => p.ClubId == game.ManagerClubId).Select(p => p.Id))))]))
            .Section(8, SectionWriter.Table([Row(("Lfcy", game.Date.Year)), .. seasons.Select(row =>
            {
                var club = game.Clubs.First(c => c.Id == row.ClubId);
                var division = game.Clubs.Where(c => c.DivisionId == club.DivisionId).ToList();
                return Row(("Llst", teams.IndexOf(club.Id)), ("Lslt", division.IndexOf(club)), ("Lcmp", competitions.IndexOf(club.DivisionId) + 1),
                    ("Lend", row.EndYear), ("Lpos", row.Position), ("Ltms", division.Count), ("Lply", row.Played), ("Lpts", row.Points));
            })]))
            .Section(9, SectionWriter.Table(transfers.Select(t => Row(("Xdat", Date(t.Date)), ("Xfrm", 7000 + t.FromClubId), ("Xtot", 7000 + t.ToClubId),
                ("Xfee", t.FeeGbp), ("Xprm", 1), ("Xknd", 0)))))
            .Section(10, SectionWriter.Table((game.Competitions ?? []).Take(1).Select(c =>
                Row(("Wcmp", c.Id), ("Wclb", game.ManagerClubId), ("Wdat", Date(game.Date.AddDays(-70))), ("Wgrp", 0), ("Widx", 0)))))
            .Section(11, SectionWriter.Table(lines.Select(line => Row(("Srow", PersonRow(line.PlayerId)), ("Stcd", 7000 + players[PersonRow(line.PlayerId) - 1].ClubId),
                ("Sapp", line.Appearances), ("Smin", line.Minutes), ("Sgls", line.Goals), ("Sast", line.Assists)))))
            .Section(12, SectionWriter.Table(game.Clubs.Select(club => Row(("Cuid", club.Id), ("Crep", club.Reputation ?? 6000), ("Cbal", club.BalanceGbp ?? 2_000_000)))))
            .Section(14, SectionWriter.Table(ManagedPlayer().Select(i =>
                Row(("Arow", i + 1), ("Atcd", 7000 + game.ManagerClubId), ("Adat", Date(game.Date.AddDays(-7))), ("Akin", 0), ("Amin", 90), ("Aavl", 90)))))
            .Section(13, SectionWriter.Table((game.Competitions ?? []).Select(c =>
                Row(("Dcmp", c.Id), ("Dclb", string.Join(',', game.Clubs.Where(club => club.DivisionId == c.Id).Select(club => club.Id)))))))
            .Section(22, SectionWriter.Table([Row(("Ifll", 1))]))
            .ToArray();
    }

    /// <summary>
    /// The person records of section 3, in person-list order: each player's record (LiveBioReader: a profile of zeros),
    /// found through his row's Prec; then those that SaveStaffReader and ManagerProfiles find: each staff member's u32
    /// stamp (his place in the person list, from 0: after the players), his header (u32 id twice, u8 1, u16 0 entries)
    /// and record, and his contract when he has a club; then the human manager's record, which no header marks. A
    /// record is a 72-byte profile (for staff u16 home, current and world reputation, u16 ability, i16 potential, a
    /// 10-byte run of formations ending in 12, 52 attribute bytes), 36 bytes of store (+34 the specialism), 8 trait-mask
    /// bytes (a player's those of his database record, none for staff), the name block with the client database's name
    /// ids (<see cref="GameDescription.NameId"/>; none for the manager), the bio (LiveBioReader) and u32 0, the day he
    /// moved to his nation (none). A contract is the 25-byte anchor, u32 expiry, then 44 bytes from the anchor u32 start,
    /// at +24 u32 the 1-based person row, +28 u32 team code, +36 u32 wage, +40 u8 job, +41 u8 title.
    /// </summary>
    /// <returns>The section's payload, and where each player's record starts in it.</returns>
    static (byte[] Payload, long[] Starts) People(GameDescription game, IReadOnlyList<StandInPlayer> players, IReadOnlyList<StandInStaff> staff)
    {
        var body = new BinaryWriter(new MemoryStream());
        var starts = new long[players.Count];
        for (int i = 0; i < players.Count; i++)
        {
            var p = players[i];
            starts[i] = body.BaseStream.Position;
            Record(body, null, 1UL << (int)(p.Id % 16), (game.NameId(p.FirstName, true), game.NameId(p.Surname, false)),
                $"{p.FirstName} {p.Surname}", p.DateOfBirth, p.NationId, p.SecondNationId);
        }

        for (int i = 0; i < staff.Count; i++)
        {
            var s = staff[i];
            body.Write((uint)(players.Count + i));
            body.Write(s.Id);
            body.Write(s.Id);
            body.Write((byte)1);
            body.Write((ushort)0);
            Record(body, s, 0, (game.NameId(s.FirstName, true), game.NameId(s.Surname, false)), $"{s.FirstName} {s.Surname}", s.DateOfBirth, s.NationId);
            if (s.ClubId == 0) continue;
            body.Write([0x03, 0x04, 0, 0, 0, 0, 0, 0, 0, 0x6C, 0x07, 0, 0, 0, 0, 0, 0, .. Enumerable.Repeat((byte)0xFF, 8)]);
            body.Write(Date(new DateOnly(game.Date.Year + 2, 6, 30)));
            body.Write(new byte[15]);
            body.Write(Date(new DateOnly(game.Date.Year - 1, 7, 1)));
            body.Write(new byte[20]);
            body.Write((uint)(players.Count + i + 1));
            body.Write(7000 + s.ClubId);
            body.Write(0u);
            body.Write((uint)s.WageGbpPerWeek);
            body.Write([(byte)s.Job, 0]);
        }

        Record(body, new StandInStaff(0, "", "", default, 0), 0, (uint.MaxValue, uint.MaxValue), game.Manager, new DateOnly(1980, 1, 1),
            game.Nations?.FirstOrDefault()?.Id ?? 1);
        return (((MemoryStream)body.BaseStream).ToArray(), starts);
    }

    /// <summary>A person record; a player's (<paramref name="staff"/> null) has a profile of zeros.</summary>
    static void Record(BinaryWriter body, StandInStaff? staff, ulong traits, (uint First, uint Surname) nameIds, string name, DateOnly born,
        int nationId, int secondNationId = 0)
    {
        if (staff is null)
        {
            body.Write(new byte[72]);
        }
        else
        {
            foreach (int field in (int[])[staff.HomeReputation, staff.CurrentReputation, staff.WorldReputation, staff.CurrentAbility]) body.Write((ushort)field);
            body.Write((short)staff.PotentialAbility);
            body.Write([0, 3, 5, 0, 0, 0, 0, 0, 0, 12]);
            var attributes = Enumerable.Repeat((byte)70, 52).ToArray();
            foreach (var (column, offset, _) in SaveStaffReader.Named)
                if (staff.Attributes?.TryGetValue(column, out int value) == true)
                    attributes[offset - SaveStaffReader.FirstOffset] = (byte)(SaveStaffReader.IsFineScale(offset) ? 5 * value : value);
            body.Write(attributes);
        }

        var store = new byte[36];
        store[34] = 1;
        body.Write(store);
        body.Write(traits);
        NameAndBio(body, nameIds, name, born, nationId, secondNationId);
        body.Write(0u);
    }

    /// <summary>
    /// The name block (the client database's first-name and surname ids, no common name, the full birth name) and the
    /// bio through its relationships (birth date, the name's length, appearance, nation, 8 personality bytes of 10, and
    /// the second nation when there is one), as FMDatabase.NameBlock, PersonRecordLayout and PersonRelationships read them.
    /// </summary>
    /// <returns>Where the bio starts in <paramref name="body"/>'s stream.</returns>
    internal static long NameAndBio(BinaryWriter body, (uint First, uint Surname) nameIds, string name, DateOnly born, int nationId, int secondNationId)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(name);
        body.Write(nameIds.First);
        body.Write((byte)0);
        body.Write(nameIds.Surname);
        body.Write((byte)0);
        body.Write(uint.MaxValue);
        body.Write((byte)0);
        body.Write((uint)bytes.Length);
        body.Write(bytes);
        long bio = body.BaseStream.Position;
        body.Write(Date(born));
        body.Write([(byte)bytes.Length, 1, 0, 2, 5]);
        body.Write(nationId);
        body.Write(Enumerable.Repeat((byte)10, 8).ToArray());
        body.Write((byte)(secondNationId == 0 ? 0 : 1));
        if (secondNationId != 0) body.Write([8, 9, 0, 50, .. BitConverter.GetBytes(secondNationId), 1, 0, 0, 0, 0]);
        return bio;
    }

    /// <summary>A date as the game stores it: year × 10000 + month × 100 + day.</summary>
    public static uint Date(DateOnly date) => (uint)(date.Year * 10000 + date.Month * 100 + date.Day);

    static void Text(BinaryWriter writer, string? text)
    {
        if (text is null)
        {
            writer.Write(ushort.MaxValue);
            return;
        }

        byte[] bytes = Encoding.UTF8.GetBytes(text);
        writer.Write((ushort)bytes.Length);
        writer.Write(bytes);
    }
}
