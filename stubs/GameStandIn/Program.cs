// Stand-in for the game: lays out the user-data folder it would leave, with a save in games/, and with --install
// the install folder with the description's database version (DatabaseWriter).
//   GameStandIn [later] [description.json] [--folder <user-data folder>] [--install <install folder>]
// "later" writes a later save of the same career: five days on, its first player improved and one more newgen.
// Without --folder it writes where the tools look: FmToolsFolders.FmUserDataFolder, the active
// edition's folder on this OS or IXREVIA_GAME_FOLDER. Without a description it writes a sample career.
using System.Text.Json;
using FMPlugin.Contracts;
using GameStandIn;

string folder = FmToolsFolders.FmUserDataFolder;
string? install = null;
var game = GameDescription.Sample;
bool later = false;
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "later")
    {
        later = true;
    }
    else if (args[i] == "--folder" && i + 1 < args.Length)
    {
        folder = args[++i];
    }
    else if (args[i] == "--install" && i + 1 < args.Length)
    {
        install = args[++i];
    }
    else
    {
        game = JsonSerializer.Deserialize<GameDescription>(File.ReadAllText(args[i]), JsonSerializerOptions.Web)
            ?? throw new InvalidDataException(args[i] + " holds no description.");
    }
}

if (later)
{
    game = game.Later();
}

Console.WriteLine(SaveWriter.Write(folder, game));
if (install is not null)
{
    Console.WriteLine(DatabaseWriter.Write(install, game).Folder);
}
