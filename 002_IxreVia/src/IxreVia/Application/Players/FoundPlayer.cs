namespace IxreVia.Application.Players;

/// <summary>
/// A player as the faces server draws him: who he is (uid, and which holder of that uid), his name
/// and year of birth, and the looks the game gives him. Looks the game left unset stay null.
/// </summary>
public sealed record FoundPlayer(
    long UniqueId,
    int HolderOrdinal,
    string? Name,
    int BirthYear,
    int? Ethnicity,
    int? SkinTone,
    int? HairColour,
    int? HairLength,
    int? EyeColour,
    int? FacialHairLength,
    int? FacialHairColour,
    int? FaceDetail);
