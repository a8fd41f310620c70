namespace FMDatabase;

/// <summary>How many threads the readers and encoders may use at once.</summary>
public static class ReadConcurrency
{
    /// <summary>One thread for each processor.</summary>
    public static int Threads { get; } = Environment.ProcessorCount;
}
