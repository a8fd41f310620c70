using System.Text.Json;
using FMPlayerDb.Ingest;
using FMTools.Projection;

namespace FMDbApp.Services;

/// <summary>The helper client a stage-2 build talks to, and the factory that turns a batch attribute
/// projector into the page projector the build runs its pages through.</summary>
public sealed record BuildHelperBridge(BuildHelperClient Client, Func<IBatchAttributeProjector, Func<JsonElement, CancellationToken, Task<JsonElement>>> PageProjector);
