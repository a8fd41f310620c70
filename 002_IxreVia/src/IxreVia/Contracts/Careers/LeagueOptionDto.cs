namespace IxreVia.Contracts.Careers;

/// <summary>A league a view can be narrowed to: a competition with a level in its nation's pyramid.</summary>
public sealed record LeagueOptionDto(int Id, string Name, int NationId, int Tier);
