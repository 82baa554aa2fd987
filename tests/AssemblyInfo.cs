using Xunit;

// The engine stand-in, the services and the databases are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
