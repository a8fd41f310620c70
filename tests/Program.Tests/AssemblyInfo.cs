// Tests share process-wide state (the environment, PATH, the active game), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
