namespace IxreVia.Contracts.Import;

/// <summary>A player of one of the managed club's squads, as the save listed him.</summary>
public sealed record ImportedSquadPlayer(PlayerRow Player);
