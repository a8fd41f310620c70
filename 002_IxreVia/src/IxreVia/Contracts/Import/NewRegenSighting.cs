namespace IxreVia.Contracts.Import;

/// <summary>A newgen the career holds, with the holder the career gave him.</summary>
public sealed record NewRegenSighting(long HolderId, PlayerRow Player);
