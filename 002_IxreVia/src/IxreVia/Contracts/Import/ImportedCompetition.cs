namespace IxreVia.Contracts.Import;

/// <summary>A competition of the career file: its id, names, level in its nation's pyramid (0 for none) and nation (0 for none).</summary>
public sealed record ImportedCompetition(int Id, string Name, string ShortName, int Tier, int NationId);
