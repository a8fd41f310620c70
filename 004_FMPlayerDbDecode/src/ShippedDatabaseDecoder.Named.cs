using FMDatabase;

namespace FMPlayerDb.Decode;

public sealed partial class ShippedDatabaseDecoder
{
    /// <summary>Whether a player's record has a readable name block that names him: a surname, a common name or a birth name.</summary>
    private static bool IsNamed(PeopleDatabase people, KeptPerson person) =>
        NameBlock.Read(people.Data, person.BioStart) is { } block
        && (block.SurnameId != uint.MaxValue || block.CommonNameId != uint.MaxValue || !string.IsNullOrWhiteSpace(block.FullBirthName));
}
