namespace FMPlayerDb.Ingest;

/// <summary>The helper a stage-2 build talks to (<c>BuildHelperBridge</c> names it; nothing calls it yet).</summary>
public sealed class BuildHelperClient;
