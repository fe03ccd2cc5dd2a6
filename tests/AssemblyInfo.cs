using Xunit;

// engine state is static: test classes run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]
