using Xunit;

// The Unity stand-in keeps one scene for the process: tests that use it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
