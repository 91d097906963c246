using Xunit;

// The engine, the registry, the services and the databases are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
