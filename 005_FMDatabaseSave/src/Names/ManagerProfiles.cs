using System.Text;

namespace FMDatabase.Save.Names;

/// <summary>Finds a human manager's own record in a save, which no staff header marks (see <see cref="LiveBioReader"/>).</summary>
public static class ManagerProfiles
{
    /// <returns>The record's start and where his bio's personality starts, or null when the name is nowhere.</returns>
    public static (long Row, long Bio)? Locate(MappedFile save, string managerName, PersonRecordLayout layout)
    {
        byte[] name = Encoding.UTF8.GetBytes(managerName);
        for (long follows = LiveBioReader.NameBlockOffset + 15; follows + 4 + name.Length + layout.BioAdaptability + 8 <= save.Length; follows++)
        {
            if (save.U32(follows) != name.Length || !save.Slice(follows + 4, name.Length).SequenceEqual(name)) continue;
            long bio = follows + 4 + name.Length;
            if (NameBlock.Read(save, bio) is not null) return (follows - 15 - LiveBioReader.NameBlockOffset, bio + layout.BioAdaptability);
        }
        return null;
    }
}
