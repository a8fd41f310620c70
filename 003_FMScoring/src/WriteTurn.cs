namespace FMScoring;

/// <summary>
/// The turn the passes of one run share: passes may score side by side, but only the one holding
/// the turn lands its writes in the file.
/// </summary>
internal sealed class WriteTurn
{
    private readonly SemaphoreSlim _gate = new(1, 1);

    /// <summary>Waits for the turn; disposing the result hands it on.</summary>
    public IDisposable Take(CancellationToken cancellationToken)
    {
        _gate.Wait(cancellationToken);
        return new Held(_gate);
    }

    private sealed class Held(SemaphoreSlim gate) : IDisposable
    {
        private int _released;

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _released, 1) == 0)
                gate.Release();
        }
    }
}
