using Xunit;

/// <summary>The engine stand-in is one per process: tests that use it run one at a time.</summary>
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}
