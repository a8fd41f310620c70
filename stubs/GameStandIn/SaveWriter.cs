// Stand-in for the game: writes its saves (games/<name>.fm in its user-data folder) in the layout
// that FMDatabase.Save.SaveContainer describes.
using System.Text;
using FMDatabase.Save;
using ZstdSharp;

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
    /// Section 1 the clubs (team code = 7000 + id), 2 the players in play (the shipped ones with their reputations and
    /// club, then the newgens), 5 their contracts, 6 the managed club's squad, 8 the league history and 9 the transfers.
    /// </summary>
    static byte[] Body(GameDescription game)
    {
        var players = game.Players.Concat(game.Newgens ?? []).ToList();
        return new SectionWriter()
            .Section(1, SectionWriter.Table(game.Clubs.Select(club => (IReadOnlyList<(string, object)>)
                [("Cuid", club.Id), ("Cnam", club.Name), ("Ctcd", 7000 + club.Id)])))
            .Section(2, SectionWriter.Table(players.Select(player => (IReadOnlyList<(string, object)>)
                [("Puid", player.Id), ("Pfna", player.FirstName), ("Psna", player.Surname), ("Pdob", Date(player.DateOfBirth)),
                 ("Pclb", player.ClubId), ("Pcab", player.CurrentAbility), ("Ppab", player.PotentialAbility),
                 ("Phrp", 6000), ("Pcrp", 5500), ("Pwrp", 4000)])))
            .Section(5, SectionWriter.Table(players.Select((player, i) => (IReadOnlyList<(string, object)>)
                [("Arow", i + 1), ("Aimp", 3), ("Awag", player.WageGbpPerWeek), ("Aexp", Date(new DateOnly(game.Date.Year + 3, 6, 30)))])))
            .Section(6, SectionWriter.Table([[("Stcd", 7000 + game.ManagerClubId), ("Sord", 0), ("Sbkt", "first"), ("Snam", "First Team"),
                ("Splr", string.Join(',', players.Where(p => p.ClubId == game.ManagerClubId).Select(p => p.Id)))]]))
            .Section(8, SectionWriter.Table([[("Lfcy", game.Date.Year)], .. (game.Competitions ?? []).Take(1).Select(c => (IReadOnlyList<(string, object)>)
                [("Llst", 0), ("Lslt", 0), ("Lcmp", 1), ("Lend", game.Date.Year), ("Lpos", 1), ("Ltms", game.Clubs.Count), ("Lply", 38), ("Lpts", 80)])]))
            .Section(9, SectionWriter.Table(game.Players.Where(p => p.ClubId == game.ManagerClubId).Take(1).Select(p => (IReadOnlyList<(string, object)>)
                [("Xdat", Date(game.Date.AddDays(-20))), ("Xfrm", 7000 + game.Clubs.First(c => c.Id != game.ManagerClubId).Id), ("Xtot", 7000 + game.ManagerClubId),
                 ("Xfee", 1_000_000), ("Xprm", 1), ("Xknd", 0)])))
            .Section(13, SectionWriter.Table((game.Competitions ?? []).Take(1).Select(c => (IReadOnlyList<(string, object)>)
                [("Dcmp", c.Id), ("Dclb", string.Join(',', game.Clubs.Where(club => club.DivisionId == c.Id).Select(club => club.Id)))])))
            .ToArray();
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
