/*
 * Holds three integer counts as one immutable record compared by value.
 */
namespace FMPlayerDb;

public sealed record RingCompetitionTierResult(
    int Competitions,
    int Youth,
    int RowsTiered);
