using IxreVia.Contracts;

namespace IxreVia.Application.Players;

/// <summary>Turns the database's player rows into the shapes the faces code works with.</summary>
public static class PlayerRowMapper
{
    /// <summary>The player as the faces server draws him.</summary>
    public static FoundPlayer ToFoundPlayer(PlayerRow row) => new(
        row.UniqueId,
        row.HolderOrdinal,
        row.Name,
        row.BirthYear,
        row.Ethnicity,
        row.SkinTone,
        row.HairColour,
        row.HairLength,
        row.EyeColour,
        row.FacialHairLength,
        row.FacialHairColour,
        row.FaceDetail);
}
