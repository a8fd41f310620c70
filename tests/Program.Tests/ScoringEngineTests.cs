/*
 * Unit tests of the scoring engine on in-memory arrays. Attributes and Positions build the two
 * input vectors, and Score runs PlayerScoreCalculator on them with the given development inputs.
 * Tests compare players who differ in one input, call DevelopmentScoreCalculator directly, and
 * check that the playbook tables load without warnings and with every reference resolved.
 */
using FMTools.Development;
using FMTools.Suitability;

namespace Program.Tests;

public class ScoringEngineTests
{
    /// <summary>
    /// A 28-year-old's inputs; DevelopmentScoreFollowsItsInputs compares a player over this age
    /// with current ability alone.
    /// </summary>
    private static readonly DevelopmentInputs Grown = new(28, 120, 130, 10, 10);

    private static int[] Attributes(int value)
    {
        // CreateVector fixes the length; every attribute gets the same value, so scores can differ
        // only through positions.
        int[] attributes = ScoringAttributes.CreateVector();
        Array.Fill(attributes, value);
        return attributes;
    }

    private static int[] Positions(params (string Column, int Rating)[] ratings)
    {
        // Positions that are not named stay at 0. An unknown column name makes Array.IndexOf
        // return -1, and the assignment then throws.
        int[] positions = new int[RolePlaybook.PositionColumns.Length];
        foreach ((string column, int rating) in ratings) positions[Array.IndexOf(RolePlaybook.PositionColumns, column)] = rating;
        return positions;
    }

    private static PlayerScores Score(int[] attributes, int[] positions, DevelopmentInputs development)
    {
        PlayerScores scores = new() { UniqueId = 1 };
        // Compute fills the passed PlayerScores object in place, which is why Score returns it
        // afterwards.
        new PlayerScoreCalculator(null, 26).Compute(attributes, positions, "", in development, scores);
        return scores;
    }

    [Fact]
    public void NoRatingAtAGroupsPositionsScoresLowerThere()
    {
        int[] attributes = Attributes(12);
        PlayerScores centreBack = Score(attributes, Positions(("PosDefenderCentre", 20)), Grown);
        PlayerScores striker = Score(attributes, Positions(("PosStriker", 20)), Grown);
        int cb = RolePlaybook.IndexOf("CB");

        // The two players share attributes and differ only in position ratings, so a striker with
        // no CB rating gets a CB group score of 0.
        Assert.True(centreBack.Assignment[cb] > striker.Assignment[cb]);
        Assert.Equal(0, striker.Assignment[cb]);
        // The role ratings do not depend on where he plays; the group score and tactic slot do.
        Assert.Equal(centreBack.RolesOutOfPossession[cb], striker.RolesOutOfPossession[cb]);
        Assert.Equal("CB", centreBack.BestPositionKey);
        Assert.Equal("CB", centreBack.MeBestFamiliarPositionKey);
        Assert.True(centreBack.MeEffCaNowByGroup[cb] > striker.MeEffCaNowByGroup[cb]);

        // With no position ratings at all there is no best position, and every tactic slot stays
        // null.
        PlayerScores nowhere = Score(attributes, Positions(), Grown);
        Assert.Null(nowhere.BestPosition);
        Assert.All(nowhere.Tactics, Assert.Null);
        Assert.NotNull(centreBack.Tactics[0]);
    }

    [Fact]
    public void DevelopmentScoreFollowsItsInputs()
    {
        // The baseline is 17 years old; each comparison changes one input: age, potential, or the
        // last two inputs.
        int? young = DevelopmentScoreCalculator.Score(new DevelopmentInputs(17, 100, 160, 15, 15));
        Assert.True(young > DevelopmentScoreCalculator.Score(new DevelopmentInputs(27, 100, 160, 15, 15)));
        Assert.True(young > DevelopmentScoreCalculator.Score(new DevelopmentInputs(17, 100, 130, 15, 15)));
        Assert.True(young > DevelopmentScoreCalculator.Score(new DevelopmentInputs(17, 100, 160, 5, 5)));
        // A grown player is his current ability, on the 0-100 scale.
        Assert.Equal(50, DevelopmentScoreCalculator.Score(new DevelopmentInputs(30, 100, 160, 15, 15)));
        // With zero ability and potential, no score is given.
        Assert.Null(DevelopmentScoreCalculator.Score(new DevelopmentInputs(20, 0, 0, 0, 0)));

        // Columns order: Age, CurrentAbility, PotentialAbility, its minimum and maximum, then personality.
        Assert.Equal(140, DevelopmentScoreCalculator.Read([18, 100, 0, 120, 160, 10, 10]).PotentialAbility);
        // Beside the case above: with potential 0, the result is 140, the midpoint of 120 and 160,
        // while a set potential of 150 is kept.
        Assert.Equal(150, DevelopmentScoreCalculator.Read([18, 100, 150, 120, 160, 10, 10]).PotentialAbility);
        // The calculator's Development value equals the direct score for the same inputs.
        Assert.Equal(Score(Attributes(10), Positions(), new DevelopmentInputs(17, 100, 160, 15, 15)).Development, young);
    }

    [Fact]
    public void PlaybookTablesReadOnlyKnownAttributesAndRoles()
    {
        Assert.Empty(RolePlaybook.Warnings);
        Assert.Empty(MatchEnginePlaybook.Warnings);
        string[] columns = [.. RolePlaybook.Groups.SelectMany(g => g.InPossession.Concat(g.OutOfPossession)).Select(r => r.Column)];
        // No role column appears twice across the groups.
        Assert.Equal(columns.Length, columns.Distinct().Count());
        Assert.All(RolePlaybook.Groups.SelectMany(g => g.InPossession.Concat(g.OutOfPossession)), role => Assert.NotEmpty(role.Weights.Indexes));
        // Reading a tactic's slots resolves every group and role it names, or throws.
        Assert.All(TacticScoreCatalog.All.SelectMany(t => t.Slots), slot => Assert.True(slot.InPossession >= 0 && slot.OutOfPossession >= 0));
    }
}
