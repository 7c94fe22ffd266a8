using Xunit;

// The engine stand-in and the game keep static state, so the test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
