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

    /// <summary>Section 1 the clubs, section 2 the players.</summary>
    static byte[] Body(GameDescription game) => new SectionWriter()
        .Section(1, SectionWriter.Table(game.Clubs.Select(club => (IReadOnlyList<(string, object)>)
            [("Cuid", club.Id), ("Cnam", club.Name)])))
        .Section(2, SectionWriter.Table(game.Players.Select(player => (IReadOnlyList<(string, object)>)
            [("Puid", player.Id), ("Pfna", player.FirstName), ("Psna", player.Surname), ("Pdob", Date(player.DateOfBirth)),
             ("Pclb", player.ClubId), ("Pcab", player.CurrentAbility), ("Ppab", player.PotentialAbility)])))
        .ToArray();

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
