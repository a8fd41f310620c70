namespace IxreVia.Contracts.Import;

/// <summary>How far an import has got: its stage, the items done of the total (0 when unknown) and the time taken.</summary>
public sealed record ImportProgress(string Stage, long Done, long Total, TimeSpan Elapsed);
