namespace FMScoring;

/// <summary>
/// What a scoring run did: the file, how many players it scored, the profile it scored with, the
/// playbook warnings, and how long it took.
/// </summary>
public sealed record ScoringResult(string DatabasePath, long Scored, string ProfileId,
    IReadOnlyList<string> Warnings, TimeSpan Elapsed);
