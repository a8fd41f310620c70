/*
 * Collects fixed string keys so that code writing or reading these metadata entries can share one
 * spelling for each. Most keys name either a source or a count.
 */
namespace FMPlayerDb {
    public static class PermitMetaKeys {
        public const string TreatmentSource = "NationTreatmentSource";
        public const string TreatmentNations = "NationTreatmentNations";
        public const string SecondNationCount = "PlayerSecondNationCount";
        public const string SettledStatusCount = "PlayerSettledStatusCount";
        public const string DivisionGamesCount = "PlayerDivisionGamesCount";
        public const string RuleSource = "CompetitionRuleSource";
        public const string PermitRuleCount = "PermitRuleCount";
        /// <summary>
        /// The member name is shorter than its key text. Renaming the member leaves the key string
        /// unchanged.
        /// </summary>
        public const string SquadRuleCount = "SquadSelectionRuleCount";
        public const string MaxPlayerRuleCount = "MaxPlayerRuleCount";
        public const string FixtureRuleCount = "NationFixtureRuleCount";
        /// <summary>
        /// The member name and the key text differ here too. The string value, not the name, is the
        /// key.
        /// </summary>
        public const string CompetitionBindingCount = "CompetitionFixtureRuleCount";
        public const string UnreadableRuleMembers = "CompetitionRuleMembersUnread";
        public const string CurrencySource = "CurrencySource";
        public const string WorldRankingSource = "NationWorldRankingSource";
    }
}
