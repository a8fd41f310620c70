namespace FMTools.Projection;

/// <summary>Projects the attributes of a batch of players (<c>BuildHelperBridge</c> names it; nothing calls it yet).</summary>
public interface IBatchAttributeProjector;
