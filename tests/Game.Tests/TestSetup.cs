using Xunit;

// The stand-in engine keeps static state: tests run one at a time and start from EngineLoop.Reset().
[assembly: CollectionBehavior(DisableTestParallelization = true)]
