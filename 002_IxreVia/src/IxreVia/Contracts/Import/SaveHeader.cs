namespace IxreVia.Contracts.Import;

/// <summary>What a save's header tells without its body: the career, the in-game date and the human managers.</summary>
/// <param name="CareerId">The career the save belongs to; 0 when the game gave it none.</param>
public sealed record SaveHeader(uint CareerId, DateOnly GameDate, IReadOnlyList<SaveHuman> Humans);

/// <summary>A human manager of a save and the club they manage.</summary>
/// <param name="ClubId">The club's id; 0 or uint.MaxValue when the manager has no club.</param>
/// <param name="Club">The club's name, or null with no club.</param>
public sealed record SaveHuman(uint ClubId, string Manager, string? Club);
