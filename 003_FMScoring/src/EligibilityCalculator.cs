using DuckDB.NET.Data;
using FMDatabase;
using FMPlayerDb;

namespace FMScoring;

/// <summary>A work-permit verdict: Exempt, Permit required or Unknown, why, and what decided it.</summary>
public sealed record PermitOutcome(string Status, string? Reason = null, string? Basis = null);

/// <summary>A registration verdict: Unrestricted, Consumes slot, Blocked or Unknown, and why.</summary>
public sealed record RegistrationOutcome(string Status, string? Reason = null);

/// <summary>
/// Decides, for the managed club's nation and competition on the game date, whether a player needs a
/// work permit and how he registers.
/// <para>Permit: a national of the club's nation, by first or second nationality, or one settled there, is
/// exempt; so is one its non-foreign list (Nnfr) covers. Anyone else needs a permit where the nation keeps
/// that list, and is unknown where it keeps none - an absent list is not read as "no permit needed".</para>
/// <para>Registration: a home player is unrestricted, and so is one the quota list (Nefr) covers. A player
/// from abroad under 18 at the game date is blocked; any other foreign player takes a foreign-player slot
/// where the nation keeps a quota list, and is unknown where it keeps none.</para>
/// </summary>
public sealed class EligibilityCalculator
{
    private const string Exempt = "Exempt", PermitRequired = "Permit required", Unknown = "Unknown";
    private const string Unrestricted = "Unrestricted", ConsumesSlot = "Consumes slot", Blocked = "Blocked";

    /// <summary>The age below which a player from abroad cannot be registered at all.</summary>
    private const int MinimumForeignAge = 18;

    private readonly EligibilityReference _reference;
    private readonly int? _nationId;
    private readonly DateOnly? _gameDate;

    private EligibilityCalculator(
        EligibilityReference reference, int? nationId, string? competitionName, DateOnly? gameDate)
    {
        _reference = reference;
        _nationId = nationId;
        _gameDate = gameDate;
        NationName = reference.NationName(nationId) is { Length: > 0 } name ? name : null;
        CompetitionName = competitionName;
    }

    /// <summary>The club's nation by name; null when it is not known.</summary>
    public string? NationName { get; }

    /// <summary>The club's competition by name; null when it is not known.</summary>
    public string? CompetitionName { get; }

    /// <summary>A calculator for a club of <paramref name="nationId"/> playing in <paramref name="competitionId"/>.</summary>
    public static EligibilityCalculator For(
        DuckDBConnection connection, EligibilityReference reference, int? nationId, long? competitionId,
        DateOnly? gameDate)
    {
        ArgumentNullException.ThrowIfNull(reference);
        var competition = competitionId is { } id
            ? DuckBuild.Scalar(connection, "SELECT Name FROM competitions WHERE Id = $id;", ("id", id)) as string
            : null;
        return new EligibilityCalculator(reference, nationId, competition, gameDate);
    }

    /// <summary>Whether the player needs a work permit to play for the club.</summary>
    public PermitOutcome Permit(EligibilitySubject subject)
    {
        if (_nationId is not { } own) return new(Unknown, "The club's nation is not known");
        if (subject.NationId is not { } nation) return new(Unknown, "His nationality is not known");
        if (Home(subject, own) is { } home) return new(Exempt, home.Reason, home.Basis);
        if (Covered(subject, own, NationTreatmentList.Nnfr) is { } covered)
            return new(Exempt, $"Not foreign in {Name(own)} as a national of {Name(covered)}", "Non-foreign list");
        if (!_reference.Treatments.HasList(own, NationTreatmentList.Nnfr))
            return new(Unknown, $"{Name(own)}'s rules name no permit exemptions");
        return new(PermitRequired, $"A national of {Name(nation)} needs a work permit in {Name(own)}", "Non-foreign list");
    }

    /// <summary>How the player would be registered in the club's competition.</summary>
    public RegistrationOutcome Registration(EligibilitySubject subject)
    {
        if (_nationId is not { } own) return new(Unknown, "The club's nation is not known");
        if (subject.NationId is null) return new(Unknown, "His nationality is not known");
        if (Home(subject, own) is not null) return new(Unrestricted);
        var place = CompetitionName ?? Name(own);
        if (Covered(subject, own, NationTreatmentList.Nefr) is { } covered)
            return new(Unrestricted, $"Not foreign under {Name(own)}'s quota as a national of {Name(covered)}");
        if (_gameDate is { } day && subject.BirthYear is { } born && day.Year - born < MinimumForeignAge)
            return new(Blocked, $"Under {MinimumForeignAge} and from abroad, he cannot be registered in {place}");
        if (!_reference.Treatments.HasList(own, NationTreatmentList.Nefr))
            return new(Unknown, $"{Name(own)}'s rules name no foreign-player quota");
        return new(ConsumesSlot, $"Takes one of the foreign-player places in {place}");
    }

    /// <summary>Why a player is at home in the club's nation - his nationality, a second one, or settled status - or null.</summary>
    private (string Reason, string Basis)? Home(EligibilitySubject subject, int own)
    {
        if (subject.NationId == own) return ($"A national of {Name(own)}", "Nationality");
        if (_reference.SecondNationsOf(subject.UniqueId).Contains(own)) return ($"Also a national of {Name(own)}", "Second nationality");
        if (_reference.SettledNationsOf(subject.UniqueId).Contains(own)) return ($"Has settled status in {Name(own)}", "Settled status");
        return null;
    }

    /// <summary>The first of the player's nations, his own then his second ones, that the list covers on the game date.</summary>
    private int? Covered(EligibilitySubject subject, int own, NationTreatmentList list)
    {
        foreach (var nation in _reference.SecondNationsOf(subject.UniqueId).Prepend(subject.NationId!.Value))
            if (_reference.Treatments.Covering(own, list, nation, _gameDate) is not null)
                return nation;
        return null;
    }

    private string Name(int nationId) =>
        _reference.NationName(nationId) is { Length: > 0 } name ? name : $"nation {nationId}";
}
