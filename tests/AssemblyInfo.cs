using Xunit;

// The game keeps its state in statics (GM, BGM, NM, GStatus) and the engine stand-in is one per process,
// so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
