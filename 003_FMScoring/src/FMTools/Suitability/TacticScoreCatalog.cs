namespace FMTools.Suitability;

/// <summary>
/// The tactics that every player is scored against: each is a set of slots, a slot a group with
/// one role in and one out of possession. A player's tactic score is his best slot's.
/// </summary>
public static class TacticScoreCatalog
{
    /// <summary>The tactics in PlayerScores.Tactics order.</summary>
    public static IReadOnlyList<RegisteredTactic> All { get; } =
    [
        new("Autumn45",
        [
            new("GK", "Goalkeeper", "Goalkeeper"),
            new("CB", "BallPlayingCentreBack", "CentreBack"),
            new("CB", "NoNonsenseCentreBack", "CoveringCentreBack"),
            new("FB", "FullBack", "PressingFullBack"),
            new("DM", "DeepLyingPlaymaker", "ScreeningDefensiveMidfielder"),
            new("CM", "ChannelMidfielder", "PressingCentralMidfielder"),
            new("CM", "MidfieldPlaymaker", "CentralMidfielder"),
            new("W", "InsideForward", "TrackingWinger"),
            new("W", "Winger", "WideMidfielder"),
            new("ST", "CentreForward", "TrackingCentreForward"),
        ]),
    ];

    /// <summary>One tactic: its name (the suffix of its three columns) and its slots.</summary>
    public sealed record RegisteredTactic(string Name, IReadOnlyList<TacticSlot> Slots)
    {
        public string OverallColumn => $"Tactic{Name}";
        public string InPossessionColumn => $"Tactic{Name}Ip";
        public string OutOfPossessionColumn => $"Tactic{Name}Op";
    }

    /// <summary>
    /// One slot of a tactic, by group key and role names. The indexes into RolePlaybook are
    /// looked up once; a name the playbook lacks throws when the catalog is first read.
    /// </summary>
    public sealed record TacticSlot(string GroupKey, string InPossessionRole, string OutOfPossessionRole)
    {
        internal int Group { get; } = RolePlaybook.IndexOf(GroupKey) is >= 0 and var group ? group
            : throw new InvalidOperationException($"Tactic slot: no group {GroupKey}.");

        internal int InPossession { get; } = RoleIndex(GroupKey, InPossessionRole, group => group.InPossession);

        internal int OutOfPossession { get; } = RoleIndex(GroupKey, OutOfPossessionRole, group => group.OutOfPossession);

        private static int RoleIndex(string key, string name, Func<ScoredPositionGroup, IReadOnlyList<ScoredRole>> phase)
        {
            IReadOnlyList<ScoredRole> roles = phase(RolePlaybook.Groups[Math.Max(0, RolePlaybook.IndexOf(key))]);
            for (int index = 0; index < roles.Count; index++)
                if (roles[index].Name == name) return index;
            throw new InvalidOperationException($"Tactic slot: no role {name} in {key}.");
        }
    }
}

/// <summary>A player's score for one tactic, 0-100, overall and in each phase.</summary>
public sealed record TacticScore(int Overall, int InPossession, int OutOfPossession);
