using Xunit;

// The game runs one player loop with static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
